/*
 * Stand-in for the Unity engine and its packages (not Unity itself): physics, rendering, sound,
 * textures, preferences, scenes, UI, TextMesh Pro, Cinemachine and post-processing. Only what the
 * game's scripts and the host call; the speaker prints what plays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using StbImageWriteSharp;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public RigidbodyConstraints constraints;
    }

    // A box of this size around the object's position.
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x
                && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y
                && Math.Abs(a.z - b.z) * 2 < size.z + other.size.z;
        }
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public float volume = 1;

        public bool playOnAwake;

        public bool isPlaying { get; private set; }

        internal override void OnAwake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"[speaker] {clip?.name} plays at volume {volume:0.##}");
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine($"[speaker] {clip?.name} stops");
        }
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;

        public float highpassResonanceQ = 1;
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture2D : Object
    {
        int width, height, channels;

        byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            channels = (int)format;
            pixels = new byte[width * height * channels];
        }

        // Copies from the blank stand-in screen: the region turns black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
            {
                Array.Clear(pixels, (y * width + destX) * channels, Math.Min(width - destX, (int)source.width) * channels);
            }
        }

        // Uploads to the graphics card in Unity; there is none here.
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, channels == 3 ? ColorComponents.RedGreenBlue : ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }

        public void LoadRawTextureData(IntPtr data, int size)
        {
            Marshal.Copy(data, pixels, 0, Math.Min(size, pixels.Length));
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    // Kept in memory across scene loads; Save writes them to prefs.json in the data folder.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath => Path.Combine(Application.dataFolder, "prefs.json");

        internal static void Load()
        {
            values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.dataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // The game has one scene; loading it builds it again at the end of the frame.
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.loadScene = true;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    using UnityEngine;

    public class CinemachineComponentBase : Behaviour
    {
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
    }

    // Its pipeline components sit on its own object.
    public class CinemachineVirtualCamera : Behaviour
    {
        public int Priority = 10;

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : Object
    {
    }

    public class PostProcessLayer : Behaviour
    {
    }

    public class PostProcessVolume : Behaviour
    {
        public PostProcessProfile profile;
    }
}
