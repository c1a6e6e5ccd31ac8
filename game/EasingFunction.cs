using UnityEngine;

public static class EasingFunction
{
    /// <summary>
    /// Sine ease-in-out: start at value 0, end at value 1, halfway at 0.5.
    /// </summary>
    public static float EaseInOutSine(float start, float end, float value)
    {
        return start + (end - start) * (1 - Mathf.Cos(Mathf.PI * value)) / 2;
    }
}
