// Stand-in for Anima2D: SpriteMesh assets, Bone2D bones and SpriteMeshInstance renderers keeping the mesh, bones, colour and sorting the scripts set.
using System.Collections.Generic;
using UnityEngine;

namespace Anima2D
{
	public class SpriteMesh : ScriptableObject
	{
	}

	public class Bone2D : MonoBehaviour
	{
	}

	public class SpriteMeshInstance : MonoBehaviour
	{
		public SpriteMesh spriteMesh;
		public Color color = Color.white;
		public int sortingLayerID;
		public int sortingOrder;

		public string sortingLayerName
		{
			get { return SortingLayer.IDToName(sortingLayerID); }
			set { sortingLayerID = SortingLayer.NameToID(value); }
		}

		// The bones the mesh is skinned to, and the names of the rig bones they stand for.
		public List<Bone2D> bones = new List<Bone2D>();
		public List<string> boneNames = new List<string>();
	}
}
