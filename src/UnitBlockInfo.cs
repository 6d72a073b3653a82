/*
 * Stores a brick id on a GameObject, defaulting to -1.
 */
using UnityEngine;

public class UnitBlockInfo : MonoBehaviour
{
	public int idBrick = -1;
}
