/*
 * Routes image and video sharing, camera-roll saves and thumbnail requests to bridge calls.
 * Thumbnails arrive asynchronously: a pinned three-slot buffer goes to the bridge, and a throwaway
 * GameObject runs a coroutine that polls the buffer. Once it is filled, the coroutine copies the
 * pixels into a texture, frees both buffers and hands the texture to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
			// The coroutine reads the pixel pointer from slot zero, the width from slot one and the
			// height from slot two of this buffer, and it waits while slot zero is IntPtr.Zero.
			IntPtr[] thumbnailBuffer = new IntPtr[3];

			// Pinned so its address stays fixed while the coroutine polls it; the handle is freed
			// only after the pixels are copied.
			GCHandle thumbnailHandle = GCHandle.Alloc( thumbnailBuffer, GCHandleType.Pinned );
			// The bridge writes the width and the height into slots one and two.
			NatShareBridge.GetThumbnail( videoPath, time, ref thumbnailBuffer[0], ref Unsafe.As<IntPtr, int>( ref thumbnailBuffer[1] ), ref Unsafe.As<IntPtr, int>( ref thumbnailBuffer[2] ) );

			ThumbnailDelegate callbackObject = new GameObject( "NatShareWebGL Delegate" ).AddComponent<ThumbnailDelegate>();
			callbackObject.StartCoroutine( GetThumbnail( thumbnailHandle, callback, callbackObject ) );
		}

		private IEnumerator GetThumbnail( GCHandle thumbnailHandle, Action<Texture2D> callback, ThumbnailDelegate callbackObject )
		{
			yield return new WaitUntil( () => { return Marshal.ReadIntPtr( thumbnailHandle.AddrOfPinnedObject() ) != IntPtr.Zero; } );
			UnityEngine.Object.Destroy( callbackObject.gameObject );

			IntPtr pixelBuffer = Marshal.ReadIntPtr( thumbnailHandle.AddrOfPinnedObject() );
			int width = Marshal.ReadInt32( thumbnailHandle.AddrOfPinnedObject(), IntPtr.Size );
			int height = Marshal.ReadInt32( thumbnailHandle.AddrOfPinnedObject(), 2 * IntPtr.Size );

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
