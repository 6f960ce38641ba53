/*
 * Shows the reward breakdown for a finished race as text labels, and keeps its button registered
 * with EscapeHandler while enabled.
 */
using UnityEngine;

public class RewardTableScript : MonoBehaviour {

	public UILabel place_label;
	public UILabel place_label_value;
	public UILabel agressiveness_label_value;
	public UILabel best_lap_label_value;
	public UILabel additional_label_value;
	public UILabel total_label_value;
	public UIButton button_for_escape;

	public void Create(int place, int place_v, int agressiveness_v, int best_lap_v, int additional_v, int total_v)
	{
		// Only place becomes part of a caption, so 2 gives "2 place:". The other values are
		// printed as given.
		place_label.text = place.ToString()+" place:";
		place_label_value.text = place_v.ToString();
		agressiveness_label_value.text = agressiveness_v.ToString();
		best_lap_label_value.text = best_lap_v.ToString();
		additional_label_value.text = additional_v.ToString();
		total_label_value.text = total_v.ToString();
	}

	void OnEnable()
	{
		EscapeHandler.AddEscapeButtonPopoup(this.button_for_escape);
	}
	
	void OnDisable()
	{
		EscapeHandler.RemoveEscapeButtonPopoup(this.button_for_escape);
	}

}
