/*
 * Turns raw input into static events that other code subscribes to: left and right pointer down,
 * held and up, plus Back, Escape and cursor movement. Each event is raised only when it has at
 * least one subscriber.
 */
using UnityEngine;
using Renvevo.Utilities;

namespace Renvevo
{
    public class InputManager : MonoBehaviour
    {
        public delegate void EventHandler();
        public static event EventHandler MouseLeft;
        public static event EventHandler MouseLeftDown;
        public static event EventHandler MouseLeftUp;
        public static event EventHandler MouseRight;
        public static event EventHandler MouseRightDown;
        public static event EventHandler MouseRightUp;
        public static event EventHandler Escape;
        public static event EventHandler Back;
        public static event EventHandler Mouse;

        /// <summary>
        /// Static, so the last reported cursor position is shared by all instances. It is updated
        /// only when Mouse fires.
        /// </summary>
        private static Vector2 precedentMousePos = Vector2.zero;

        /// <summary>
        /// These touch flags limit the first finger to one MouseLeftDown and one MouseLeftUp per
        /// touch.
        /// </summary>
        private bool alreadyTouched;
        private bool alreadyEnded;

        private bool canControl;

        void Start()
        {
        }
        void Update()
        {
            // Touch on mobile, mouse and keyboard elsewhere.
            if (Singleton<MobileHelper>.Instance.IsPlatformMobile()) DetectMobileInput();
            else DetectMouseInput();

        }

        void DetectMouseInput()
        {
            canControl = ControllerSystem.Instance.hasController;

            // Submit counts when a controller is present, or when it did not come from joystick
            // button 0 this frame. All three left checks use GetButtonDown, so one Submit press
            // fires MouseLeftDown, MouseLeft and MouseLeftUp in the same frame.
            if (Input.GetMouseButtonDown(0) || (Input.GetButtonDown("Submit") && canControl) || (Input.GetButtonDown("Submit") && !Input.GetKeyDown(KeyCode.JoystickButton0)))
            {
                if (MouseLeftDown != null)
                {
                    MouseLeftDown();
                }
            }

            if (Input.GetMouseButton(0) || (Input.GetButtonDown("Submit") && canControl) || (Input.GetButtonDown("Submit") && !Input.GetKeyDown(KeyCode.JoystickButton0)))
            {
                if (MouseLeft != null)
                {
                    MouseLeft();
                }
            }

            if (Input.GetMouseButtonUp(0) || (Input.GetButtonDown("Submit") && canControl) || (Input.GetButtonDown("Submit") && !Input.GetKeyDown(KeyCode.JoystickButton0)))
            {
                if (MouseLeftUp != null)
                {
                    MouseLeftUp();
                }
            }

            // Cancel follows the same rule with joystick button 1 and fires all three right-button
            // events in one frame.
            if (Input.GetMouseButtonDown(1) || (Input.GetButtonDown("Cancel") && canControl) || (Input.GetButtonDown("Cancel") && !Input.GetKeyDown(KeyCode.JoystickButton1)))
            {
                if (MouseRightDown != null)
                {
                    MouseRightDown();
                }
            }

            if (Input.GetMouseButton(1) || (Input.GetButtonDown("Cancel") && canControl) || (Input.GetButtonDown("Cancel") && !Input.GetKeyDown(KeyCode.JoystickButton1)))
            {
                if (MouseRight != null)
                {
                    MouseRight();
                }
            }

            if (Input.GetMouseButtonUp(1) || (Input.GetButtonDown("Cancel") && canControl) || (Input.GetButtonDown("Cancel") && !Input.GetKeyDown(KeyCode.JoystickButton1)))
            {
                if (MouseRightUp != null)
                {
                    MouseRightUp();
                }
            }

            // On the controller path, Back also requires isInTutoEdit to be false. Back is never
            // raised while ControllerSystem.Instance.enLoadPlay is true.
            if ((Input.GetButtonDown("Cancel") && canControl && !ControllerSystem.Instance.isInTutoEdit) || (Input.GetButtonDown("Cancel") && !Input.GetKeyDown(KeyCode.JoystickButton1)))
            {
                if (Back != null && !ControllerSystem.Instance.enLoadPlay)
                {
                    Back();
                }
            }

            if ((Input.GetButtonDown("Escape") && canControl) || (Input.GetButtonDown("Escape") && !Input.GetKeyDown(KeyCode.JoystickButton7)))
            {
                    // Escape subscribers take priority. If there are none, Escape falls back to
                    // Back, and this path has no enLoadPlay check.
                    if (Escape != null)
                    {
                        Escape();
                    }
                    else if (Back != null)
                    {
                        Back();
                    }
            }

            // Fires only when Common.CursorWorldPos has changed since the last firing, not on
            // every frame.
            if (Common.CursorWorldPos != precedentMousePos  && Mouse != null)
            {
                Mouse();
                precedentMousePos = Common.CursorWorldPos;
            }
        }

        void DetectMobileInput()
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch is read. Stationary frames fire nothing, while every Moved
                // frame fires MouseLeft.
                if (Input.GetTouch(0).phase == TouchPhase.Began && !alreadyTouched)
                {
                    if (MouseLeftDown != null)
                    {
                        MouseLeftDown();
                    }

                    alreadyTouched = true;
                    alreadyEnded = false;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (MouseLeft != null)
                    {
                        MouseLeft();
                    }
                }
                else if ((Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled) && !alreadyEnded)
                {
                    if (MouseLeftUp != null)
                    {
                        MouseLeftUp();
                    }

                    // Resetting both flags lets the next Began phase start a new press.
                    alreadyTouched = false;
                    alreadyEnded = true;
                }
            }
        }

    }
}
