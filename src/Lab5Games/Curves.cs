/*
 * Curve math: a point on a quadratic Bézier curve, and easing functions that reshape a progress
 * value t.
 */
using System;
using UnityEngine;

namespace Lab5Games
{
    public static class BezierCurve
    {
        public static Vector3 QuadraticCurve(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            float u = 1f - t;
            // Bernstein weights: at t = 0.5 they are 0.25, 0.5 and 0.25.
            return u * u * p0 + 2f * u * t * p1 + t * t * p2;
        }
    }

    public enum EEaseTypes
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
    }

    public static class Easing
    {
        public static Func<float, float> Function(EEaseTypes type)
        {
            switch (type)
            {
                case EEaseTypes.EaseInQuad: return t => t * t;
                case EEaseTypes.EaseOutQuad: return t => t * (2f - t);
                // The two halves meet at t = 0.5, since 2·0.25 = 0.5 and -1 + 3·0.5 = 0.5.
                case EEaseTypes.EaseInOutQuad: return t => t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case EEaseTypes.EaseInCubic: return t => t * t * t;
                case EEaseTypes.EaseOutCubic: return t => 1f - (1f - t) * (1f - t) * (1f - t);
                // Linear and any unlisted value fall back to the identity.
                default: return t => t;
            }
        }
    }
}
