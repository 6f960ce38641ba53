/*
 * Feeds CarControl each frame with steer, motor, brake and handbrake values built from the
 * joystick, the on-screen buttons or the keyboard axes. Update picks the input source, shows nitro
 * fire while throttle is above 0.9, and calls SendInput, which splits delta into pedals and
 * chooses a gear from forward speed. While the human player may not drive, all input is zeroed,
 * and the brake can be held.
 */
using UnityEngine;

public class CarControlMapping : MonoBehaviour 
{
	private CarControl car_control;
	private NitroScript nitro_script;
	private JoystickScript joy;
	private ButtonControlScript button_control;

	public bool is_button_control;
	public bool is_joy_control;
	public bool is_keyboard_control = true;

	private Vector2 delta;

	/// <summary>
	/// One threshold is compared against squared speeds, plain speeds and pedal levels alike.
	/// </summary>
	private static float GEARSPEEDMIN = 0.2f;
	
	void Awake()
	{
		car_control = GetComponent<CarControl>();

		nitro_script = gameObject.GetComponent<NitroScript>();
		
		joy = GameObject.FindWithTag("main_object").GetComponent<JoystickScript>();

	}

	void Update () 
	{
		if(Time.timeScale == 0f){
			return;
		}

		//JESLI TO CPU albo dzieli na 3 i wszystko sie wywala...
		if(MainObjectScript.m_script.human_player != null && !MainObjectScript.m_script.human_player.arbiter_allow_drive){
			delta.x = 0f;
			delta.y = 0f;
			SendInput(false, false);

			if(MainObjectScript.m_script.human_player.break_before_start){
				car_control.brakeInput = 1f;
			}
			return;
		}

		float nitro = 0f;
		if(is_joy_control){
			// The flags are checked in order, so keyboard input overwrites button input, which
			// overwrites joystick input, when more than one is set.
			delta = joy.delta_move_abs;
		}

		if(is_button_control){
			delta = ButtonControlScript.this_script.delta_move_abs;
		}

		if(is_keyboard_control){
			delta.x = Input.GetAxis("Horizontal");
			delta.y = Input.GetAxis("Vertical");
		}

		
		if(delta.y > 0.9f){
			nitro_script.ShowFire();
		}else{
			nitro_script.HideFire();
		}
		
		SendInput(
			false,
			false
		);

	}
	
	/// <summary>
	/// The positive part of delta.y becomes the accelerator and the magnitude of the negative part
	/// becomes the footbrake; for example, y = -0.6 gives accelerator 0 and footbrake 0.6. The
	/// handbrake comes from the Jump axis, and the return value is the updated brakeRelease.
	/// </summary>
	public bool SendInput(bool reverseRequiresStop, bool brakeRelease) {
		float steer = Mathf.Clamp(delta.x, -1, 1);
		float accelerator = Mathf.Clamp(delta.y, 0, 1);
		float footbrake = -1*Mathf.Clamp(delta.y, -1, 0);
		float handbrake = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1);

		float fwdSpeed = Vector3.Dot (car_control.rigidbody.velocity, car_control.transform.forward);
		float rightSpeed = Vector3.Dot (car_control.rigidbody.velocity, car_control.transform.right);
		float spin = car_control.rigidbody.angularVelocity.magnitude;

		float fwdSpeedSqr = fwdSpeed*fwdSpeed;
		// Unlike fwdSpeed, rightSpeed is squared in place, so the sliding test below compares a
		// squared speed.
		rightSpeed *= rightSpeed;

		float motor = 0;
		float brake = 0;

		// In this mode, gears change only near standstill or when the car isn't sliding, and in
		// reverse the pedals swap roles.
		if (reverseRequiresStop) {
			if (fwdSpeedSqr < GEARSPEEDMIN && accelerator == 0 && footbrake == 0) {
				brakeRelease = true;
				car_control.gearInput = 0;
			}
			
			if (brakeRelease) {
				if (fwdSpeedSqr < GEARSPEEDMIN) {
					if (footbrake > 0)
						car_control.gearInput = -1;
					if (accelerator > 0)
						car_control.gearInput = 1;
				} else if (rightSpeed < GEARSPEEDMIN && spin < GEARSPEEDMIN) {  // not sliding sideways
					if (fwdSpeed > 0 && car_control.gearInput <= 0) {
						if (accelerator > 0 || footbrake > 0) {
							car_control.gearInput = 1;
						}
					}
					if (fwdSpeed < 0 && car_control.gearInput >= 0) {
						if (accelerator > 0 || footbrake > 0) {
							car_control.gearInput = -1;
						}
					}
				}
			}
			if (car_control.gearInput < 0) {
				motor = footbrake;
				brake = accelerator;
			} else {
				motor = accelerator;
				brake = footbrake;
			}
			if (brake > 0) {
				brakeRelease = false;
			}
		} else {
			// When moving forward faster than the threshold, gear stays 1 and the footbrake
			// brakes; near standstill, a footbrake above the threshold selects reverse and drives
			// it, so fwdSpeed 0.1 with footbrake 0.6 gives gear -1 and motor 0.6.
			if (fwdSpeed > GEARSPEEDMIN) {
				car_control.gearInput = 1;
				motor = accelerator;
				brake = footbrake;
			} else if (fwdSpeed <= GEARSPEEDMIN && footbrake > GEARSPEEDMIN) {
				car_control.gearInput = -1;
				motor = footbrake;
				brake = 0;
			} else if (accelerator > GEARSPEEDMIN && footbrake <= 0) {
				car_control.gearInput = 1;
				motor = accelerator;
				brake = 0;
			} else if (accelerator > GEARSPEEDMIN) {
				car_control.gearInput = 1;
			} else if (footbrake > GEARSPEEDMIN) {
				car_control.gearInput = -1;
			} else {
				car_control.gearInput = 0;
			}
			// This path always clears brakeRelease, so Update's calls, which pass false, always
			// return false.
			brakeRelease = false;
		}
		
		
		car_control.steerInput = steer;
		car_control.motorInput = motor;
		car_control.brakeInput = brake;
		car_control.handbrakeInput = handbrake;
		
		return brakeRelease;
	}

}
