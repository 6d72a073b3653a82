/*
 * Two data holders for tutorial bubbles. BubbleTuto carries one bubble's layout, text, parent, and
 * optional button and arrow settings. BubbleTutoItem holds the UI references of a spawned bubble.
 */
using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////
// class informations bulle dans la liste BubbleComponent.bubbles
//////////////////////////////////////////
public class BubbleTuto
{
	public Vector3      pos;
	public float        width;
	public float        height;
	public string        text;
	public bool			hasButton;
	public bool			hasArrow;
	public Vector3      arrowPos;
	public float		arrowRot;
	public Vector2      arrowSize;
	public Transform    parentTransform;
}

//////////////////////////////////////////
// class composant obtenu apres instantiation d'une BubbleTuto
//////////////////////////////////////////
public class BubbleTutoItem : MonoBehaviour
{
	public Transform		panel;
	public Button			panelBtn;
	public Button			okBtn;
	public Text				text;
	public Transform		arrow;
}
