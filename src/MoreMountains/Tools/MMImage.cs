using System.Collections;
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Colour flicker coroutines: the colour alternates between flickerColor and endColor every
	/// flickerSpeed seconds for flickerDuration seconds, then rests on endColor.
	/// </summary>
	public static class MMImage
	{
		public static IEnumerator Flicker(Renderer renderer, Color flickerColor, float flickerSpeed, float flickerDuration, Color endColor)
		{
			if (renderer == null)
			{
				yield break;
			}
			for (float t = 0; t < flickerDuration; t += 2 * flickerSpeed)
			{
				renderer.material.color = flickerColor;
				yield return new WaitForSeconds(flickerSpeed);
				renderer.material.color = endColor;
				yield return new WaitForSeconds(flickerSpeed);
			}
			renderer.material.color = endColor;
		}

		/// <summary>
		/// The same flicker over every sprite and sprite mesh under the object.
		/// </summary>
		public static IEnumerator FlickerAllSprite(GameObject gfx, Color flickerColor, float flickerSpeed, float flickerDuration, Color endColor)
		{
			if (gfx == null)
			{
				yield break;
			}
			SpriteRenderer[] sprites = gfx.GetComponentsInChildren<SpriteRenderer>();
			Anima2D.SpriteMeshInstance[] meshes = gfx.GetComponentsInChildren<Anima2D.SpriteMeshInstance>();
			for (float t = 0; t < flickerDuration; t += 2 * flickerSpeed)
			{
				SetColor(sprites, meshes, flickerColor);
				yield return new WaitForSeconds(flickerSpeed);
				SetColor(sprites, meshes, endColor);
				yield return new WaitForSeconds(flickerSpeed);
			}
			SetColor(sprites, meshes, endColor);
		}

		static void SetColor(SpriteRenderer[] sprites, Anima2D.SpriteMeshInstance[] meshes, Color color)
		{
			foreach (SpriteRenderer s in sprites)
			{
				if (s != null) s.color = color;
			}
			foreach (Anima2D.SpriteMeshInstance m in meshes)
			{
				if (m != null) m.color = color;
			}
		}
	}
}
