// Stand-in for CnControls' CnInputManager and VirtualAxis: virtual axes fed by the on-screen controls in src/CnControls, falling back to UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
	public class VirtualAxis
	{
		public string Name { get; private set; }
		public float Value { get; set; }

		public VirtualAxis(string name) { Name = name; }
	}

	public static class CnInputManager
	{
		static readonly Dictionary<string, List<VirtualAxis>> axes = new Dictionary<string, List<VirtualAxis>>();

		static CnInputManager() { EngineLoop.ResetHooks += axes.Clear; }

		public static void RegisterVirtualAxis(VirtualAxis virtualAxis)
		{
			List<VirtualAxis> list;
			if (!axes.TryGetValue(virtualAxis.Name, out list)) axes[virtualAxis.Name] = list = new List<VirtualAxis>();
			list.Add(virtualAxis);
		}

		public static void UnregisterVirtualAxis(VirtualAxis virtualAxis)
		{
			List<VirtualAxis> list;
			if (axes.TryGetValue(virtualAxis.Name, out list)) list.Remove(virtualAxis);
		}

		public static float GetAxis(string axisName) { return GetAxis(axisName, false); }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName, true); }

		// The first registered virtual axis of that name with a value, else the device axis.
		static float GetAxis(string axisName, bool raw)
		{
			List<VirtualAxis> list;
			if (axes.TryGetValue(axisName, out list))
				foreach (VirtualAxis a in list)
					if (Mathf.Abs(a.Value) > 1e-6f) return a.Value;
			return raw ? Input.GetAxisRaw(axisName) : Input.GetAxis(axisName);
		}
	}
}
