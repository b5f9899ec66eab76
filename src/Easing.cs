/*
 * Maps a progress value in 0..1 to an eased value using a chosen curve, then blends numbers,
 * vectors or colours between two ends by that value. Every typed overload clamps progress before
 * easing, while the AnimationCurve overload passes it straight to the curve. The enum gives
 * several curves more than one name. Values are set explicitly for some members, and later members
 * count on from the previous one, so SlowInFastOut is the same member as Square, SlowIn is the
 * same member as Cos, and SlowInSlowOut is the same member as Sigmoid.
 */
using UnityEngine;

public static class Easing
{
    public enum EaseType
    {
        Linear,
        SlowInFastOut = 1,
        SlowInFastFastOut = 2,
        FastInSlowOut = 3,
        SlowOut = 4,
        SlowIn = 5,
        SlowInSlowOut = 11,
        Square = 1,
        Cubic = 2,
        SquareRoot = 3,
        Sin,
        Cos,
        EaseOutBounce,
        EaseInBounce,
        EaseInElastic,
        EaseOutElastic,
        EaseOutBack,
        Sigmoid,
        /// <summary>
        /// AnimationCruve has no case in Interpolate and falls to the default, returning progress
        /// unchanged.
        /// </summary>
        AnimationCruve,
        EaseInAndOut,
        Count
    };
    public static float Interpolate(EaseType interpolateType, float percent, float start, float end)
    {
        percent = Interpolate(interpolateType, percent);

        // Linear blend by the eased value, e.g. Square at 0.25 from 10 to 20 gives 0.0625, so
        // 10*0.9375 + 20*0.0625 = 10.625; curves that overshoot 1 push the result past end.
        return start * (1.0f - percent) + end * percent;
    }
    public static float Interpolate(EaseType interpolateType, float percent)
    {
        // Input outside 0..1 behaves like the nearest end, which also lets the elastic curves hit
        // their exact 0 and 1 checks.
        percent = Mathf.Clamp01(percent);

        switch (interpolateType)
        {
            case EaseType.Linear: return percent;
            case EaseType.Square: return percent * percent;
            case EaseType.Cubic: return percent * percent * percent;
            case EaseType.SquareRoot: return Mathf.Sqrt(percent);
            case EaseType.Sin: return Mathf.Sin(Mathf.PI * 0.5f * percent);
            case EaseType.Cos: return 1.0f - Mathf.Cos(Mathf.PI * 0.5f * percent);
            case EaseType.EaseOutBounce: return EaseOutBounceCalculation(percent);
            case EaseType.EaseInBounce: return EaseInBounceCalculation(percent);
            case EaseType.EaseInElastic: return EaseInElasticCalculation(percent);
            case EaseType.EaseOutElastic: return EaseOutElasticCalculation(percent);
            // Steepness 8 centred on 0.5, so the ends come out near 0.018 and 0.982 rather than
            // exactly 0 and 1.
            case EaseType.Sigmoid: return 1.0f / (1.0f + Mathf.Exp(-1.0f * (percent - 0.5f) * 8.0f));
            // Starts and ends at 0 and peaks at 1 when progress is 0.5, so the blended value goes
            // out to end and back.
            case EaseType.EaseInAndOut: return Mathf.Sin(percent * Mathf.PI);
            case EaseType.EaseOutBack:
                float s = 1.70158f;
                float s1 = s + 1;
                // At 0 this gives 1 - 2.70158 + 1.70158 = 0, and at 1 it gives 1, rising above 1
                // in between before settling.
                return 1 + s1 * Mathf.Pow((percent - 1), 3) + s * Mathf.Pow((percent - 1), 2);
            default: return percent;
        }
    }

    public static float Interpolate(AnimationCurve curve, float percent)
    {
        return curve.Evaluate(percent);
    }

    /// <summary>
    /// Four parabolas split at 1, 2 and 2.5 over 2.75; at x = 1 the last gives 7.5625 *
    /// (0.125/2.75)^2 + 0.984375 = 1.
    /// </summary>
    public static float EaseOutBounceCalculation(float x)
    {
        float n1 = 7.5625f;
        float d1 = 2.75f;
        if (x < 1 / d1) return n1 * x * x;

        else if (x < 2 / d1) return n1 * (x -= 1.5f / d1) * x + .75f;
        else if (x < 2.5 / d1) return n1 * (x -= 2.25f / d1) * x + .9375f;
        else return n1 * (x -= 2.625f / d1) * x + .984375f;
    }
    /// <summary>
    /// Mirrors the out-bounce in both input and output so the bounces happen at the start.
    /// </summary>
    public static float EaseInBounceCalculation(float x) { return 1 - EaseOutBounceCalculation(1 - x); }
    static float EaseInElasticCalculation(float x)
    {
        if (x == 0) return 0;
        if (x == 1) return 1;
        float c4 = (2 * Mathf.PI) / 3;
        return -Mathf.Pow(2, 10 * x - 10) * Mathf.Sin((x * 10 - 10.75f) * c4);
    }
    static float EaseOutElasticCalculation(float x)
    {
        if (x == 0) return 0;
        if (x == 1) return 1;
        float c4 = (2 * Mathf.PI) / 3;
        return Mathf.Pow(2, -10 * x) * Mathf.Sin((x * 10 - 0.75f) * c4) + 1;
    }
    public static Vector3 Interpolate(EaseType interpolateType, float percent, Vector3 min, Vector3 max)
    {
        return new Vector3(
            Interpolate(interpolateType, percent, min.x, max.x),
            Interpolate(interpolateType, percent, min.y, max.y),
            Interpolate(interpolateType, percent, min.z, max.z)
        );
    }
    public static Color Interpolate(EaseType interpolateType, float percent, Color start, Color end)
    {
        return new Color(
            Interpolate(interpolateType, percent, start.r, end.r),
            Interpolate(interpolateType, percent, start.g, end.g),
            Interpolate(interpolateType, percent, start.b, end.b),
            Interpolate(interpolateType, percent, start.a, end.a)
        );
    }
}
