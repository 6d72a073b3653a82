/*
 * Moves a camera pivot that follows the character's X and Z every frame. Its Y eases toward the
 * character only while the character is grounded or wall-climbing, and snaps when the character
 * leaves a vertical band around the pivot.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class CameraPivotPoint : MonoBehaviour
{
	public CorgiController controller{private get; set;}
	public CharacterBehavior cb{private get;set;}

	[Range(0,1)]
	public float smoothYFall;
	[Range(0,1)]
	public float smoothYJump;
	public float reposYSpeed = 3.8f;
	public float reposXSpeed = 3f;

	public float limitOutYTop = 5;
	public float limitOutYDown =-0.9f;

	private void Start()
	{
		name = "PointPivot";
	}

	private void Update()
	{
		if (controller == null)
			return;

		SetCameraPosition ();
	}

	private void SetCameraPosition()
	{
		Vector3 characterPos = controller.transform.position;

		float delta = (characterPos.y-transform.position.y);
		bool moveY =  cb.IsGrounded() || cb.BehaviorState.WallClimb;
		bool snapY = false;

		// A snap puts the character exactly on the band edge. With the pivot at 0, the character
		// at 7 and limitOutYTop at 5, delta becomes 2 and the pivot jumps to 2.
		if (delta > limitOutYTop && !moveY)
		{
			snapY = moveY = true;
			delta -= limitOutYTop;
		}
		else if (delta < limitOutYDown && !moveY)
		{
			snapY = moveY = true;
			delta -= limitOutYDown;
		}
				
		// Easing covers delta × deltaTime × reposYSpeed per frame. A delta of 1 at 60 fps moves
		// about 0.063.
		Vector3 pos = new Vector3(characterPos.x, moveY?
			(snapY?
				transform.position.y + delta :
				transform.position.y + delta* Time.deltaTime * reposYSpeed)
			:
				transform.position.y, 
			characterPos.z);


		transform.position = pos;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere (transform.position, 0.1f);
	}
}
