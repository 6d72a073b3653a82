/*
 * In the editor, ticking refresh makes OnValidate rebuild results with one line per RectTransform
 * in objs, giving its name, a screen point, its local position and its viewport point.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITest : MonoBehaviour {

	public bool refresh;
	public List <RectTransform> objs;
	public List <string> results;

	private void OnValidate()
	{
		if (refresh)
		{
			// Resetting the flag first makes each tick run once.
			refresh = false;

			results.Clear();

			foreach (RectTransform obj in objs)
			{
				string newLine =  obj.name + " : sp = " + RectTransformUtility.WorldToScreenPoint(Camera.main, obj.localScale) + " | wp = " + obj.localPosition + " | vp = " + Camera.main.WorldToViewportPoint(obj.transform.position);
				results.Add(newLine);
			}
		}


	}

}
