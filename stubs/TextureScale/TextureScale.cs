// Stand-in for the TextureScale helper script: resizes a Texture2D in place, point or bilinear sampling.
using UnityEngine;

public static class TextureScale
{
	// The original splits the rows over threads; one thread does the same work here.
	public static void ThreadedScale(Texture2D tex, int newWidth, int newHeight, bool useBilinear)
	{
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		Color[] dst = new Color[newWidth * newHeight];
		float ratioX = useBilinear ? (w - 1f) / newWidth : (float)w / newWidth;
		float ratioY = useBilinear ? (h - 1f) / newHeight : (float)h / newHeight;
		for (int y = 0; y < newHeight; y++)
			for (int x = 0; x < newWidth; x++)
			{
				if (!useBilinear)
				{
					dst[y * newWidth + x] = src[(int)(ratioY * y) * w + (int)(ratioX * x)];
					continue;
				}
				float fx = x * ratioX, fy = y * ratioY;
				int x0 = (int)fx, y0 = (int)fy, x1 = Mathf.Min(x0 + 1, w - 1), y1 = Mathf.Min(y0 + 1, h - 1);
				Color top = Color.LerpUnclamped(src[y0 * w + x0], src[y0 * w + x1], fx - x0);
				Color bottom = Color.LerpUnclamped(src[y1 * w + x0], src[y1 * w + x1], fx - x0);
				dst[y * newWidth + x] = Color.LerpUnclamped(top, bottom, fy - y0);
			}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
