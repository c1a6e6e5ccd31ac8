using UnityEngine;

namespace Klak.Motion
{
    /// <summary>
    /// Moves and turns the object to random poses around a base pose: a new one every frame, or,
    /// with noise, a new target every interval that it eases toward.
    /// </summary>
    public class BrownianMotion : MonoBehaviour
    {
        [SerializeField] bool _relative = true;
        [SerializeField] Vector3 _extentOffset = Vector3.zero;
        [SerializeField] Vector3 _extent = Vector3.one;
        [SerializeField] Vector3 _rotation = new Vector3(10, 10, 10);
        [SerializeField] bool _isNoise = false;
        [SerializeField] float _interval = 1.0f;
        [SerializeField] float _smoothness = 0.2f;

        Vector3 _basePosition;
        Quaternion _baseRotation;
        Vector3 _targetPosition;
        Quaternion _targetRotation;
        float _timeToNextTarget;

        void Start()
        {
            // Relative motion is about the object's own start pose, otherwise about the origin.
            _basePosition = _relative ? transform.localPosition : Vector3.zero;
            _baseRotation = _relative ? transform.localRotation : Quaternion.identity;
        }

        void Update()
        {
            _timeToNextTarget -= Time.deltaTime;
            if (!_isNoise || _timeToNextTarget <= 0)
            {
                _targetPosition = _basePosition + _extentOffset + RandomWithin(_extent);
                _targetRotation = _baseRotation * Quaternion.Euler(RandomWithin(_rotation));
                _timeToNextTarget = _interval;
            }
            // Closes deltaTime / smoothness of the gap each frame, all of it without noise.
            float step = _isNoise && _smoothness > 0 ? Time.deltaTime / _smoothness : 1;
            transform.localPosition = Vector3.Lerp(transform.localPosition, _targetPosition, step);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, _targetRotation, step);
        }

        static Vector3 RandomWithin(Vector3 extent)
        {
            return new Vector3(
                Random.Range(-extent.x, extent.x),
                Random.Range(-extent.y, extent.y),
                Random.Range(-extent.z, extent.z));
        }
    }
}
