/*
 * Turns presses and drags on a background image into a direction vector of length at most one and
 * moves the child knob image to match. The vector is published through two named virtual axes,
 * which are registered with CnInputManager only while the component is enabled. Each frame a dead
 * zone is applied before the axes are written.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CnControls
{
	public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
	{
		[SerializeField]
		private string _yAxisName = "Vertical";
		[SerializeField]
		private string _xAxisName = "Horizontal";
		[SerializeField, Range(0f, 1f)]
		private float _deadZoneMagnitude = 0.5f;
		[SerializeField]
		private float _maxDistInput = 3f;

		public Vector2 inputDirection { get; set; }

		private Image _bgImg;
		private Image _joysticImg;
		private VirtualAxis _verticalAxis;
		private VirtualAxis _horizontalAxis;

		void Awake()
		{
			_bgImg = GetComponent<Image>();
			// The first child must carry the knob Image.
			_joysticImg = transform.GetChild(0).GetComponent<Image>();
			inputDirection = Vector3.zero;



		}


		void Update()
		{
			// Inputs under the dead zone are zeroed rather than rescaled, so with 0.5 the output
			// jumps from 0 straight to a magnitude of 0.5.
			if(inputDirection.magnitude < _deadZoneMagnitude)
			{
				inputDirection = Vector2.zero;
			}

			_verticalAxis.Value = inputDirection.y;
			_horizontalAxis.Value = inputDirection.x;
		}

		void OnEnable()
		{
			// Axes are created once and kept, so re-enabling registers the same objects again.
			_verticalAxis = _verticalAxis ?? new VirtualAxis(_yAxisName);
			CnInputManager.RegisterVirtualAxis(_verticalAxis);
			_horizontalAxis = _horizontalAxis ?? new VirtualAxis(_xAxisName);
			CnInputManager.RegisterVirtualAxis(_horizontalAxis);
		}

		void OnDisable()
		{
			CnInputManager.UnregisterVirtualAxis(_verticalAxis);
			CnInputManager.UnregisterVirtualAxis(_horizontalAxis);
		}

		public virtual void OnDrag(PointerEventData pPointerData)
		{
			Vector2 pos = Vector2.zero;

			RectTransform bgRectTransform = _bgImg.rectTransform;
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(bgRectTransform, pPointerData.position, pPointerData.pressEventCamera, out pos))
			{
				// Scales the processed variable pos[X,Y] by the background width and height
				pos.x = (pos.x / bgRectTransform.sizeDelta.x);
				pos.y = (pos.y / bgRectTransform.sizeDelta.y);

				// With a 200-wide background, a point 50 right of the pivot gives 50 / 200 = 0.25,
				// doubled to 0.5.
				float x = (bgRectTransform.pivot.x == 0.5f) ? pos.x*2 : pos.x*2 ;
				float y = (bgRectTransform.pivot.y == 0.5f) ? pos.y*2 : pos.y*2 ;


				inputDirection = new Vector2(x,  y);

				// Limits the vector "inputDirection" to a magnitude of one

				inputDirection = (inputDirection.magnitude > 1f) ? inputDirection.normalized : inputDirection;

				// At full input the knob moves the background size divided by _maxDistInput: with
				// 3, an input of 0.5 on a 200-wide background shifts it about 33 units.
				_joysticImg.rectTransform.anchoredPosition = new Vector2(inputDirection.x * (bgRectTransform.sizeDelta.x / _maxDistInput), inputDirection.y * (bgRectTransform.sizeDelta.y /  _maxDistInput  ) );
			}
		}

		public virtual void OnPointerDown(PointerEventData pPointerData)
		{
			OnDrag(pPointerData);
		}

		public virtual void OnPointerUp(PointerEventData pPointerData)
		{
			// Release clears the direction and recentres the knob; the axes read zero from the
			// next Update.
			inputDirection = Vector2.zero;
			_joysticImg.rectTransform.anchoredPosition = inputDirection;
		}
	}
}
