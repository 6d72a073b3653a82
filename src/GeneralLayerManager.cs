/*
 * Keeps the background layers of the scene as children of this object and rebuilds them when the
 * environment changes. SwitchEnvironmentAndInitNew runs the cycle in a fixed order: layers reset
 * themselves, current children are destroyed, the LayerManager children of a fresh prefab instance
 * are moved under this object, and those layers are registered, given the reference camera and
 * fenced by collider strips. Start runs it once with the island environment.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.AssetManagment;

public class GeneralLayerManager : MonoBehaviour
{
	public GeneralParams globalParams;
	public static GeneralLayerManager instance;

	public Camera cameraEdit;

	private List<LayerManager> layerList = new List<LayerManager>();
	private bool isActive = false;
	public float rapportEditPlay = 0.49f;
	private List<GameObject> limitGList = new List<GameObject>();
	private int levelLimitSize = 4;

	private void Awake()
	{
		// A second manager destroys the component held in instance and then takes its place.
		if (instance != null)
		{
			Destroy(instance);
			instance = this;
		}
		else
		{
			instance = this;
		}
	}

	private void Start()
	{
		switchEnvironmentWithUnivers();
	}

	public void SwitchReferentCamera(Camera cam)
	{
		foreach (LayerManager lm in layerList)
		{
			lm.ChangeCamera(cam);
		}
	}

	public void switchEnvironmentWithUnivers()
	{
		SwitchEnvironmentAndInitNew((GameObject)Instantiate(RessourcesBank.GetAsset<GameObject>("background/IslandEnvironment")), cameraEdit);
	}
	/// <summary>
	/// Looks exactly three levels down; particle systems at that depth are hidden in edit mode and
	/// shown otherwise.
	/// </summary>
	public void particleSystemManager(bool isEdit)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			for (int j = 0; j < transform.GetChild(i).childCount; j++)
			{
				for (int k = 0; k < transform.GetChild(i).GetChild(j).childCount; k++)
				{
					if (transform.GetChild(i).GetChild(j).GetChild(k).GetComponent<ParticleSystem>() != null)
					{
						transform.GetChild(i).GetChild(j).GetChild(k).gameObject.SetActive(!isEdit);
					}
				}
			}
		}
	}

	public void smoothTransiEditPlay(float value)
	{
		iTween.ScaleTo(gameObject, iTween.Hash("x", value, "y", value, "z", value, "time", 0.8));
	}

	public void InitEnvironment(Camera reference)
	{
		if (isActive)
		{
			ClearEnvironment();
		}
		LayerManager l;
		for (int it = 0; it < transform.childCount; it++)
		{
			l = transform.GetChild(it).GetComponent<LayerManager>();
			if (l != null)
			{ 
				DefineOffsetIndex(l);
				layerList.Add(l);
				l.InitBackground(reference);
			}
		}
		isActive = true;
		SetLevelLimit();
	}

	/// <summary>
	/// For each pair of layers with the same sorting layer name, the one whose local z is not
	/// greater gains one; an earlier layer at z 5 and a new one at z 2 give the new one +1, while
	/// equal z credits the earlier one.
	/// </summary>
	private void DefineOffsetIndex(LayerManager lm)
	{
		foreach (LayerManager l in layerList)
		{
			if (l.sortingLayerName == lm.sortingLayerName)
			{
				if (l.transform.localPosition.z > lm.transform.localPosition.z)
				{
					lm.OffsetIndex++;
				}
				else
				{
					l.OffsetIndex++;
				}
			}
		}
	}

	public void ClearEnvironment()
	{
		foreach (LayerManager lm in layerList)
		{
			lm.ClearAndReset();
		}
		isActive = false;
	}

	/// <summary>
	/// Child destruction is deferred until the end of the frame, so the children are detached at
	/// once; the layer list is emptied at once.
	/// </summary>
	public void LeaveEnvironment()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		transform.DetachChildren();
		layerList = new List<LayerManager>();
	}
	/// <summary>
	/// Integer division sets the strips: with levelLimitSize 4 and a 20 by 10 level, bottom is
	/// centered at (10, -2) and sized 20 by 4, top at (10, 12), right at (22, 5) sized 4 by 10,
	/// left at (-2, 5).
	/// </summary>
	private void SetLevelLimit()
	{
		int width = Settings.levelData.levelWidth;
		int height = Settings.levelData.levelHeight;
		if (globalParams.limitBottom)
		{
			AddLimit(new Vector2(width / 2, -levelLimitSize / 2), width, levelLimitSize);
		}
		if (globalParams.limitTop)
		{
			AddLimit(new Vector2(width / 2, height + levelLimitSize / 2), width, levelLimitSize);
		}
		if (globalParams.limitRight)
		{
			AddLimit(new Vector2(width + levelLimitSize / 2, height / 2), levelLimitSize, height);
		}
		if (globalParams.limitLeft)
		{
			AddLimit(new Vector2(-levelLimitSize / 2, height / 2), levelLimitSize, height);
		}
	}
	private void AddLimit(Vector2 center, int width, int height)
	{
		GameObject l = new GameObject("levelLimit");

		l.transform.SetParent(transform);
		l.layer = LayerMask.NameToLayer("LevelLimit");
		l.AddComponent<BoxCollider2D>();
		// The center goes into the collider's offset, so the strip is placed relative to the limit
		// object's own position.
		l.GetComponent<BoxCollider2D>().offset = center;
		l.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
		limitGList.Add(l);
	}

	public void GenerateEnvironment(GameObject environmentPrefab)
	{
		if (layerList.Count > 0)
		{
			LeaveEnvironment();
		}
		int cptr = environmentPrefab.transform.childCount;
		// Iterates backward because SetParent takes the child out of the prefab, which would shift
		// later indices in a forward loop; children without a LayerManager stay in the prefab.
		for (int it = cptr - 1; it >= 0; it--)
		{
			Transform trf = environmentPrefab.transform.GetChild(it);
			if (trf.GetComponent<LayerManager>() == null)
			{
				continue;
			}
			float offset = trf.localPosition.z;
			trf.SetParent(transform, false);
			trf.localPosition = new Vector3(trf.localPosition.x, trf.localPosition.y, offset);
		}
	}
	public void SwitchEnvironmentAndInitNew(GameObject environmentPrefab, Camera referenceCam)
	{
		ClearEnvironment();
		LeaveEnvironment();
		GenerateEnvironment(environmentPrefab);
		InitEnvironment(referenceCam);
	}
}
