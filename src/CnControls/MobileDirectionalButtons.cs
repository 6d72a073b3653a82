/*
 * Turns pointer presses and drags over a container holding two hit boxes into a left/right value
 * of -1, 0 or 1, written to a registered virtual horizontal axis. The pointer handlers only set
 * the selection state and toggle the border highlights. Update then calls ComputeDirection each
 * frame to copy that state into inputDirection.x and the axis. The axis is registered with
 * CnInputManager while the component is enabled. When it is disabled, the axis is unregistered and
 * the state cleared.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
	public class MobileDirectionalButtons : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
	{
		enum BtnSelectionState
		{
			NONE,
			LEFT,
			RIGHT
		}

		[SerializeField]
		private string xAxisName = "Horizontal";


		[SerializeField]
		private RectTransform leftBtnHitBox;
		[SerializeField]
		private RectTransform rightBtnHitBox;
		[SerializeField]
		private GameObject leftBtnBorder;
		[SerializeField]
		private GameObject rightBtnBorder;

		private VirtualAxis horizontalVirtualAxis;
		private RectTransform containerRectTr;
		private BtnSelectionState state;
		public Vector2 inputDirection;

		void Awake ()
		{
			containerRectTr = GetComponent<RectTransform>();
		}

		void Start ()
		{
			state = BtnSelectionState.NONE;
			leftBtnBorder.SetActive(false);
			rightBtnBorder.SetActive(false);
		}

		void OnEnable()
		{
			// The axis is created once and kept across disable/enable cycles. OnEnable runs before
			// the first Update, so ComputeDirection finds it set.
			horizontalVirtualAxis = horizontalVirtualAxis ?? new VirtualAxis(xAxisName);
			CnInputManager.RegisterVirtualAxis(horizontalVirtualAxis);
		}

		void OnDisable()
		{
			inputDirection.x = 0f;
			state = BtnSelectionState.NONE;
			leftBtnBorder.SetActive(false);
			rightBtnBorder.SetActive(false);
			CnInputManager.UnregisterVirtualAxis(horizontalVirtualAxis);
		}

		void Update ()
		{
			ComputeDirection();
		}

		#region IPointerDownHandler implementation
		public virtual void OnPointerDown(PointerEventData pPointerData)
		{
			// A press is handled like a drag, so a side is selected on the first touch, not only
			// after movement.
			OnDrag(pPointerData);
		}
		#endregion

		#region IPointerUpHandler implementation
		public virtual void OnPointerUp(PointerEventData pPointerData)
		{
			state = BtnSelectionState.NONE;
			leftBtnBorder.SetActive(false);
			rightBtnBorder.SetActive(false);
			// Recomputes at once, so the axis returns to 0 on release rather than on the next
			// Update.
			ComputeDirection();
		}
		#endregion

		#region IDragHandler implementation
		public virtual void OnDrag(PointerEventData pPointerData)
		{
			if(RectTransformUtility.RectangleContainsScreenPoint(containerRectTr, pPointerData.position, pPointerData.pressEventCamera))
			{
				// If the pointer is inside the container but over neither hit box, the previous
				// state and borders are kept.
				if(RectTransformUtility.RectangleContainsScreenPoint(leftBtnHitBox, pPointerData.position, pPointerData.pressEventCamera))
				{
					state = BtnSelectionState.LEFT;
					leftBtnBorder.SetActive(true);
					rightBtnBorder.SetActive(false);
				}
				else if (RectTransformUtility.RectangleContainsScreenPoint(rightBtnHitBox, pPointerData.position, pPointerData.pressEventCamera))
				{
					state = BtnSelectionState.RIGHT;
					leftBtnBorder.SetActive(false);
					rightBtnBorder.SetActive(true);
				}
			}
			else
			{
				// Leaving the container clears the state but leaves the border highlights as they
				// were.
				state = BtnSelectionState.NONE;
			}
		}
		#endregion

		private void ComputeDirection()
		{
			if(state == BtnSelectionState.RIGHT)
			{
				inputDirection.x = 1f;
			}
			else if(state == BtnSelectionState.LEFT)
			{
				inputDirection.x = -1f;
			}
			else if(state == BtnSelectionState.NONE)
			{
				inputDirection.x = 0f;
			}
			horizontalVirtualAxis.Value = inputDirection.x;
		}
	}
}
