/*
 * Routes image and video sharing, camera-roll saves and thumbnail requests to bridge calls.
 * Thumbnails arrive asynchronously: a pinned three-slot buffer goes to the bridge, and a throwaway
 * GameObject runs a coroutine that polls the buffer. Once it is filled, the coroutine copies the
 * pixels into a texture, frees both buffers and hands the texture to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NatShareU.Platforms
{
	public class NatShareWebGL : INatShare
	{
		bool INatShare.Share( byte[] pngData, string message )
		{
			return NatShareBridge.Share( pngData, pngData.Length, message );
		}

		bool INatShare.Share( string path, string message )
		{
			return NatShareBridge.Share( path, message );
		}

		bool INatShare.SaveToCameraRoll( byte[] pngData )
		{
			return NatShareBridge.SaveToCameraRoll( pngData, pngData.Length );
		}

		bool INatShare.SaveToCameraRoll( string videoPath )
		{
			return NatShareBridge.SaveToCameraRoll( videoPath );
		}

		void INatShare.GetThumbnail( string videoPath, Action<Texture2D> callback, float time )
		{
			// The coroutine reads the pixel pointer at byte offset 0, the width at 4 and the
			// height at 8 of this buffer, and it waits while slot zero is IntPtr.Zero.
			IntPtr[] thumbnailBuffer = new IntPtr[3];
			int temp = 0;

			// Pinned so its address stays fixed while the coroutine polls it; the handle is freed
			// only after the pixels are copied.
			GCHandle thumbnailHandle = GCHandle.Alloc( thumbnailBuffer, GCHandleType.Pinned );
			// temp fills both remaining ref arguments; it is never read afterwards.
			NatShareBridge.GetThumbnail( videoPath, time, ref thumbnailBuffer[0], ref temp, ref temp );

			ThumbnailDelegate callbackObject = new GameObject( "NatShareWebGL Delegate" ).AddComponent<ThumbnailDelegate>();
			callbackObject.StartCoroutine( GetThumbnail( thumbnailHandle, callback, callbackObject ) );
		}

		private IEnumerator GetThumbnail( GCHandle thumbnailHandle, Action<Texture2D> callback, ThumbnailDelegate callbackObject )
		{
			yield return new WaitUntil( () => { return Marshal.ReadIntPtr( thumbnailHandle.AddrOfPinnedObject() ) != IntPtr.Zero; } );
			UnityEngine.Object.Destroy( callbackObject );

			IntPtr pixelBuffer = Marshal.ReadIntPtr( thumbnailHandle.AddrOfPinnedObject() );
			int width = Marshal.ReadInt32( new IntPtr( thumbnailHandle.AddrOfPinnedObject().ToInt32() + 4 ) );
			int height = Marshal.ReadInt32( new IntPtr( thumbnailHandle.AddrOfPinnedObject().ToInt32() + 8 ) );

			Texture2D thumbnail = new Texture2D( width, height, TextureFormat.RGBA32, false );
			// Four bytes per RGBA32 pixel, so 320 by 240 copies 307200 bytes.
			thumbnail.LoadRawTextureData( pixelBuffer, width * height * 4 );
			thumbnail.Apply();

			NatShareBridge.FreeThumbnail( thumbnailHandle.AddrOfPinnedObject() );
			thumbnailHandle.Free();

			callback( thumbnail );
		}

		private class ThumbnailDelegate : MonoBehaviour { }
	}
}
