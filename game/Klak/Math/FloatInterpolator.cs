/*
 * Declares the serializable follower settings nested in FloatInterpolator: a time, an animation
 * curve and a horizontal flag.
 */
using UnityEngine;

namespace Klak.Math
{
    public class FloatInterpolator
    {
        /// <summary>
        /// Follower settings, drawn by FloatInterpolatorConfigDrawer.
        /// </summary>
        [System.Serializable]
        public class Config
        {
            public float time;
            public AnimationCurve curve;
            public bool horizontal;
        }
    }
}
