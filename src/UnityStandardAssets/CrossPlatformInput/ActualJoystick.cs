/*
 * Drives an on-screen touch joystick that writes two virtual axes into CrossPlatformInputManager.
 * Start registers the axes and hands UpdateFast to MethodManager; OnDestroy removes both again.
 * Each UpdateFast pass follows one finger, keeps the knob inside a circle of radius MovementRange
 * around m_StartPos, and turns the offset into axis values from -1 to 1. With the fixed base a
 * touch must start inside that circle; otherwise any touch on the left half of the screen starts
 * the stick there.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class ActualJoystick : MonoBehaviour
    {
        public enum AxisOption
        {
            // Options for which axes to use
            Both, // Use both
            OnlyHorizontal, // Only horizontal
            OnlyVertical // Only vertical
        }

        /// <summary>
        /// Overwritten in Start, in SwitchJoystickType and on every static-mode UpdateFast; it
        /// scales with Screen.width against a 1920-pixel reference width.
        /// </summary>
        private float MovementRange = 30f; // Max distance in pixels. (-MovementRange, MovementRange)
        public string horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input
        public string verticalAxisName = "Vertical"; // The name given to the vertical axis for the cross platform input
        public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use
        public static ActualJoystick singleton;
        public bool staticJoystick = false; //false is for mobile
        private RectTransform rTransform;
        private RectTransform parentRTransform;
        /// <summary>
        /// Screen point the knob offset is measured from: the parent's centre with the fixed base,
        /// the first touch point otherwise.
        /// </summary>
        private Vector3 m_StartPos;
        private bool m_UseX; // Toggle for using the x axis
        private bool m_UseY; // Toggle for using the Y axis
        private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
        private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input

        /// <summary>
        /// fingerId of the tracked touch; -1 means no finger holds the joystick.
        /// </summary>
        private int fingerID = -1;
        private bool joystickActive = false;

        private GraphicColorExtra joystickImage;
        private GraphicColorExtra parentImage;

        void Awake()
        {
            singleton = this;
            rTransform = GetComponent<RectTransform>();
            parentRTransform = rTransform.parent.GetComponent<RectTransform>();
            parentImage = parentRTransform.GetComponent<GraphicColorExtra>();
            joystickImage = GetComponent<GraphicColorExtra>();
        }

        void Start()
        {
            MethodManager.singleton.AddMethod(UpdateFast);
            CreateVirtualAxes();
            m_StartPos = joystickImage.rectTransform.position;


            // Half the parent's width, scaled to the screen: a 400-wide parent on a 960-pixel
            // screen gives 400 * 0.5 * 0.5 = 100 pixels.
            MovementRange = parentRTransform.sizeDelta.x * Screen.width/1920f * 0.5f;
        }

        /// <summary>
        /// Resets MovementRange for the chosen mode and shows or hides the base image, copying that
        /// color into UIPositionScript.originalColor.
        /// </summary>
        public void SwitchJoystickType(bool isStatic)
        {
            staticJoystick = isStatic;
            
            if(staticJoystick)
            {
                MovementRange = parentRTransform.sizeDelta.x * Screen.width / 1920f * 0.5f;
                parentImage.color = Color.white;
            }
            else
            {
                // The floating stick uses a 200-pixel reach at 1920 wide, for example 100 pixels
                // on a 960-pixel screen.
                MovementRange = 200f * Screen.width / 1920f;
                parentImage.color = Color.clear;
            }
            
            parentRTransform.GetComponent<UIPositionScript>().originalColor = parentImage.color;
        }

        /// <summary>
        /// Horizontal gets value.x - start.x and vertical value.y - start.y, each divided by
        /// MovementRange. With range 100 and the knob at start + (50, -100), horizontal is 0.5 and
        /// vertical -1; passing m_StartPos writes 0 to both.
        /// </summary>
        void UpdateVirtualAxes(Vector3 value)
        {
            var delta = m_StartPos - value;
            delta.y = -delta.y;
            delta /= MovementRange;
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Update(-delta.x);
            }

            if (m_UseY)
            {
                m_VerticalVirtualAxis.Update(delta.y);
            }
        }

        void CreateVirtualAxes()
        {
            // set axes to use
            m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

            // create new axes based on axes to use
            if (m_UseX)
            {
                m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
            }
            if (m_UseY)
            {
                m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
            }
        }

        /// <summary>
        /// Applies the same start test as UpdateFast: inside the circle for the fixed base, left of
        /// the screen's middle otherwise.
        /// </summary>
        public bool IsPointInRange(Vector2 point)
        {
            if (staticJoystick)
            {
                return (point - new Vector2(parentRTransform.position.x, parentRTransform.position.y)).sqrMagnitude < MovementRange * MovementRange;
            }
            else
            {
                return point.x < Screen.width / 2f;
            }
        }

        void UpdateFast()
        {
            // While the HUD is being edited, touches are ignored and the axes keep their last
            // values.
            if (CustomizeHUDScript.Instance.isEditing)
                return;

            if (staticJoystick)
            {
                MovementRange = parentRTransform.sizeDelta.x * Screen.width / 1920f * 0.5f;
            }
            bool contains = false;

            foreach (var touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // Equivalent to staticJoystick || !justPressedButton: a floating stick ignores
                    // new touches while GameManager reports a just-pressed button.
                    if ((!GameManager.Instance.justPressedButton && !staticJoystick) || staticJoystick)
                    {
                        // Any qualifying new touch takes the stick, even while another finger
                        // already holds it.
                        if ((staticJoystick && (touch.position - new Vector2(parentRTransform.position.x, parentRTransform.position.y)).sqrMagnitude < MovementRange * MovementRange) || (!staticJoystick && touch.position.x < Screen.width / 2f))
                        {
                            joystickActive = true;

                            rTransform.position = touch.position;
                            m_StartPos = new Vector2(parentRTransform.position.x, parentRTransform.position.y);

                            if (!staticJoystick)
                            {
                                m_StartPos = touch.position;
                            }

                            fingerID = touch.fingerId;
                            contains = true;
                            break;
                        }
                    }
                }

                // For the tracked finger, lifting or cancelling re-centres the axes and frees the
                // stick; any other phase moves the knob.
                if (touch.fingerId == fingerID)
                {
                    contains = true;
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        fingerID = -1;
                        UpdateVirtualAxes(m_StartPos);
                        break;
                    }

                    moveJoystick(touch);
                }
            }

            // The tracked finger is absent from Input.touches, so the axes are zeroed; this also
            // runs on every pass with no finger down.
            if (!contains)
            {
                fingerID = -1;
                UpdateVirtualAxes(m_StartPos);
            }

            // Alpha 0.57 while held and 0 otherwise; joystickActive is cleared only after this, so
            // the knob stays visible for one pass after release.
            if (joystickActive)
            {
                joystickImage.color = new Color(1f, 1f, 1f, 0.57f);
            }
            else
            {
                joystickImage.color = new Color(1f, 1f, 1f, 0f);
            }

            if (fingerID == -1)
            {
                joystickActive = false;
            }
        }

        /// <summary>
        /// Clamps the knob to the circle: start (100,100) and touch (400,500) give offset (300,400)
        /// of length 500; with range 100 it shrinks to (60,80), the knob sits at (160,180) and the
        /// axes read 0.6 and 0.8.
        /// </summary>
        private void moveJoystick(Touch touch)
        {
            var position = Vector3.zero;
            var delta = touch.position - new Vector2(m_StartPos.x, m_StartPos.y);
            var angle = Mathf.Atan2(delta.y, delta.x);
            float dist = delta.magnitude;
            if (dist > MovementRange)
            {
                dist = MovementRange;
            }

            position = new Vector3(Mathf.Cos(angle) * dist, Mathf.Sin(angle) * dist, 0);

            joystickImage.rectTransform.position = new Vector3(m_StartPos.x + position.x, m_StartPos.y + position.y, m_StartPos.z + position.z);

            UpdateVirtualAxes(joystickImage.rectTransform.position);
        }

        void OnDestroy()
        {
            // remove the joysticks from the cross platform input
            if (m_UseX)
            {
                m_HorizontalVirtualAxis.Remove();
            }
            if (m_UseY)
            {
                m_VerticalVirtualAxis.Remove();
            }

            // The checks let OnDestroy run when the manager is gone or never held UpdateFast.
            if (MethodManager.singleton != null && MethodManager.singleton.methods.Contains(UpdateFast))
            {
                MethodManager.singleton.RemoveMethod(UpdateFast);
            }
        }
    }
}
