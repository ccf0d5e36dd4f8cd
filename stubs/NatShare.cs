/*
 * Stand-in for the NatShare sharing plugin: NatShare hands the PNG to the game's NatShareWebGL, and
 * NatShareBridge stands for the browser's share sheet, writing what is shared into folders under
 * Application.temporaryCachePath.
 */
using System;
using System.IO;
using UnityEngine;

namespace NatShareU
{
    public interface INatShare
    {
        bool Share(byte[] pngData, string message);

        bool Share(string path, string message);

        bool SaveToCameraRoll(byte[] pngData);

        bool SaveToCameraRoll(string videoPath);

        void GetThumbnail(string videoPath, Action<Texture2D> callback, float time);
    }

    public static class NatShare
    {
        /// <summary>
        /// Here every platform goes through the WebGL path, whereas the plugin picks its
        /// implementation by platform.
        /// </summary>
        static readonly INatShare Implementation = new Platforms.NatShareWebGL();

        public static bool Share(Texture2D image, string message = "")
        {
            return Implementation.Share(image.EncodeToPNG(), message);
        }
    }

    static class NatShareBridge
    {
        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Application.temporaryCachePath, name)).FullName;

        public static bool Share(byte[] pngData, int dataSize, string message)
        {
            string folder = Folder("shared");
            File.WriteAllBytes(Path.Combine(folder, "image.png"), pngData[..dataSize]);
            return Send(folder, message);
        }

        public static bool Share(string path, string message)
        {
            string folder = Folder("shared");
            File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
            return Send(folder, message);
        }

        static bool Send(string folder, string message)
        {
            File.WriteAllText(Path.Combine(folder, "message.txt"), message);
            Console.WriteLine($"[share] shared to {folder}: {message}");
            // Always reports success.
            return true;
        }

        public static bool SaveToCameraRoll(byte[] pngData, int dataSize)
        {
            File.WriteAllBytes(Path.Combine(Folder("camera-roll"), DateTime.Now.Ticks + ".png"), pngData[..dataSize]);
            return true;
        }

        public static bool SaveToCameraRoll(string path)
        {
            File.Copy(path, Path.Combine(Folder("camera-roll"), Path.GetFileName(path)), true);
            return true;
        }

        // No video is decoded here: the pixel pointer stays zero.
        public static void GetThumbnail(string videoPath, float time, ref IntPtr pixelBuffer, ref int width, ref int height)
        {
        }

        public static void FreeThumbnail(IntPtr pixelBuffer)
        {
        }
    }
}
