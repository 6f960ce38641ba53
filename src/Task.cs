/*
 * Base for AI behaviours that may claim steering or throttle at a priority. Tick flips the
 * activated flag: while inactive it asks CheckActivation, while active CheckDeactivation, and it
 * returns true only when the state changed. Subclasses override the checks and handlers.
 */
using UnityEngine;

public class Task {
	
	private int index;
	public bool activated;
	public bool action_steer;
	public int handle_steer_priority;

	public bool action_throttle;
	public int handle_throttle_priority;
	protected AIScript ai;
	
	public Task(AIScript _ai){
		this.ai = _ai;
	}
	
	public virtual bool CheckActivation(){
		return false;
	}
	
	public virtual bool CheckDeactivation(){
		return false;
	}
	
	public bool Tick(){
		bool deactivate = false;
		bool activate = false;
		
		if(!this.activated){
			activate = CheckActivation();
			
			if(activate){
				this.activated = true;
			}
		
			return activate;
		}
		
		if(this.activated){
			deactivate = CheckDeactivation();
			
			if(deactivate){
				this.activated = false;
			}
		
			return deactivate;
		}
		
		return false;
	}
	
	public virtual float HandleSteer(){
		return 0.0f;
	}
	
	public virtual float HandleThrottle(){
		return 0.0f;
	}
}
