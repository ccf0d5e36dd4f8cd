/*
 * Stand-in for the Unity engine (not Unity itself): plain values, time, randomness, input, the
 * application and the log. Only what the game's scripts and the host call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    // Holds its Euler angles: nothing here turns a rotation into a matrix.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => new Quaternion();

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x % 360, y % 360, z % 360) };

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1, 1);

        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // The maximum is excluded, as in Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }

        // The maximum is included, as in Unity.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }

    public static class Time
    {
        public static float deltaTime;

        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        WindowsPlayer,
        OSXPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform;

        internal static string dataFolder;

        // The stand-in browser: it prints the address.
        public static void OpenURL(string url)
        {
            Console.WriteLine("[browser] opens " + url);
        }

        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;
    }

    // A blank screen: there is no renderer, so every pixel stays black.
    public static class Screen
    {
        public static int width => 360;

        public static int height => 640;
    }

    public enum KeyCode
    {
        None,
        S,
        R,
        LeftArrow,
        RightArrow,
        KeypadPeriod,
        KeypadEnter,
        JoystickButton4,
        JoystickButton5
    }

    // Keys the host presses last one frame; the mouse (or a finger) is held or not, at a position.
    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        static bool held, heldBefore;

        public static Vector3 mousePosition { get; private set; }

        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static void SetMouse(bool down, Vector3 position)
        {
            held = down;
            mousePosition = position;
        }

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !heldBefore;

        public static bool GetMouseButtonUp(int button) => button == 0 && !held && heldBefore;

        internal static void EndFrame()
        {
            pressed.Clear();
            heldBefore = held;
        }
    }
}
