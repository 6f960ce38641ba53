/*
 * Turns on-screen touch buttons or device tilt into a steering and throttle vector, and keeps the
 * weapon, nitro and armor HUD buttons in step with the player's ammo. Press and release handlers
 * set flags and timestamps, and Update reads them each frame to write delta_move and
 * delta_move_abs, which CarControlMapping reads through the static this_script. InitButtons must
 * run before the click handlers or EnableButtonsOnWeaponsFree, because it stores the human player,
 * each bar's starting count and full width, and subscribes to shield changes. Each successful
 * click decrements a local count, scales its bar, and briefly swaps the icon for the count label
 * through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class ButtonControlScript : MonoBehaviour {

	/// <summary>
	/// Each flag uses -1 for released and 1 for pressed, and Update only compares against -1.
	/// </summary>
	private int throttle_pressed = -1;
	private int break_pressed = -1;
	private int left_pressed = -1;
	private int right_pressed = -1;

	/// <summary>
	/// Update always writes the same values into delta_move and delta_move_abs: x is steering, and
	/// y is 1 for throttle, -1 for brake and 0 for neither.
	/// </summary>
	[HideInInspector]
	public Vector2 delta_move;
	[HideInInspector]
	public Vector2 delta_move_abs;

	/// <summary>
	/// These hold the Time.time of the latest left or right press, so the touch steering ramp
	/// starts from zero on every new press.
	/// </summary>
	private float left_press_time;
	private float right_press_time;

	/// <summary>
	/// This is the number of seconds a held touch button needs to reach full lock; full_turn_angle
	/// is the roll in degrees that counts as full tilt before the curve is applied.
	/// </summary>
	public float full_turn_time = 0.8f;
	public float full_turn_angle = 40f;
	public float wait_time_lable_sprite = 2f;

	public bool use_accelerometer;
	public GUIText text_for_debug_gyro;
	public GameObject left_button;
	public GameObject right_button;

	/// <summary>
	/// This maps the normalized tilt magnitude (0 to 1) to a steering magnitude, and the sign is
	/// put back afterwards.
	/// </summary>
	public AnimationCurve steering_curve;

	/// <summary>
	/// Awake assigns this, so the last instance to awake is the one other scripts reach.
	/// </summary>
	public static ButtonControlScript this_script;

	private PlayerScript human_player;

	public GameObject front_button;
	public UILabel front_count_label;
	public UISprite front_sprite;
	public UISprite front_count_sprite;

	public GameObject back_button;
	public UILabel back_count_label;
	public UISprite back_sprite;
	public UISprite back_count_sprite;

	public GameObject nitro_button;
	public UILabel nitro_count_label;
	public UISprite nitro_sprite;
	public UISprite nitro_count_sprite;

	public UISprite armor_sprite;
	public UISprite armor_count_sprite;

	public UILabel controls_button_label;

	/// <summary>
	/// InitButtons captures these; each later bar width is the remaining count divided by the
	/// starting count, times the stored full width.
	/// </summary>
	private int starting_front_count;
	private int starting_front_width;

	private int starting_back_count;
	private int starting_back_width;

	private int starting_nitro_count;
	private int starting_nitro_width;

	private float starting_armor_count;
	private int starting_armor_width;

	public GameObject weapons_free_label;

	void Awake () {
		this_script = this;
	}
	// Use this for initialization
	void Start () {
		delta_move = new Vector2(0f, 0f);
		delta_move_abs = new Vector2(0f, 0f);
	}

	/// <summary>
	/// The human player's equipment decides which icon, count and enabled state each button gets,
	/// and later checks override earlier ones.
	/// </summary>
	public void InitButtons(PlayerScript human_pl){
		human_player = human_pl;

		//FRONT BUTTON ---------------------
		int count = 0;

		//na razie tylko jeden ui dla aktualnie uzywanej broni
		if(human_pl.weapons_store_script.has_rocket_luncher){
			front_sprite.spriteName = "rocket";
			count = human_pl.weapons_store_script.rockets;
		}
		//guided missle ma priorytet
		if(human_pl.weapons_store_script.has_guidance_rocket_luncher){
			// The guided launcher is checked second, so when both launchers are owned its icon and
			// ammo win.
			front_sprite.spriteName = "guidance_rocket";
			count = human_pl.weapons_store_script.guidance_rockets;
		}
		if(human_pl.weapons_store_script.has_guidance_rocket_luncher
		   	|| human_pl.weapons_store_script.has_rocket_luncher){
			front_button.SetActive(true);
		}else{
			front_button.SetActive(false);
		}
		
		// The count stays 0 when neither launcher is owned, which disables the front button below.
		starting_front_count = count;

		// The width is read before it may be zeroed, so later fills always scale from the full
		// bar.
		starting_front_width = front_count_sprite.width;
		
		if(count == 0){
			front_count_sprite.width = 0;
			front_button.GetComponent<UIButton>().isEnabled = false;
		}

		//BACK BUTTON ----------------------
		count = 0;

		// The back button starts hidden and is shown only if some rear item is owned; by check
		// order, jump pneumatics beat timer mines, which beat enhanced mines, which beat plain
		// mines.
		back_button.SetActive(false);

		//na razie tylko jeden ui dla aktualnie uzywanej broni
		if(human_pl.weapons_store_script.has_mine_ejector){
			back_sprite.spriteName = "mine";
			count = human_pl.weapons_store_script.mines;
			back_button.SetActive(true);
		}
		//ulepszona wyrzutnia ma priorytet
		if(human_pl.weapons_store_script.has_enhanced_mine_ejector){
			back_sprite.spriteName = "enhanced_mine";
			count = human_pl.weapons_store_script.enhanced_mines;
			back_button.SetActive(true);
		}
		if(human_pl.weapons_store_script.has_timer_mine_ejector){
			back_sprite.spriteName = "timer_mine";
			count = human_pl.weapons_store_script.timer_mines;
			back_button.SetActive(true);
		}
		if(human_pl.weapons_store_script.has_jump_pneumatics){
			back_sprite.spriteName = "jump";
			count = human_pl.weapons_store_script.pneumatic_jumps;
			back_button.SetActive(true);
		}
		
		starting_back_count = count;
		starting_back_width = back_count_sprite.width;
		
		if(count == 0){
			back_button.GetComponent<UIButton>().isEnabled = false;
			back_count_sprite.width = 0;
		}

		//NITRO BUTTON
		nitro_button.SetActive(false);
		// The nitro starting values are set only here; without upgrades, starting_nitro_count
		// keeps its default of 0.
		if(human_pl.weapons_store_script.nitro_upgrades > 0){
			nitro_sprite.spriteName = "nos";
			nitro_button.SetActive(true);

			//NITRO BUTTON ---------------
			starting_nitro_count = human_pl.weapons_store_script.nitros;
			starting_nitro_width = nitro_count_sprite.width;

			if(human_pl.weapons_store_script.nitros == 0){
				nitro_button.GetComponent<UIButton>().isEnabled = false;
				nitro_count_sprite.width = 0;
			}
		}

		//ARMOR BAR-------------
		if(human_pl.weapons_store_script.active_armor_upgrades > 0){
			armor_sprite.gameObject.SetActive(true);

			starting_armor_count = human_pl.active_armor_script.shield_power;
			starting_armor_width = armor_count_sprite.width;
			// After this subscription, ShieldUsed runs whenever the shield power changes.
			human_pl.active_armor_script.HandleShieldPowerChanged += ShieldUsed;
		}else{
			armor_sprite.gameObject.SetActive(false);
		}

		// Before weapons are free, the front button is disabled; with jump pneumatics the back
		// button stays usable, and EnableButtonsOnWeaponsFree later re-enables the rest.
		if(!human_player.weapons_free){
			front_button.GetComponent<UIButton>().isEnabled = false;

			//z jump pneum mo¿e zrobiæ skok dlatego button zapala siê potem
			if(!human_player.weapons_store_script.has_jump_pneumatics){
				back_button.GetComponent<UIButton>().isEnabled = false;
			}
		}
	}

	/// <summary>
	/// Tilt mode hides the left and right buttons and enables the GyroAccel component on the main
	/// object, while touch mode reverses both.
	/// </summary>
	public void UseAccelerometer(bool use){
		if(use){
			left_button.SetActive(false);
			right_button.SetActive(false);
			use_accelerometer = true;

			controls_button_label.text = "Conrols:\nTilt";

			MainObjectScript.m_script.GetComponent<MSP_Input.GyroAccel>().enabled = true;
		}else{
			left_button.SetActive(true);
			right_button.SetActive(true);
			use_accelerometer = false;

			controls_button_label.text = "Controls:\nTouch(recommended)";

			MainObjectScript.m_script.GetComponent<MSP_Input.GyroAccel>().enabled = false;
		}
	}

	public void ThrottlePressed(){
		// Presses are ignored while driving is not allowed, so a button held when driving starts
		// needs a fresh press to register.
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}
		throttle_pressed = 1;
	}
	
	public void ThrottleReleased(){
		throttle_pressed = -1;
	}

	public void BreakPressed(){
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}
		break_pressed = 1;
	}
	
	public void BreakReleased(){
		break_pressed = -1;
	}

	public void LeftPressed(){
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}
		left_press_time = Time.time;
		left_pressed = 1;
	}

	/// <summary>
	/// Releases are not gated, so every button clears even while driving is blocked.
	/// </summary>
	public void LeftReleased(){
		left_pressed = -1;
	}

	public void RightPressed(){
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}
		right_press_time = Time.time;
		right_pressed = 1;
	}
	
	public void RightReleased(){
		right_pressed = -1;
	}

	//wywolywane gdy zaczyna sie wyscig
	public void EnableButtonsOnWeaponsFree(){

		//FRONT
		int count = 0;
		// This recomputes the same item priority as InitButtons and enables each button only if
		// its chosen item has ammo left; nitro is left untouched.
		if(human_player.weapons_store_script.has_rocket_luncher){
			count = human_player.weapons_store_script.rockets;
		}
		//guided missle ma priorytet
		if(human_player.weapons_store_script.has_guidance_rocket_luncher){
			count = human_player.weapons_store_script.guidance_rockets;
		}
		
		if(count > 0){
			front_button.GetComponent<UIButton>().isEnabled = true;
		}else{
			front_button.GetComponent<UIButton>().isEnabled = false;
		}

		//BACK
		count = 0;

		if(human_player.weapons_store_script.has_mine_ejector){
			count = human_player.weapons_store_script.mines;
		}
		//ulepszona wyrzutnia ma priorytet
		if(human_player.weapons_store_script.has_enhanced_mine_ejector){
			count = human_player.weapons_store_script.enhanced_mines;
		}
		if(human_player.weapons_store_script.has_timer_mine_ejector){
			count = human_player.weapons_store_script.timer_mines;
		}
		if(human_player.weapons_store_script.has_jump_pneumatics){
			count = human_player.weapons_store_script.pneumatic_jumps;
		}
		if(count > 0){
			back_button.GetComponent<UIButton>().isEnabled = true;
		}else{
			back_button.GetComponent<UIButton>().isEnabled = false;
		}
	}

	public void FrontButtonClicked(){
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}
		int count = 0;
		if(human_player.weapons_store_script.has_rocket_luncher){
			count = human_player.weapons_store_script.rockets;
		}
		//guided missle ma priorytet
		if(human_player.weapons_store_script.has_guidance_rocket_luncher){
			count = human_player.weapons_store_script.guidance_rockets;
		}

		// If the rocket does not fire, nothing changes; otherwise the count read before firing is
		// decremented to show what remains.
		if(!human_player.rocket_shoot_script.FireRocket()){
			return;
		}
		count--;

		front_count_label.text = count.ToString();

		if(count < 1){
			front_button.GetComponent<UIButton>().isEnabled = false;
		}

		//switch to count and max count
		front_sprite.gameObject.SetActive(false);
		front_count_label.gameObject.SetActive(true);

		StartCoroutine(ShowAgainFrontSprite());

		if(starting_front_count == 0){
			front_count_sprite.width = 0;
		}else{
			// For example, 3 left of a starting 4 with a full width of 100 gives a fill of 0.75
			// and a width of 75.
			float front_fill = (float)count / starting_front_count;
			int width = Mathf.RoundToInt(starting_front_width * front_fill);
			front_count_sprite.width = width;
		}
	}
	
	public void BackButtonClicked(){
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}

		// Each owned item overwrites count, so the one on the button (as in InitButtons) is used
		// once per press: a jump when jump pneumatics are owned, else a mine. A false result
		// aborts without touching the UI.
		int count = 0;
		if(human_player.weapons_store_script.has_mine_ejector){
			count = human_player.weapons_store_script.mines;
		}
		//ulepszona wyrzutnia ma priorytet
		if(human_player.weapons_store_script.has_enhanced_mine_ejector){
			count = human_player.weapons_store_script.enhanced_mines;
		}

		if(human_player.weapons_store_script.has_timer_mine_ejector){
			count = human_player.weapons_store_script.timer_mines;
		}


		if(human_player.weapons_store_script.has_jump_pneumatics){
			count = human_player.weapons_store_script.pneumatic_jumps;

			if(!human_player.pneumatic_jump_script.DoJump()){
				return;
			}
		}else if(!human_player.mine_drop_script.DropMine()){
			return;
		}
		//zeby tu bylo to musi dzialac ocb
		count--;

		back_count_label.text = count.ToString();
		
		if(count < 1){
			back_button.GetComponent<UIButton>().isEnabled = false;
		}

		//switch to count and max count
		back_sprite.gameObject.SetActive(false);
		back_count_label.gameObject.SetActive(true);

		StartCoroutine(ShowAgainBackSprite());

		if(starting_back_count == 0){
			back_count_sprite.width = 0;
		}else{
			float back_fill = (float)count / starting_back_count;
			int width = Mathf.RoundToInt(starting_back_width * back_fill);
			back_count_sprite.width = width;
		}
	}

	public void NitroButtonClicked(){
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}

		int count = 0;
		if(human_player.weapons_store_script.nitro_upgrades > 0){
			count = human_player.weapons_store_script.nitros;
		}

		// The nitro count is read before TurnOnNitro, and a false result leaves the UI as it was.
		if(!human_player.nitro_script.TurnOnNitro()){
			return;
		}

		//zeby tu bylo to musi dzialac ocb
		count--;

		nitro_count_label.text = count.ToString();
		
		if(count < 1){
			nitro_button.GetComponent<UIButton>().isEnabled = false;
		}
		
		//switch to count and max count
		nitro_sprite.gameObject.SetActive(false);
		nitro_count_label.gameObject.SetActive(true);
		
		StartCoroutine(ShowAgainNitroSprite());
		
		if(starting_nitro_count == 0){
			nitro_count_sprite.width = 0;
		}else{
			// For example, 1 of 2 nitros left with a width of 60 gives 30.
			float nitro_fill = (float)count / starting_nitro_count;
			int width = Mathf.RoundToInt(starting_nitro_width * nitro_fill);
			nitro_count_sprite.width = width;
		}
	}

	/// <summary>
	/// After wait_time_lable_sprite seconds, this puts the icon back and hides the count label
	/// shown by the click handler.
	/// </summary>
	IEnumerator ShowAgainFrontSprite(){
		yield return new WaitForSeconds(wait_time_lable_sprite);
		front_sprite.gameObject.SetActive(true);
		front_count_label.gameObject.SetActive(false);
	}

	IEnumerator ShowAgainBackSprite(){
		yield return new WaitForSeconds(wait_time_lable_sprite);
		back_sprite.gameObject.SetActive(true);
		back_count_label.gameObject.SetActive(false);
	}

	IEnumerator ShowAgainNitroSprite(){
		yield return new WaitForSeconds(wait_time_lable_sprite);
		nitro_sprite.gameObject.SetActive(true);
		nitro_count_label.gameObject.SetActive(false);
	}

	static Quaternion ConvertRotation(Quaternion q)
	{
		return new Quaternion(q.x, q.y, -q.z, -q.w);	
	}
	
	Quaternion GetRotFix() {
		
		if (Screen.orientation == ScreenOrientation.Portrait)
			return Quaternion.identity;
		
		if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
			return Quaternion.Euler(0, 0, -90);

		if (Screen.orientation == ScreenOrientation.LandscapeRight)
			return Quaternion.Euler(0, 0, 90);
		
		if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			return Quaternion.Euler(0, 0, 180);
		
		return Quaternion.identity;
	}

	/// <summary>
	/// The fill is the current power divided by the power at init; for example, 50 of 200 with a
	/// width of 120 gives 30. When it reaches exactly 0, the icon sprite (not the bar) is tinted
	/// black at 0.2 alpha.
	/// </summary>
	private void ShieldUsed(float power){
		float armor_fill = power / starting_armor_count;
		int width = Mathf.RoundToInt(starting_armor_width * armor_fill);
		armor_count_sprite.width = width;
		if(armor_fill == 0f){
			Color col = armor_count_sprite.color;
			col.a = 0.2f;
			col.r = 0f;
			col.g = 0f;
			col.b = 0f;
			armor_sprite.color = col;
		}
	}

	// Update is called once per frame
	void Update () {
		// While paused or while driving is blocked, this returns early, so delta keeps its last
		// values.
		if(Time.timeScale == 0f){
			return;
		}
		if(!MainObjectScript.m_script.human_player.arbiter_allow_drive){
			return;
		}
		if(use_accelerometer){
			// The roll is negated, its magnitude is divided by full_turn_angle, capped at 1,
			// passed through the curve, and then given back its sign. For example, a roll of -20
			// gives ang 20, then 20/40 = 0.5, then steering_curve(0.5).
			float ang = -1f * MSP_Input.GyroAccel.GetRoll();
			float steer;
			if(ang < 0){
				steer = (-1f * ang) / full_turn_angle;
				if(steer > 1){
					steer = 1f;
				}
				steer = steering_curve.Evaluate(steer);
				steer = (-1f * steer);
			}else{
				steer = ang / full_turn_angle;
				if(steer > 1){
					steer = 1f;
				}
				steer = steering_curve.Evaluate(steer);
			}

			delta_move.x = steer;
			delta_move_abs.x = steer;

		}else{
			if(right_pressed != -1){
				float val;
				// Touch steering ramps up linearly: held for 0.4 s with full_turn_time 0.8 gives
				// 0.5, and past 0.8 s it gives 1. Right is checked first, so it wins when both are
				// held.
				if(Time.time > (right_press_time + full_turn_time)){
					val = 1f;
				}else{
					val = (Time.time - right_press_time) / full_turn_time;
				}
				delta_move.x = val;
				delta_move_abs.x = val;
			}else if(left_pressed != -1){
				float val;
				if(Time.time > (left_press_time + full_turn_time)){
					val = -1f;
				}else{
					val = -(Time.time - left_press_time) / full_turn_time;
				}
				delta_move.x = val;
				delta_move_abs.x = val;
			}else{
				delta_move_abs.x = 0f;
				delta_move.x = 0f;
			}
		}
		// Throttle is checked first, so it wins when both throttle and brake are held.
		if(throttle_pressed != -1){
			delta_move.y = 1f;
			delta_move_abs.y = 1f;
		}else if(break_pressed != -1){
			delta_move_abs.y = -1f;
			delta_move.y = -1f;
		}else{
			delta_move_abs.y = 0f;
			delta_move.y = 0f;
		}
	}
}
