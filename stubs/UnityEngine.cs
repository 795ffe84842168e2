// Unity engine stand-in.
using System;

namespace UnityEngine;

public struct Vector2(float x, float y) {
    public float x = x, y = y;
    public float magnitude => MathF.Sqrt(x * x + y * y);
    /// <summary>
    /// Unity gives zero below a magnitude of 1e-5, not only at zero.
    /// </summary>
    public Vector2 normalized => magnitude > 0f ? this * (1f / magnitude) : default;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
}

public struct Color(float r, float g, float b, float a = 1f) {
    public float r = r, g = g, b = b, a = a;
    public static Color white => new(1f, 1f, 1f);
    public static Color Lerp(Color a, Color b, float t) => new(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
}

public static class Mathf {
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
}

public static class Random {
    static readonly System.Random random = new();
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}
