// Stand-in for Unity's LayerMask and SortingLayer, with the project's physics and sorting layers.
using System;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;
		// The project's physics layers by number (Unity's built-in ones are 0-2, 4, 5).
		static readonly string[] s_names = Build();
		static string[] Build()
		{
			var n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			n[8] = "Platforms"; n[9] = "Player"; n[10] = "NoCollisionWithCharacters"; n[11] = "Impassable"; n[12] = "Enemies";
			n[13] = "EnemyProjectiles"; n[14] = "NoCollision"; n[15] = "LevelImpassable"; n[16] = "Ladders"; n[18] = "NOAIGeneratorPassage";
			n[20] = "HelpCircle"; n[21] = "Plan0"; n[22] = "Plan1"; n[23] = "Plan2"; n[24] = "Plan3"; n[29] = "LevelLimit";
			return n;
		}
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };
		public static int NameToLayer(string layerName) => Array.IndexOf(s_names, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] ?? "" : "";
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	public struct SortingLayer
	{
		// The project's sorting layers, back to front.
		static readonly string[] s_names = { "PreBackground", "BackgroundDeco", "Default", "default", "Platforms", "IA", "PreForground", "Foreground", "GhostObjects", "UI", "popup", "PopupSystem", "ContextualMenu", "Loader" };
		/// <summary>
		/// Ids are fixed here as 0 for "Default" and 1000 plus the list position for every other
		/// layer, whereas Unity gives each sorting layer its own unique id from the project
		/// settings, so these numbers match Unity's only for Default.
		/// </summary>
		static readonly SortingLayer[] s_layers = s_names.Select((n, i) => new SortingLayer { m_Id = n == "Default" ? 0 : 1000 + i }).ToArray();
		int m_Id;
		public int id => m_Id;
		public string name => IDToName(m_Id);
		public int value => GetLayerValueFromID(m_Id);
		public static SortingLayer[] layers => (SortingLayer[])s_layers.Clone();
		static int Index(int id) => Array.FindIndex(s_layers, l => l.m_Id == id);
		public static string IDToName(int id) { int i = Index(id); return i < 0 ? "<unknown layer>" : s_names[i]; }
		public static int NameToID(string name) { int i = Array.IndexOf(s_names, name); return i < 0 ? 0 : s_layers[i].m_Id; }
		public static bool IsValid(int id) => Index(id) >= 0;
		public static int GetLayerValueFromID(int id) { int i = Index(id); return i < 0 ? 0 : i - Array.IndexOf(s_names, "Default"); }
		public static int GetLayerValueFromName(string name) => GetLayerValueFromID(NameToID(name));
	}
}
