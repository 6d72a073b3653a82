/*
 * Links a level object instance and its id to the UI block objects shown for it; instance and
 * blocs are alternate property names for the same fields.
 */
using System.Collections.Generic;
using UnityEngine;
 using Renvevo.Level;

[System.Serializable]
public class UnitReferenceStruct {
	public LevelObjectInstance myBrickInstance = null;
	public int myBrickInstanceID = -1;
	public  List<GameObject> UIBlockGameObject;
	// The names UnitCodeManager uses (as sUnitReference).
	public LevelObjectInstance instance { get { return myBrickInstance; } set { myBrickInstance = value; } }
	public List<GameObject> blocs { get { return UIBlockGameObject; } set { UIBlockGameObject = value; } }
}
