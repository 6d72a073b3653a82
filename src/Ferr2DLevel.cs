/*
 * Serializable level data: a level holds a list of grounds, and each ground stores a point list, a
 * position and three integer values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Ferr2DGround {

	public Vector2 Pos;
	public List<Vector2> Points;
	public int Ghost;
	public int ID;
    public int Health;
	
	public Ferr2DGround(List<Vector2> points, Vector2 pos, int ghost, int id, int health) {
		Pos = pos;
		// Copies the caller's list, so later edits to that list leave this ground unchanged.
		Points = new List<Vector2>(points);
		Ghost = ghost;
		ID = id;
        Health = health;
	}
}
[System.Serializable]
public class Ferr2DLevel {
	
    public List<Ferr2DGround> Grounds;

	public Ferr2DLevel () {
        Grounds = new List<Ferr2DGround>();
	}
}
