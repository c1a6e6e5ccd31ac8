using UnityEngine;
using Klak.Math;

namespace Klak.Motion
{
    /// <summary>
    /// Follows the source's position and rotation, directly or through a follower that closes
    /// deltaTime / time of the gap each frame.
    /// </summary>
    public class SmoothFollow : MonoBehaviour
    {
        [SerializeField] Transform _source;
        [SerializeField] bool _usePositionFilter = false;
        [SerializeField] FloatInterpolator.Config _positionFollower = new FloatInterpolator.Config();
        [SerializeField] bool _useRotationFilter = false;
        [SerializeField] FloatInterpolator.Config _rotationFollower = new FloatInterpolator.Config();

        void Update()
        {
            var position = _source.position;
            if (_usePositionFilter)
            {
                // Horizontal followers keep their own height.
                if (_positionFollower.horizontal)
                {
                    position.y = transform.position.y;
                }
                position = Vector3.Lerp(transform.position, position, Step(_positionFollower));
            }
            transform.position = position;

            var rotation = _source.rotation;
            if (_useRotationFilter)
            {
                // Horizontal followers turn about the up axis only.
                if (_rotationFollower.horizontal)
                {
                    var own = transform.rotation.eulerAngles;
                    rotation = Quaternion.Euler(own.x, rotation.eulerAngles.y, own.z);
                }
                rotation = Quaternion.Slerp(transform.rotation, rotation, Step(_rotationFollower));
            }
            transform.rotation = rotation;
        }

        static float Step(FloatInterpolator.Config follower)
        {
            return follower.time > 0 ? Time.deltaTime / follower.time : 1;
        }
    }
}
