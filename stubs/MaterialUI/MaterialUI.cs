// Stand-in for MaterialUI's icons, vector images, nav drawer and extension methods (ImageData, MaterialIconHelper, VectorImage, MaterialNavDrawer, GetAddComponent, SetImage).
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
	public class ImageData
	{
		public string iconName;

		internal ImageData(string iconName) { this.iconName = iconName; }
	}

	// No icon font ships: an icon is known by its name only.
	public static class MaterialIconHelper
	{
		static readonly string[] names = { "save", "email", "error", "warning", "info", "check", "close", "help" };

		public static ImageData GetIcon(string iconName) { return new ImageData(iconName); }
		public static ImageData GetRandomIcon() { return GetIcon(names[UnityEngine.Random.Range(0, names.Length)]); }
	}

	// An icon drawn from MaterialUI's icon font: a Text holding the icon's glyph.
	public class VectorImage : Text
	{
	}

	public class MaterialNavDrawer : MonoBehaviour
	{
		public bool isOpen;

		public void Open() { isOpen = true; }
		public void Close() { isOpen = false; }
	}

	public static class MaterialExtensions
	{
		public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
		{
			T c = gameObject.GetComponent<T>();
			return c != null ? c : gameObject.AddComponent<T>();
		}

		public static T GetAddComponent<T>(this Component component) where T : Component
		{
			return component.gameObject.GetAddComponent<T>();
		}

		public static void SetImage(this Image image, Sprite sprite) { image.sprite = sprite; }
	}
}
