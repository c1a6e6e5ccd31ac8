using UnityEngine;

namespace Klak.Motion
{
    /// <summary>
    /// Moves and turns at constant rates along the object's own axes. With self-avoid, it turns half
    /// a circle over the turning time when a collider not on an ignored layer is ahead.
    /// </summary>
    public class ConstantMotion : MonoBehaviour
    {
        [SerializeField] Vector3 _translateVelocity = Vector3.forward;
        [SerializeField] Vector3 _rotateAxis = Vector3.zero;
        [SerializeField] float _avoidanceFactor = 0.0f;
        [SerializeField] LayerMask _ignoreLayers;

        float _turnTimeLeft;

        void Update()
        {
            float dt = Time.deltaTime;
            if (_turnTimeLeft > 0)
            {
                float turn = Mathf.Min(dt, _turnTimeLeft);
                transform.localRotation *= Quaternion.Euler(0, 180 * turn / _avoidanceFactor, 0);
                _turnTimeLeft -= turn;
            }
            else if (_avoidanceFactor > 0)
            {
                // Looks as far ahead as it travels in the turning time.
                var velocity = transform.rotation * _translateVelocity;
                RaycastHit hit;
                if (Physics.Raycast(transform.position, velocity.normalized, out hit, velocity.magnitude * _avoidanceFactor, ~_ignoreLayers))
                {
                    _turnTimeLeft = _avoidanceFactor;
                }
            }
            transform.localPosition += transform.localRotation * _translateVelocity * dt;
            transform.localRotation *= Quaternion.Euler(_rotateAxis * dt);
        }
    }
}
