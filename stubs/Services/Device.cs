// Stand-ins for the phone plugins: SocialConnector (share sheet, prints), UniAndroidPermission (device permission) and TextureScale (bilinear resize); not the vendors' code.
using System;
using UnityEngine;

public static class SocialConnector
{
	/// <summary>The last share, for tests.</summary>
	public static string lastText, lastUrl, lastImagePath;

	public static void Share(string text, string url = null, string textureUrl = null)
	{
		lastText = text;
		lastUrl = url;
		lastImagePath = textureUrl;
		Debug.Log("[share] text: " + text);
		Debug.Log("[share] url: " + (url ?? "(none)"));
		Debug.Log("[share] image: " + (textureUrl ?? "(none)"));
	}
}

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
	/// <summary>Whether the permission is held; the host or a test may revoke it.</summary>
	public static bool granted = true;

	public static bool IsPermitted(AndroidPermission permission) { return granted; }

	/// <summary>The user allows: the permission is granted and onAllow runs on the next frame.</summary>
	public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
	{
		Debug.Log("[permission] " + permission + " requested: allowed");
		granted = true;
		if (onAllow != null) PlayerLoop.Post(onAllow);
	}
}

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int w = tex.width, h = tex.height;
		if (w <= 0 || h <= 0 || newWidth <= 0 || newHeight <= 0) return;
		Color[] source = tex.GetPixels();
		Color[] result = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++)
		{
			// Pixel centres of the new texture mapped onto the old one.
			float sy = Math.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0f, h - 1);
			int y0 = (int)sy, y1 = Math.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float sx = Math.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0f, w - 1);
				int x0 = (int)sx, x1 = Math.Min(x0 + 1, w - 1);
				Color bottom = Color.Lerp(source[y0 * w + x0], source[y0 * w + x1], sx - x0);
				Color top = Color.Lerp(source[y1 * w + x0], source[y1 * w + x1], sx - x0);
				result[y * newWidth + x] = Color.Lerp(bottom, top, sy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(result);
	}
}
