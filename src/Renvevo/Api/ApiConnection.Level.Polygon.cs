using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
		private static partial class Level
		{
			public partial class Data
			{
				/// Reads "polygonsData" as stored by ElementCreateUpdate: a Json.NET Ferr2DGround
				/// {Pos, Points[], Ghost, ID, Health}. "empty" (no ground sent) gives no points.
				public static void LoadPolygonData(ref Vector2 pos, ref List<Vector2> points, string data)
				{
					points.Clear();
					pos = Vector2.zero;
					if (string.IsNullOrEmpty(data) || data == "empty")
						return;
					JObject ground = JObject.Parse(data);
					pos = ReadVector(ground["Pos"]);
					if (ground["Points"] is JArray list)
						foreach (JToken point in list)
							points.Add(ReadVector(point));
				}

				static Vector2 ReadVector(JToken v)
				{
					return v == null || v.Type == JTokenType.Null ? Vector2.zero : new Vector2((float)v["x"], (float)v["y"]);
				}
			}
		}
	}
}
