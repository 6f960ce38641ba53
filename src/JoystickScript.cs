using UnityEngine;

public class JoystickScript : MonoBehaviour {
	// This script handles all of the different flavours of joystick and touchpad behaviours.
	// This can be used for scrolling GUIs, physics values, and all kinds of other crazy combinations.
	
	// Bounding volume for the joystick --x,+x,-y,+y
	// This is essentially the touch sensitive part of the screen (strangely not actually the same dimensions as the sprites themselves!)
	
	// x_region and y_region stand for offsets in percentage of the screen (from 0 to 1)
	// for example x_region = 0.2f would mean that left "touch sensitive" square (joy_region.x) starts at 20% of width of the screen
	//    WRONG way of thinking: x_region = 0.2f and y_region = 0.2f  does not mean that the left lower corner of the "touch sensitive" square
	//    is 20% far from the left lower corner of the screen
	public float x_region = 0.6f;
	public float y_region = 0.6f;
	public float width_region = 0.3f;
	public float height_region = 0.3f;
	
	private Rect joy_region;
	
	// images (can be customized!)
	public Texture2D Circle1_texture;
	public Texture2D Circle2_texture;

	// control preferences
	public bool is_max_move_square;
	
	[HideInInspector]
	public Vector2 delta_move = new Vector2(0.0f, 0.0f);
	public Vector2 delta_move_abs;
	public float max_move = 90.0f;
	public float exponent = 1.0f;
	
	public bool is_follow_mode;
	
	// sprites sizes (against the screen width, so that it scales accros device)
	public float texture1_size = 0.09f;
	public float texture2_size = 0.09f;
	
	private int SwipeID = -1;
	private Vector2 start_pos = new Vector2(0.0f, 0.0f);
	private bool is_moving;
	
	// default position calculated before so that it is easy to refer to it
	private float default_x;
	private float default_y;
	private float texture1_width_px;
	private float texture1_height_px;
	private float texture2_width_px;
	private float texture2_height_px;
	
	/// <summary>
	/// Screen size is read once here, so a later resolution or orientation change leaves the region
	/// stale.
	/// </summary>
	void Start () {
		joy_region.x = 		Screen.width * x_region;
		// The region is in top-left screen coordinates, which is why touch y is flipped with
		// Screen.height in Update.
		joy_region.y = 		Screen.height * y_region;
		joy_region.width = 	Screen.width * width_region;
		joy_region.height = Screen.height * height_region;
		
		//position of image 1 in ratio of the width of the screen
		default_x = joy_region.x + joy_region.width/2;
		default_y = joy_region.y + joy_region.height/2;
		
		// Both sprites are square and sized from screen width only.
		texture1_width_px = Screen.width*texture1_size;
		texture1_height_px = texture1_width_px;
		
		texture2_width_px = Screen.width*texture2_size;
		texture2_height_px = texture2_width_px;
		
		delta_move = new Vector2(0.0f, 0.0f);
	}
	   
	// called each frame and detect if touches are "magically" in the sensitive part of the screen
	// if yes, joystick knob position is set near the finger
	private void Update() {
		// When paused the stick keeps its last delta_move rather than resetting.
		if (Time.timeScale == 0) {
			return;
		}
		
		foreach(Touch touch in Input.touches) {
			Vector2 finger_pos = touch.position; //in pixels

			//if touch identified as the joystick and in the joystick touch area
			if (touch.phase == TouchPhase.Began && SwipeID == -1 && //TouchPhase.Began
				finger_pos.x > joy_region.x && finger_pos.x < joy_region.x + joy_region.width && //magically if finger in the rect
				Screen.height-finger_pos.y > joy_region.y && Screen.height-finger_pos.y < joy_region.y + joy_region.height) {
				SwipeID = touch.fingerId;
				start_pos = touch.position;
				is_moving = true;
			}

			if (SwipeID == touch.fingerId) {
				if (touch.phase == TouchPhase.Moved)
				{
					// Delta is start minus current, so moving right or up gives negative values.
					delta_move =  start_pos - touch.position;
					if (!is_max_move_square) {
						if (delta_move.magnitude > max_move) {
							// Scales the vector down to length max_move keeping its direction,
							// e.g. (180, 0) with max_move 90 becomes (90, 0).
							delta_move = delta_move / (delta_move.magnitude / max_move) ;
						}
					}
					

					// Square mode clamps each axis on its own, so a diagonal can reach length
					// max_move * sqrt(2).
					if (is_max_move_square) {
						// max_move = half of the texture size
						if (delta_move.x > max_move) {
							//follow mouse position
							// It perform really bad with Input.mousePosition, perfectly linear motion with Input.GetTouch(0).position
							if (is_follow_mode) {								
								// Follow mode shifts the stick origin with the finger, but only
								// while the new origin stays inside the region.
								float new_x =  touch.position.x + max_move;
								if (new_x > joy_region.x && new_x < joy_region.x + joy_region.width) {
									start_pos.x = new_x;
								}								
							}
							delta_move.x = max_move;
						}
						if (delta_move.x < -max_move) {						
							// follow mouse position
							if (is_follow_mode) {								
								float new_x =  touch.position.x - max_move;
								if (new_x > joy_region.x && new_x < joy_region.x + joy_region.width) {									
									start_pos.x = new_x;
								}								
							}	
							delta_move.x = -max_move;
						}
						
						if (delta_move.y > max_move) {
							delta_move.y = max_move;
						}	
						if (delta_move.y < -max_move) {
							delta_move.y = -max_move;
						}
					}
				}
				
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					delta_move.x = 0.0f;
					delta_move.y = 0.0f;
					SwipeID = -1;
					is_moving = false;
				}
			}
		}
		
		// Clears the stick if all touches vanished without an Ended phase being seen.
		if (Input.touches.Length == 0 && is_moving == true) {
			delta_move.x = 0.0f;
			delta_move.y = 0.0f;
			SwipeID = -1;
			is_moving = false;
		}
		
		if (is_max_move_square) {
			// Normalizes each axis to the range -1..1.
			delta_move_abs.x = delta_move.x / max_move;
			delta_move_abs.y = delta_move.y / max_move;
		}
		else {
			delta_move_abs = delta_move / max_move;
		}
				
		// Only x is shaped; e.g. exponent 2 turns 0.5 into 0.25 and -0.5 into -0.25, keeping the
		// sign.
		if (exponent > 1.0f) {
			float sign = 1.0f;
			if (delta_move_abs.x < 0.0f) {
				sign = -1.0f;
			}
			
			//while keeping pressure sensibility, continually decrease the x abs value
			//(but leave it dependent of the pressure -> the more you push, the faster it goes)
			//	For first touch = squared control
			//		positive : 0.5   => 0.25
			//		negative : -0.5  =>  -0.25
			
			//Also it is usual to want to keep control over acceleration (easier to stay constant. Analog handeling):
			// if you go from -0.5 => -0.6 (that's a 20% increase!) it means that pressure has increased thus brake will be stronger -> easier control
			
			delta_move_abs.x = Mathf.Pow(Mathf.Abs(delta_move_abs.x), exponent);	
			delta_move_abs.x = delta_move_abs.x * sign;
		}
	}

	void OnGUI() {	
		if (Time.timeScale == 0) {
			return;
		}
		
		// display the joystick images (bounding box + knob)
		float px;
		float py;
		
		if (is_moving == false) {
			px = default_x - texture1_width_px/2;
			py = default_y - texture1_height_px/2;
		}
		else {			
			px = start_pos.x - texture1_width_px/2;
			// GUI y runs down from the top, so touch y is converted with Screen.height.
			py = Screen.height-(start_pos.y + texture1_height_px/2);
		}
		
		//Square1 = bounding : centered on first touch
		GUI.DrawTexture(new Rect (px, py, texture1_width_px, texture1_height_px),
			Circle1_texture, ScaleMode.ScaleToFit, true, 1.0F);
		
		if (is_moving == true) {			
			// Subtracting delta_move places the knob under the finger, since delta_move is start
			// minus current.
			px = start_pos.x - delta_move.x - texture2_width_px/2;	// "delta_move" at his max coresponds to the width/2 (max_move) !
			
			py = Screen.height-(start_pos.y - delta_move.y + texture2_height_px/2);
			
			//Square2 = knob : centered on the joystick 'ball'
			GUI.DrawTexture(new Rect (px, py, texture2_width_px, texture2_height_px),
				Circle2_texture, ScaleMode.ScaleToFit, true, 1.0F);
		}
	}
}
