/*
 * Runs rectangular virtual touchpads that turn finger drags into an axis value each frame. Awake
 * registers the inspector definitions in a static list shared across instances, so the static
 * GetAxis can read any pad by name. Update resets each pad's axis, then takes the movement of any
 * touch inside the pad's rectangle, optionally rotated by device roll, and scales it to the pad's
 * size. OnGUI draws each pad's background from the same relative rectangle.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MSP_Input
{
    public class VirtualTouchpad : MonoBehaviour
    {
        #region NESTED CLASSES

        [System.Serializable]
        public class Touchpad
        {
            public Texture backgroundTexture;

            public string name = "name";
            /// <summary>
            /// Position and size as fractions of the screen, with x and y at the top-left corner
            /// and y counting down.
            /// </summary>
            public Rect rect = new Rect(0.6f, 0.5f, 0.35f, 0.35f);
            /// <summary>
            /// When set, the drag delta is rotated by the roll angle from GyroAccel, so that drag
            /// directions follow the tilted device.
            /// </summary>
            public bool compensateForDeviceRoll = true;
            public Vector2 axisMultiplier = new Vector2(1, 1);

            [HideInInspector]
            public Vector2 axis = Vector2.zero;
            [HideInInspector]
            public Vector2 center;
        }
        #endregion //NESTED CLASSES

        float sw;
        float sh;

        // ---------------------------- Unity

        public Touchpad[] virtualTouchPad = new Touchpad[1];

        void Awake()
        {
            sw = Screen.width;
            sh = Screen.height;

            // Clearing first means only this component's pads, plus any created later, remain in
            // the shared list.
            _virtualTouchPad.Clear();

            // Create virtual touchpads defined in the editor
            foreach (Touchpad j in virtualTouchPad)
            {
                CreateVirtualTouchPad(j);
            }
        }

        void Update()
        {
            sw = Screen.width;
            sh = Screen.height;

            // Update the virtual touchpads
            UpdateVirtualTouchPads();
        }

        void OnGUI()
        {
            // Display the virtual touchpads
            foreach (Touchpad j in _virtualTouchPad)
            {
                if (j.backgroundTexture)
                {
                    Rect guiRect = createAbsRectFromRelRect (j.rect);
                    GUI.DrawTexture(guiRect, j.backgroundTexture);
                }
            }
        }

        // --------------------- MSP Input

        static List<Touchpad> _virtualTouchPad = new List<Touchpad>();

        private void UpdateVirtualTouchPads()
        {
            foreach (Touchpad j in _virtualTouchPad )
            {
                // Reset every frame, so the axis reads zero whenever no finger moves inside the
                // pad.
                j.axis = Vector2.zero;

                // Each touch inside the rectangle overwrites the axis, so with several fingers the
                // last one listed wins.
                foreach (Touch t in Input.touches)
                {
                    Vector2 tPosRel = convertVector2ToRelativeCoordinates( ConvertTouchPointToScreenPoint(t.position) );

                    if (j.rect.Contains(tPosRel))
                    {
                        Vector2 relDelta = Vector2.zero;

                        if(j.compensateForDeviceRoll)
                        {
                            float r = Mathf.Deg2Rad * GyroAccel.GetRoll();
                            float cr = Mathf.Cos(r);
                            float sr = Mathf.Sin(r);

                            // Rotates the delta, already in screen fractions, by the roll angle.
                            // At zero roll this reduces to the plain division in the else branch.
                            relDelta.x = -(t.deltaPosition.y / sh) * sr + (t.deltaPosition.x / sw) * cr;
                            relDelta.y = (t.deltaPosition.x / sw) * sr + (t.deltaPosition.y / sh) * cr;
                        }
                        else
                        {
                            // Unlike the position, the delta's y is not flipped, so an upward drag
                            // gives a positive y.
                            relDelta = t.deltaPosition;
                            relDelta.x /= sw;
                            relDelta.y /= sh;
                        }

                        // Dividing by the pad size makes a drag across the full pad equal the
                        // multiplier. On a 0.35-wide pad, a drag of 0.035 screen widths gives 0.1.
                        relDelta.x *= j.axisMultiplier.x / j.rect.width;
                        relDelta.y *= j.axisMultiplier.y / j.rect.height;

                        j.axis = relDelta;
                    }
                }
            }
        }

        /// <summary>
        /// Flips y from the touch system's bottom-up origin to the GUI's top-down origin that the
        /// pad rectangles use.
        /// </summary>
        private Vector2 ConvertTouchPointToScreenPoint(Vector2 touchPoint)
        {
            Vector2 screenPoint = new Vector2(0, 0);
            screenPoint.x = touchPoint.x;
            screenPoint.y = sh - touchPoint.y;

            return screenPoint;
        }

        private Vector2 convertVector2ToRelativeCoordinates(Vector2 inputCoord)
        {
            Vector2 relCoord = Vector2.zero;
            relCoord.x = inputCoord.x / sw;
            relCoord.y = inputCoord.y / sh;

            return relCoord;
        }

        public static Vector2 GetAxis(string name)
        {
            foreach (Touchpad j in _virtualTouchPad)
            {
                if(j.name == name)
                {
                    return j.axis;
                }
            }

            Debug.Log("Warning: Virtual touchpad with name '" + name + "' is not defined!");

            return Vector2.zero;
        }

        /// <summary>
        /// Scales each component to pixels. Unlike the joystick, there is no square option, so the
        /// pad stretches with the screen's aspect ratio.
        /// </summary>
        private Rect createAbsRectFromRelRect(Rect inputRect)
        {
            Rect guiRect = new Rect(0, 0, 0, 0);

            // x, y, width, height
            guiRect.x = inputRect.x * sw;
            guiRect.y = inputRect.y * sh;
            guiRect.width = inputRect.width * sw;
            guiRect.height = inputRect.height * sh;

            return guiRect;
        }

        // --------------------------- STATIC

        public static void CreateVirtualTouchPad(Touchpad newTouchPad)
        {
            _virtualTouchPad.Add (newTouchPad);

            Debug.Log("Virtual touchpad '" + newTouchPad.name + "' has been created.");
        }

        /// <summary>
        /// Removes the first pad with that name. The loop stops right after RemoveAt, before the
        /// enumerator moves on.
        /// </summary>
        public static void DestroyVirtualTouchpad(string nameOfTouchpadToBeDestroyed)
        {
            int index = 0;

            foreach (Touchpad tp in _virtualTouchPad)
            {
                if(tp.name == nameOfTouchpadToBeDestroyed)
                {
                    _virtualTouchPad.RemoveAt(index);
                    Debug.Log("Virtual Button '" + nameOfTouchpadToBeDestroyed + "' has been destroyed."); 
                    break;
                }

                index++;
            }
        }
    }
}
