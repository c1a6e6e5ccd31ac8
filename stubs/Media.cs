// Stand-in for the Unity engine's rendering, audio, UI text and input types: they keep their state
// for the scripts and the host to read, and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats;
        public Color color = Color.white;
        public Material() { _floats = new Dictionary<string, float>(); }
        public Material(Material source) { name = source.name; color = source.color; _floats = new Dictionary<string, float>(source._floats); }
        public void SetFloat(string property, float value) => _floats[property] = value;
        public float GetFloat(string property) => _floats.GetValueOrDefault(property);
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool _instanced;

        // Each renderer gets its own copy of the material on first use.
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    _instanced = true;
                }
                return sharedMaterial;
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        // Seconds a Play lasts; 0 loops until stopped.
        public float duration;
        double _stopAt = -1;
        public bool isPlaying => Time.timeAsDouble < _stopAt;
        public void Play(bool withChildren) => _stopAt = duration > 0 ? Time.timeAsDouble + duration : double.MaxValue;
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior) => _stopAt = -1;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        double _endAt = -1;
        public bool isPlaying => Time.timeAsDouble < _endAt;
        /// <summary>
        /// With no clip this throws NullReferenceException, where the engine plays nothing.
        /// </summary>
        public void PlayDelayed(float delay) => _endAt = Time.timeAsDouble + delay + clip.length;
        public void Stop() => _endAt = -1;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class AnimationCurve
    {
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        event UnityAction<T0> _listeners;
        public void AddListener(UnityAction<T0> call) => _listeners += call;
        public void Invoke(T0 arg0) => _listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Started, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            readonly InputActionPhase _phase;
            readonly object _value;
            public CallbackContext(InputActionPhase phase, object value) { _phase = phase; _value = value; }
            public bool started => _phase == InputActionPhase.Started;
            public bool performed => _phase == InputActionPhase.Performed;
            public bool canceled => _phase == InputActionPhase.Canceled;
            /// <summary>
            /// A value of another type gives default(T) here, where the engine throws
            /// InvalidOperationException when T does not match the value's type.
            /// </summary>
            public T ReadValue<T>() => _value is T value ? value : default;
        }
    }
}

namespace TMPro
{
    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public UnityEngine.Events.UnityEvent<string> onSubmit = new UnityEngine.Events.UnityEvent<string>();
    }
}
