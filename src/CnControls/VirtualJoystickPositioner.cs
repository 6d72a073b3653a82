/*
 * Shows the virtual joystick where the pointer goes down inside this rect, forwards press, drag
 * and release to it, and hides it again on release, so the joystick is visible only during a
 * touch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CnControls
{
    public class VirtualJoystickPositioner : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
    {
        [SerializeField]
        private RectTransform _virtualJoystick;
		VirtualJoystick _vjScript;
        private RectTransform _thisRectTransform;

		void Awake()
		{
			_thisRectTransform = GetComponent<RectTransform>();
			_vjScript = _virtualJoystick.gameObject.GetComponent<VirtualJoystick>();
		}

		void Start()
		{
			// Deactivating it also runs its OnDisable, so its axes stay unregistered until the
			// next press.
			_virtualJoystick.gameObject.SetActive(false);
		}

        public virtual void OnPointerDown(PointerEventData pPointerData)
        {
			// Activation comes before forwarding so the joystick's Awake and OnEnable have run
			// when it receives the press; if the point can't be converted, it stays shown where it
			// was and gets no press.
			_virtualJoystick.gameObject.SetActive(true);
			Vector2 touchPos;
			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(_thisRectTransform, pPointerData.position, pPointerData.pressEventCamera, out touchPos))
			{
				return;
			}
			_virtualJoystick.localPosition = touchPos;
			_vjScript.OnPointerDown(pPointerData);
        }

		public virtual void OnPointerUp(PointerEventData pPointerData)
		{
			_virtualJoystick.gameObject.SetActive(false);
			_vjScript.OnPointerUp(pPointerData);
		}

        public virtual void OnDrag(PointerEventData pPointerData)
        {
			_vjScript.OnDrag(pPointerData);
        }                   
    }
}
