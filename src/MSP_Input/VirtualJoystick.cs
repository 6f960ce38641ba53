/*
 * Runs on-screen virtual joysticks for touch input and draws them with the immediate-mode GUI.
 * Awake registers the inspector definitions in a static list shared by every instance, so the
 * static GetAxis and GetAngleAndMagnitude can read any joystick by name. Each fixed step caches
 * the screen size and checks every touch against every joystick: a touch beginning inside a
 * background claims it, that finger drives the axis, and its end releases it. OnGUI draws at the
 * smoothed centers the fixed step keeps. Positions and sizes are fractions of the screen, with y
 * counting down from the top.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MSP_Input
{
    public class VirtualJoystick : MonoBehaviour
    {
        #region NESTED CLASSES

        /// <summary>
        /// Holds one joystick's settings from the inspector plus the runtime state written by the
        /// update loop and read by the static getters.
        /// </summary>
        [System.Serializable]
        public class Joystick
        {
            public string name = "name";
            public bool alwaysVisible = true;
            public bool forceSquareButton = true;
            /// <summary>
            /// Resting center as a fraction of screen width and height. While a finger is down it
            /// holds that touch's start point instead.
            /// </summary>
            public Vector2 center = new Vector2(0.25f, 0.7f);
            public Vector2 buttonSize = new Vector2(0.07f, 0.07f);
            public Vector2 backgroundSize = new Vector2(0.22f, 0.22f);
            /// <summary>
            /// Clamped to 0..1 on creation and used as the curve value at zero deflection.
            /// </summary>
            public float sensitivity = 0.7f;
            public Vector2 axisMultiplier = new Vector2(1, 1);

            public Texture buttonTexture;
            public Texture backgroundTexture;

            [HideInInspector]
            public Vector2 axis = Vector2.zero;
            [HideInInspector]
            public int touchID = -1;
            [HideInInspector]
            public bool active;
            [HideInInspector]
            public Vector2 centerDefault;
            [HideInInspector]
            public Vector2 backgroundCenter;
            [HideInInspector]
            public Vector2 buttonCenter;
            /// <summary>
            /// CreateVirtualJoystick replaces this curve, so this default only holds for joysticks
            /// that never go through it.
            /// </summary>
            [HideInInspector]
            public AnimationCurve sensitivityCurve = new AnimationCurve(new Keyframe[]
            {
                new Keyframe(-1, 1),
                new Keyframe(1, 1),
                new Keyframe(1, 1)
            });
            [HideInInspector]
            public float angle;
            [HideInInspector]
            public float magnitude;
        }
        #endregion //NESTED CLASSES

        /// <summary>
        /// Screen size in pixels, cached at each fixed step. Every relative-to-pixel conversion in
        /// this class depends on it.
        /// </summary>
        float sw;
        float sh;

        // ---------------------------- Unity

        public Joystick[] virtualJoystick = new Joystick[1];

        /// <summary>
        /// Clearing first means the shared list keeps only this component's joysticks plus any
        /// created later. Another instance waking afterwards would drop these.
        /// </summary>
        void Awake()
        {
            _virtualJoystick.Clear();

            // Create virtual joysticks defined in the editor
            foreach (Joystick j in virtualJoystick)
            {
                CreateVirtualJoystick (j);
            }
        }

        void FixedUpdate()
        {
            sw = Screen.width;
            sh = Screen.height;

            // Update the virtual joysticks
            UpdateVirtualJoysticks();
        }

        void OnGUI()
        {
            // Display the virtual joysticks
            foreach (Joystick j in _virtualJoystick)
            {
                // Hidden joysticks are drawn only while a finger holds them.
                if(j.active || j.alwaysVisible)
                {
                    if (j.backgroundTexture)
                    {
                        Rect guiRectBg = createAbsRectFromRelCenterAndRelSize (j.backgroundCenter, j.backgroundSize, j.forceSquareButton);
                        GUI.DrawTexture(guiRectBg, j.backgroundTexture);
                    }

                    if (j.buttonTexture)
                    {
                        Rect guiRectBtn = createAbsRectFromRelCenterAndRelSize (j.buttonCenter, j.buttonSize, j.forceSquareButton);
                        GUI.DrawTexture(guiRectBtn, j.buttonTexture);
                    }
                }
            }
        }

        // --------------------- MSP Input

        static List<Joystick> _virtualJoystick = new List<Joystick>();

        private void UpdateVirtualJoysticks()
        {
            foreach (Joystick j in _virtualJoystick )
            {
                foreach (Touch t in Input.touches)
                {
                    Vector2 tPos = new Vector2(0, 0);
                    tPos.x = t.position.x;
                    // Touch positions count y up from the bottom. GUI rectangles count it down
                    // from the top, so it is flipped before hit-testing.
                    tPos.y = sh - t.position.y;

                    Vector2 tPosRel = convertVector2ToRelativeCoordinates(tPos);
                    Rect guiRect = createAbsRectFromRelCenterAndRelSize (j.backgroundCenter, j.backgroundSize, j.forceSquareButton);

                    // Active is not checked, so a new finger starting inside the background takes
                    // over the joystick and moves its center to that point.
                    if (t.phase == TouchPhase.Began && guiRect.Contains(tPos))
                    {
                        j.active = true;
                        j.touchID = t.fingerId;
                        j.center = tPosRel;

                        j.axis = Vector2.zero;
                        j.angle = 0;
                        j.magnitude = 0;
                    }

                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                    {
                        if(t.fingerId == j.touchID)
                        {
                            j.active = false;
                            j.touchID = -1;
                            j.center = j.centerDefault;
                    
                            j.axis = Vector2.zero;
                            j.angle = 0;
                            j.magnitude = 0;
                        }
                    }

                    // This runs after the release check, so the ending touch's frame does not
                    // update the axis.
                    if(j.active && t.fingerId == j.touchID)
                    {
                        Vector2 potentialAxis = tPosRel - j.center;
                        // Vector2.Angle is unsigned (0..180). Multiplying by the sign of x gives a
                        // signed angle from +y, which points down the screen here.
                        float a = Vector2.Angle(potentialAxis, Vector2.up) * Mathf.Sign(potentialAxis.x);

                        Vector2 maxAxis = new Vector2(0, 0);
                        // Point on the ellipse the button may travel, in the touch's direction.
                        // Its radii are half the gap between background and button size. With
                        // sizes 0.22 and 0.07, the radius is 0.075 of the screen.
                        maxAxis.x = 0.5f * Mathf.Abs(j.backgroundSize.x - j.buttonSize.x) * Mathf.Sin(Mathf.Deg2Rad * a);
                        maxAxis.y = 0.5f * Mathf.Abs(j.backgroundSize.y - j.buttonSize.y) * Mathf.Cos(Mathf.Deg2Rad * a);
                        // A square background is sized from screen width in both directions, so
                        // its vertical reach in height fractions is scaled by width over height.
                        maxAxis.y *= j.forceSquareButton ? sw / sh : 1;

                        // Touches beyond the ellipse are clamped onto it, so the axis magnitude
                        // never exceeds 1.
                        if (potentialAxis.sqrMagnitude > maxAxis.sqrMagnitude)
                        {
                            potentialAxis = maxAxis;
                        }

                        Vector2 buttonPosTmp = new Vector2(0, 0);
                        buttonPosTmp.x = j.center.x + potentialAxis.x;
                        buttonPosTmp.y = j.center.y + potentialAxis.y;
                        // Moves the drawn button a share of the way each step. With a 0.02 s fixed
                        // step, it covers 10% of the remaining gap.
                        j.buttonCenter = Vector2.Lerp(j.buttonCenter, buttonPosTmp, Time.fixedDeltaTime * 5.0f);

                        // Deflection as a fraction of the allowed reach, clamped to 0..1, in the
                        // touch's direction.
                        j.axis = potentialAxis.normalized * Mathf.Clamp(potentialAxis.magnitude / maxAxis.magnitude, 0, 1.0f);
                        // The curve is 1 at ±1 and equals sensitivity at 0, so small deflections
                        // shrink while full deflection stays at 1.
                        j.axis.x *= j.sensitivityCurve.Evaluate(j.axis.x) * j.axisMultiplier.x;
                        // Negated so that pushing up the screen gives a positive y.
                        j.axis.y *= -j.sensitivityCurve.Evaluate(j.axis.y) * j.axisMultiplier.y;

                        // Angle measured from screen-up, positive to the right and negative to the
                        // left.
                        j.angle = Vector2.Angle(potentialAxis, -Vector2.up) * Mathf.Sign(potentialAxis.x);

                        j.magnitude = j.axis.magnitude;
                    }
                }

                if(j.active)
                {
                    j.backgroundCenter = Vector2.Lerp(j.backgroundCenter, j.center, Time.fixedDeltaTime * 5.0f);
                }
                else
                {
                    // When released, both background and button drift back to the resting center.
                    j.backgroundCenter = Vector2.Lerp(j.backgroundCenter, j.centerDefault, Time.fixedDeltaTime * 4.0f);
                    j.buttonCenter = Vector2.Lerp(j.buttonCenter, j.centerDefault, Time.fixedDeltaTime * 4.0f);
                }
            }
        }

        /// <summary>
        /// Width always scales by screen width. When the rectangle is forced square, height does
        /// too, so a square stays square on any aspect ratio.
        /// </summary>
        private Rect createAbsRectFromRelCenterAndRelSize( Vector2 inputCenter, Vector2 inputSize, bool forceSquareRect)
        {
            Rect guiRect = new Rect(0, 0, 0, 0);
            guiRect.width = inputSize.x  * sw;
            guiRect.height = forceSquareRect ? inputSize.y  * sw : inputSize.y  * sh;
    
            Vector2 center = inputCenter;
            center.x *= sw;
            center.y *= sh;
            guiRect.center = center;
                    
            return guiRect;
        }

        private Vector2 convertVector2ToRelativeCoordinates(Vector2 inputCoord)
        {
            Vector2 relCoord = Vector2.zero;
            relCoord.x = inputCoord.x / sw;
            relCoord.y = inputCoord.y / sh;

            return relCoord;
        }

        // --------------------------- STATIC

        public static void CreateVirtualJoystick(Joystick newJoystick)
        {
            // Remembers the inspector center as the rest position that every release returns to.
            newJoystick.centerDefault = newJoystick.center;
            newJoystick.backgroundCenter = newJoystick.center;
            newJoystick.buttonCenter = newJoystick.center;

            newJoystick.sensitivity = Mathf.Clamp(newJoystick.sensitivity, 0, 1.0f);
            newJoystick.sensitivityCurve = new AnimationCurve(new Keyframe[]
                {
                    new Keyframe(-1.0f, 1),
                    new Keyframe(0, newJoystick.sensitivity),
                    new Keyframe(1.0f, 1)
                }
            );

            // A square joystick takes its height from its width, overwriting any inspector y size.
            if (newJoystick.forceSquareButton)
            {
                newJoystick.backgroundSize.y = newJoystick.backgroundSize.x;
                newJoystick.buttonSize.y = newJoystick.buttonSize.x;
            }

            _virtualJoystick.Add (newJoystick);
            Debug.Log("Virtual joystick '" + newJoystick.name + "' has been created." );
        }

        /// <summary>
        /// Removes only the first joystick with that name. The loop stops right after RemoveAt,
        /// before the enumerator moves on.
        /// </summary>
        public static void DestroyVirtualJoystick(string nameOfJoystickToBeDestroyed)
        {
            int index = 0;

            foreach (Joystick j in _virtualJoystick)
            {
                if(j.name == nameOfJoystickToBeDestroyed)
                {
                    _virtualJoystick.RemoveAt(index);
                    Debug.Log("Virtual Button '" + nameOfJoystickToBeDestroyed + "' has been destroyed."); 
                    break;
                }

                index++;
            }
        }

        public static Vector2 GetAxis(string name)
        {
            foreach (Joystick j in _virtualJoystick)
            {
                if(j.name == name)
                {
                    return j.axis;
                }
            }

            Debug.Log("Warning: Virtual joystick with name '" + name + "' is not defined!");

            return Vector2.zero;
        }

        /// <summary>
        /// Leaves both values 0 when the name is unknown. If several joysticks share a name, the
        /// last one in the list wins.
        /// </summary>
        public static void GetAngleAndMagnitude(string name, out float angle, out float magnitude)
        {

            angle = 0;
            magnitude = 0;

            foreach (Joystick j in _virtualJoystick)
            {
                if(j.name == name)
                {
                    angle = j.angle;
                    magnitude = j.magnitude;
                }
            }
        }
    }
}
