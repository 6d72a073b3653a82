/*
 * Fills one background layer with a row of pieces drawn in turn from elementToClip. Awake snaps
 * the layer onto its stick line and creates one empty pool per element index; InitBackground
 * places the first piece and picks the per-frame positioning action. Once a camera is set, each
 * Update adds a piece at an end of the row whose edge nears the screen and sends pieces far
 * outside it back to their type's pool. CENTER, TOP and BOTTOM layers extend along x, RIGHT and
 * LEFT along y, and CENTER also follows the camera's y.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LayerManager : MonoBehaviour
{
	public List<GameObject> elementToClip = new List<GameObject>();
	public string sortingLayerName = "default";
	private List<GraphicLayer> clippedList = new List<GraphicLayer>();
	private Dictionary<int, List<GraphicLayer>> clipPool = new Dictionary<int, List<GraphicLayer>>();
	private int lastIndex { get { return clippedList.Count - 1; } }
	private Camera cam;
	[HideInInspector]
	public int OffsetIndex = 0;
	public enum Positioning { TOP, CENTER, BOTTOM, RIGHT, LEFT };
	[SerializeField]
	private Positioning positionInSpace = Positioning.CENTER;
	private const float MARGIN_FACTOR = 0.1f;
	private Dictionary<Positioning, Action> enumToAction = new Dictionary<Positioning, Action>();
	private Action positioning;
	private const float Y_BOTTOM_STICKLINE = -7;
	private float yStickLine;
	private float xStickLine;
	public bool shouldUseZPos;
	public float zPos;

	private void Awake()
	{
		enumToAction.Add(Positioning.CENTER, CenterPositioning);
		enumToAction.Add(Positioning.TOP, FixedYPositioning);
		enumToAction.Add(Positioning.BOTTOM, FixedYPositioning);
		enumToAction.Add(Positioning.RIGHT, FixedXPositioning);
		enumToAction.Add(Positioning.LEFT, FixedXPositioning);
		InitPosition(positionInSpace);
		int it = 0;
		foreach (GameObject elem in elementToClip)
		{
			clipPool.Add(it++, new List<GraphicLayer>());
		}
		gameObject.layer = LayerMask.NameToLayer("NoCollision");
	}
	private void InitPosition(Positioning pos)
	{
		xStickLine = transform.position.x;
		yStickLine = transform.position.y;
		// TOP and RIGHT use the level height and width from Settings, BOTTOM the fixed
		// Y_BOTTOM_STICKLINE, LEFT x 0; CENTER keeps the current position.
		switch(pos)
		{
			case Positioning.TOP :
				yStickLine = Settings.levelData.levelHeight;
				break;
			case Positioning.BOTTOM :
				yStickLine = Y_BOTTOM_STICKLINE;
				break;
			case Positioning.RIGHT :
				xStickLine = Settings.levelData.levelWidth;
				break;
			case Positioning.LEFT :
				xStickLine = 0;
				break;
		}
		transform.position = new Vector3(xStickLine, yStickLine, transform.position.z);
	}
	/// <summary>
	/// Needs at least one entry in elementToClip; the first piece gets idOrder 0 so later pieces
	/// cycle on from it.
	/// </summary>
	public void InitBackground(Camera reference)
	{
		cam = reference;
		GameObject firstInstance = Instantiate(elementToClip[0]);
		firstInstance.transform.SetParent(transform, false);
		clippedList.Add(firstInstance.GetComponent<GraphicLayer>());
		firstInstance.transform.localPosition = Vector3.zero;
		firstInstance.GetComponent<GraphicLayer>().InitLimitAndSorting(sortingLayerName, positionInSpace);
		firstInstance.GetComponent<GraphicLayer>().idOrder = 0;
		firstInstance.GetComponent<GraphicLayer>().InitExtreme();
		positioning = enumToAction[positionInSpace];
		// Every descendant, inactive ones included, takes this object's layer, which Awake set to
		// NoCollision.
		Component[] components = gameObject.GetComponentsInChildren(typeof(Transform), true);
		for (int i = 0; i < components.Length; i++)
			components[i].gameObject.layer = gameObject.layer;
	}
	/// <summary>
	/// Takes the oldest pooled piece of that type when there is one; a pooled piece keeps the limit
	/// and sorting it got when first created, so only fresh instances run InitLimitAndSorting.
	/// </summary>
	private GraphicLayer GetNewClip(int pTypeIndex)
	{
		GameObject newInstance;
		if (clipPool[pTypeIndex].Count == 0)
		{
			newInstance = Instantiate(elementToClip[pTypeIndex]);
			newInstance.GetComponent<GraphicLayer>().idOrder = pTypeIndex;
			newInstance.transform.SetParent(transform, false);
			newInstance.transform.localPosition = Vector3.zero;
			newInstance.GetComponent<GraphicLayer>().InitLimitAndSorting(sortingLayerName, positionInSpace);
		}
		else
		{
			newInstance = clipPool[pTypeIndex][0].gameObject;
			clipPool[pTypeIndex].RemoveAt(0);
			newInstance.SetActive(true);
		}
		return newInstance.GetComponent<GraphicLayer>();
	}
	private void AddLeft()
	{
		GraphicLayer instance = clippedList[0];
		int typeIndex = 0;
		Vector3 prefabPosition = Vector3.zero;
		float offset = 0;

		if (instance != null)
		{
			// Types cycle backward to the left, so idOrder 0 wraps to the last element.
			typeIndex = instance.idOrder <= 0 ? elementToClip.Count - 1 : instance.idOrder - 1;
			prefabPosition = instance.transform.localPosition;
			offset = instance.limit.min.x;
		}
		GraphicLayer newclip = GetNewClip(typeIndex);
		// Puts the new piece's right edge on the old first piece's left edge: an old piece at x 0
		// with limit.min.x 3 and a new one with limit.max.x 4 give x -7, whose right edge is -3.
		newclip.gameObject.transform.localPosition = new Vector3(prefabPosition.x - offset - newclip.limit.max.x, newclip.transform.localPosition.y, 0);
		clippedList.Insert(0, newclip);
		newclip.InitExtreme();
	}
	private void AddRight()
	{
		GraphicLayer instance = clippedList[clippedList.Count - 1];
		int typeIndex = 0;
		Vector3 prefabPosition = Vector3.zero;
		float offset = 0;
		if (instance != null)
		{
			typeIndex = instance.idOrder >= elementToClip.Count - 1 ? 0 : instance.idOrder + 1;
			prefabPosition = instance.transform.localPosition;
			offset = instance.limit.max.x;
		}
		GraphicLayer newclip = GetNewClip(typeIndex);
		// The new piece's left edge meets the last piece's right edge, and types cycle forward
		// with the last wrapping to 0.
		newclip.gameObject.transform.localPosition = new Vector3(prefabPosition.x + offset + newclip.limit.min.x, newclip.transform.localPosition.y, 0);
		clippedList.Add(newclip);
		newclip.InitExtreme();
	}
	private void AddTop()
	{
		GraphicLayer instance = clippedList[clippedList.Count - 1];
		int typeIndex = 0;
		Vector3 prefabPosition = Vector3.zero;
		float offset = 0;
		if (instance != null)
		{
			typeIndex = instance.idOrder >= elementToClip.Count - 1 ? 0 : instance.idOrder + 1;
			prefabPosition = instance.transform.localPosition;
			offset = instance.limit.max.y;
		}
		GraphicLayer newclip = GetNewClip(typeIndex);
		// The same stacking on y: the new piece's bottom edge meets the last piece's top edge
		// while x keeps the piece's own value.
		newclip.gameObject.transform.localPosition = new Vector3(newclip.transform.localPosition.x, prefabPosition.y + offset + newclip.limit.min.y, 0);
		clippedList.Add(newclip);
		newclip.InitExtreme();
	}
	private void AddBottom()
	{
		GraphicLayer instance = clippedList[0];
		int typeIndex = 0;
		Vector3 prefabPosition = Vector3.zero;
		float offset = 0;

		if (instance != null)
		{
			typeIndex = instance.idOrder <= 0 ? elementToClip.Count - 1 : instance.idOrder - 1;
			prefabPosition = instance.transform.localPosition;
			offset = instance.limit.min.y;
		}
		GraphicLayer newclip = GetNewClip(typeIndex);
		newclip.gameObject.transform.localPosition = new Vector3(newclip.transform.localPosition.x, prefabPosition.y - offset - newclip.limit.max.y, 0);
		clippedList.Insert(0, newclip);
		newclip.InitExtreme();
	}
	public void ChangeCamera(Camera _cam)
	{
		cam = _cam;
	}
	private void Update()
	{
		OnCamera();
	}
	private void OnCamera()
	{
		// cam is null until InitBackground or ChangeCamera sets it and again after ClearAndReset,
		// which halts all clipping.
		if (cam == null)
		{
			return;
		}
		positioning();
	}
	/// <summary>
	/// Each side adds at most one piece per call, so a wider gap closes over several frames. For a
	/// 1000-pixel-wide camera, a piece is added on the left while the first piece's left edge is
	/// right of -100 px and on the right while the last one's right edge is left of 1100 px;
	/// removal needs the first's right edge below -101 px or the last's left edge beyond 1101 px.
	/// </summary>
	private void ClipHorizontal()
	{	
		if (clippedList.Count == 0)
		{
			return;
		}
		GraphicLayer graphicprefab = clippedList[clippedList.Count - 1];
		GraphicLayer graphicprefab2 = clippedList[0];
		if (cam.WorldToScreenPoint(graphicprefab2.minWorld).x > -cam.pixelWidth * MARGIN_FACTOR)
		{
			AddLeft();
		}
		if (cam.WorldToScreenPoint(graphicprefab.maxWorld).x < cam.pixelWidth + cam.pixelWidth * MARGIN_FACTOR)
		{
			AddRight();
		}
		if (cam.WorldToScreenPoint(graphicprefab2.maxWorld).x < -(cam.pixelWidth + 10) * MARGIN_FACTOR)
		{
			RemovePart(0);
		}
		if (cam.WorldToScreenPoint(graphicprefab.minWorld).x > cam.pixelWidth + (cam.pixelWidth + 10) * MARGIN_FACTOR)
		{
			RemovePart(lastIndex);
		}
	}
	/// <summary>
	/// The same rule on screen y against pixelHeight, with bottom and top in place of left and
	/// right.
	/// </summary>
	private void ClipVertical()
	{
		if (clippedList.Count == 0)
		{
			return;
		}
		GraphicLayer graphicprefab = clippedList[clippedList.Count - 1];
		GraphicLayer graphicprefab2 = clippedList[0];
		if (cam.WorldToScreenPoint(graphicprefab2.minWorld).y > -cam.pixelHeight * MARGIN_FACTOR)
		{
			AddBottom();
		}
		if (cam.WorldToScreenPoint(graphicprefab.maxWorld).y < cam.pixelHeight + cam.pixelHeight * MARGIN_FACTOR)
		{
			AddTop();
		}
		if (cam.WorldToScreenPoint(graphicprefab2.maxWorld).y < -(cam.pixelHeight + 10) * MARGIN_FACTOR)
		{
			RemovePart(0);
		}
		if (cam.WorldToScreenPoint(graphicprefab.minWorld).y > cam.pixelHeight + (cam.pixelHeight + 10) * MARGIN_FACTOR)
		{
			RemovePart(lastIndex);
		}
	}
	private void CenterPositioning()
	{
		ClipHorizontal();
		Vector3 newPosition = new Vector3(transform.position.x,
				cam.transform.position.y,
				transform.position.z);
		transform.position = newPosition;
	}
	private void FixedYPositioning()
	{
		ClipHorizontal();
	}
	private void FixedXPositioning()
	{
		ClipVertical();
	}
	private void SortPerX()
	{
		// Orders by limit.min.x, a distance from the pivot, and never returns 0, so equal keys
		// compare as greater.
		clippedList.Sort(delegate (GraphicLayer x, GraphicLayer y)
		{
			if (x.limit.min.x < y.limit.min.x)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		});
	}
	/// <summary>
	/// Removes by reference, files the piece under its idOrder pool and zeroes its local x while
	/// keeping y and z.
	/// </summary>
	private void RemovePart(int index)
	{
		GraphicLayer graphicprefab = clippedList[index];
		graphicprefab.gameObject.SetActive(false);
		clippedList.Remove(graphicprefab);
		clipPool[graphicprefab.idOrder].Add(graphicprefab);
		graphicprefab.ResetToPool();
	}
	public void ClearAndReset()
	{
		foreach(GraphicLayer b in clippedList)
		{
			if (b != null)
			{ 
				// A piece whose first child carries an ActivBackground is only flagged with
				// haveToBeDestroy, not destroyed here; every piece needs at least one child for
				// this check.
				if (b.transform.GetChild(0).GetComponent<ActivBackground>() != null)
				{
					b.transform.GetChild(0).GetComponent<ActivBackground>().haveToBeDestroy = true;
				}
				else
				{ 
					Destroy(b.gameObject);
				}
			}
		}
		int cpty = 0;
		foreach (GameObject elem in elementToClip)
		{
			foreach (GraphicLayer b in clipPool[cpty])
			{
				if (b != null)
				{
					if (b.transform.GetChild(0).GetComponent<ActivBackground>() != null)
					{
						b.transform.GetChild(0).GetComponent<ActivBackground>().haveToBeDestroy = true;
					}
					else
					{
						Destroy(b.gameObject);
					}
				}
			}
			cpty++;
		}
		// A fresh list and empty pools for each element index leave the layer ready for another
		// InitBackground.
		clippedList = new List<GraphicLayer>();
		cpty = 0;
		foreach (GameObject elem in elementToClip)
		{
			clipPool[cpty++] = new List<GraphicLayer>();
		}
		cam = null;
	}
}
