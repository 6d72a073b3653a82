using UnityEngine;
using UnityEngine.UI;

namespace Renvevo.Utilities
{
    /// <summary>
    /// On utilise un script common dans le cas ou importer du code d'autres scripts 
    /// serait compliqué, contre productif, ou pas clair, dans notre cas, les cursor utilisent ce script.
    /// </summary>
    public class Common : MonoBehaviour
    {
        public static Vector3 CursorPos { get; private set; }
        public static Vector2 CursorWorldPos { get; private set; }
        public static Vector2 CursorWorldPosLast { get; private set; }

        /// <summary>
        /// True while the mouse drives the cursor; false while the gamepad moves ControlPos.
        /// </summary>
        static bool mouseState = true;

        Vector3 MousePosLast;
        static Vector2 ControlPos;
        public static bool noCursor = false;

        int speedCursor = 15;
        
        void Awake()
        {
            Initialize();
        }

        void Update()
        {
            if (Camera.main == null)
            {
                return;
            }

            // The device is chosen before positions are computed, so a switch back to the mouse
            // applies this same frame.
            DefineInputDevice();
            SetCursorInfo();
        }

        void Initialize()
        {
            if (Camera.main == null)
            {
                return;
            }
        }

        /// <summary>
        /// Change l'état de la sourie et enleve le cursor de controller.
        /// </summary>
        public static void MouseState()
        {
            mouseState = true;
            noCursor = false;
            Singleton<ControllerSystem>.Instance.GiveUp();
            Singleton<ControllerSystem>.Instance.gameObject.GetComponent<Image>().enabled = false;
            Cursor.visible = true;
        }

        /// <summary>
        /// Change l'état de la sourie et active le cursor de controller.
        /// </summary>
        void ControlState()
        {
            mouseState = false;
            // The gamepad cursor starts where the mouse was, so switching doesn't make it jump.
            ControlPos = Input.mousePosition;
            Singleton<ControllerSystem>.Instance.gameObject.GetComponent<Image>().enabled = true;
            Cursor.visible = false;
        }

        /// <summary>
        /// Repasse à la sourie quand elle bouge alors que le cursor de controller est utilisé.
        /// </summary>
        void DefineInputDevice()
        {
            // Only in Edit state: any mouse movement since last frame hands control back to the
            // mouse.
            if (Singleton<ControllerSystem>.Instance.GetState() == ControllerSystem.State.Edit && !mouseState && Input.mousePosition != MousePosLast)
            {
                MouseState();
            }
        }

        /// <summary>
        /// Définie CursorPos et CursorWorldPos en fonction de l'état de la sourie.
        /// </summary>
        void SetCursorInfo()
        {
            if (mouseState)
            {
                CursorWorldPosLast = CursorWorldPos;
                CursorWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                CursorPos = Input.mousePosition;
            }
            else
            {
                if (Input.GetAxis("VerticalY") != 0 || Input.GetAxis("HorizontalX") != 0)
                {
                    // noCursor freezes the gamepad cursor, but its position is still published
                    // below.
                    if (!noCursor)
                    {
                        Vector2 newPos = new Vector2(0, 0);
                        // Moves up to speedCursor screen pixels per frame at full tilt; an axis
                        // value of 0.5 gives 7.5.
                        newPos.x += Input.GetAxis("HorizontalX") * speedCursor;
                        newPos.y += Input.GetAxis("VerticalY") * speedCursor;
                        ControlPos += newPos;
                        // Kept inside the screen, e.g. x of -3 becomes 0 and width+10 becomes
                        // width.
                        ControlPos = new Vector2(Mathf.Min(Mathf.Max(ControlPos.x, 0), Screen.width), Mathf.Min(Mathf.Max(ControlPos.y, 0), Screen.height));
                    }
                }

                CursorPos = ControlPos;
                CursorWorldPosLast = CursorWorldPos;
                CursorWorldPos = Camera.main.ScreenToWorldPoint(CursorPos);
                Singleton<ControllerSystem>.Instance.gameObject.transform.position = CursorWorldPos;
            }
            // Recorded every frame so DefineInputDevice compares against the previous frame.
            MousePosLast = Input.mousePosition;
        }
    }
}
