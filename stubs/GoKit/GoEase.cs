// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System;

/// <summary>
/// The standard Penner easing equations on a normalized time (start 0, change 1, duration 1).
/// </summary>
internal static class GoEase
{
    const double HalfPi = Math.PI / 2.0;
    const double TwoPi = Math.PI * 2.0;
    const double BackOvershoot = 1.70158;

    public static float ease(GoEaseType easeType, float time)
    {
        return (float)ease(easeType, (double)time);
    }

    static double ease(GoEaseType easeType, double t)
    {
        switch (easeType)
        {
            case GoEaseType.Linear: return t;

            case GoEaseType.SineIn: return 1.0 - Math.Cos(t * HalfPi);
            case GoEaseType.SineOut: return Math.Sin(t * HalfPi);
            case GoEaseType.SineInOut: return -0.5 * (Math.Cos(Math.PI * t) - 1.0);

            case GoEaseType.QuadIn: return t * t;
            case GoEaseType.QuadOut: return -t * (t - 2.0);
            case GoEaseType.QuadInOut:
                t *= 2.0;
                if (t < 1.0)
                    return 0.5 * t * t;
                t -= 1.0;
                return -0.5 * (t * (t - 2.0) - 1.0);

            case GoEaseType.CubicIn: return t * t * t;
            case GoEaseType.CubicOut:
                t -= 1.0;
                return t * t * t + 1.0;
            case GoEaseType.CubicInOut:
                t *= 2.0;
                if (t < 1.0)
                    return 0.5 * t * t * t;
                t -= 2.0;
                return 0.5 * (t * t * t + 2.0);

            case GoEaseType.QuartIn: return t * t * t * t;
            case GoEaseType.QuartOut:
                t -= 1.0;
                return -(t * t * t * t - 1.0);
            case GoEaseType.QuartInOut:
                t *= 2.0;
                if (t < 1.0)
                    return 0.5 * t * t * t * t;
                t -= 2.0;
                return -0.5 * (t * t * t * t - 2.0);

            case GoEaseType.QuintIn: return t * t * t * t * t;
            case GoEaseType.QuintOut:
                t -= 1.0;
                return t * t * t * t * t + 1.0;
            case GoEaseType.QuintInOut:
                t *= 2.0;
                if (t < 1.0)
                    return 0.5 * t * t * t * t * t;
                t -= 2.0;
                return 0.5 * (t * t * t * t * t + 2.0);

            case GoEaseType.ExpoIn: return t <= 0.0 ? 0.0 : Math.Pow(2.0, 10.0 * (t - 1.0));
            case GoEaseType.ExpoOut: return t >= 1.0 ? 1.0 : 1.0 - Math.Pow(2.0, -10.0 * t);
            case GoEaseType.ExpoInOut:
                if (t <= 0.0)
                    return 0.0;
                if (t >= 1.0)
                    return 1.0;
                t *= 2.0;
                if (t < 1.0)
                    return 0.5 * Math.Pow(2.0, 10.0 * (t - 1.0));
                t -= 1.0;
                return 0.5 * (2.0 - Math.Pow(2.0, -10.0 * t));

            case GoEaseType.CircIn: return -(Math.Sqrt(Math.Max(0.0, 1.0 - t * t)) - 1.0);
            case GoEaseType.CircOut:
                t -= 1.0;
                return Math.Sqrt(Math.Max(0.0, 1.0 - t * t));
            case GoEaseType.CircInOut:
                t *= 2.0;
                if (t < 1.0)
                    return -0.5 * (Math.Sqrt(Math.Max(0.0, 1.0 - t * t)) - 1.0);
                t -= 2.0;
                return 0.5 * (Math.Sqrt(Math.Max(0.0, 1.0 - t * t)) + 1.0);

            case GoEaseType.ElasticIn: return elasticIn(t, 0.3);
            case GoEaseType.ElasticOut: return elasticOut(t, 0.3);
            case GoEaseType.ElasticInOut:
                if (t <= 0.0)
                    return 0.0;
                if (t >= 1.0)
                    return 1.0;
                return t < 0.5 ? 0.5 * elasticIn(t * 2.0, 0.45) : 0.5 * elasticOut(t * 2.0 - 1.0, 0.45) + 0.5;

            case GoEaseType.Punch:
                // leaves the start, overshoots toward the end and settles back at the start
                if (t <= 0.0 || t >= 1.0)
                    return 0.0;
                return Math.Pow(2.0, -10.0 * t) * Math.Sin(t * TwoPi / 0.3);

            case GoEaseType.BackIn: return t * t * ((BackOvershoot + 1.0) * t - BackOvershoot);
            case GoEaseType.BackOut:
                t -= 1.0;
                return t * t * ((BackOvershoot + 1.0) * t + BackOvershoot) + 1.0;
            case GoEaseType.BackInOut:
            {
                var s = BackOvershoot * 1.525;
                t *= 2.0;
                if (t < 1.0)
                    return 0.5 * (t * t * ((s + 1.0) * t - s));
                t -= 2.0;
                return 0.5 * (t * t * ((s + 1.0) * t + s) + 2.0);
            }

            case GoEaseType.BounceIn: return 1.0 - bounceOut(1.0 - t);
            case GoEaseType.BounceOut: return bounceOut(t);
            case GoEaseType.BounceInOut:
                return t < 0.5 ? 0.5 * (1.0 - bounceOut(1.0 - t * 2.0)) : 0.5 * bounceOut(t * 2.0 - 1.0) + 0.5;

            default: return t;
        }
    }

    static double elasticIn(double t, double period)
    {
        if (t <= 0.0)
            return 0.0;
        if (t >= 1.0)
            return 1.0;
        var s = period / 4.0;
        t -= 1.0;
        return -(Math.Pow(2.0, 10.0 * t) * Math.Sin((t - s) * TwoPi / period));
    }

    static double elasticOut(double t, double period)
    {
        if (t <= 0.0)
            return 0.0;
        if (t >= 1.0)
            return 1.0;
        var s = period / 4.0;
        return Math.Pow(2.0, -10.0 * t) * Math.Sin((t - s) * TwoPi / period) + 1.0;
    }

    static double bounceOut(double t)
    {
        if (t < 1.0 / 2.75)
            return 7.5625 * t * t;
        if (t < 2.0 / 2.75)
        {
            t -= 1.5 / 2.75;
            return 7.5625 * t * t + 0.75;
        }
        if (t < 2.5 / 2.75)
        {
            t -= 2.25 / 2.75;
            return 7.5625 * t * t + 0.9375;
        }
        t -= 2.625 / 2.75;
        return 7.5625 * t * t + 0.984375;
    }
}
