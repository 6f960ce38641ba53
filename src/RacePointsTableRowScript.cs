/*
 * Fills one row of a single race's results table. Best lap and finish time are shown as
 * minutes:seconds, and the points label is optional.
 */
using UnityEngine;

public class RacePointsTableRowScript : MonoBehaviour {
	
	public UILabel position;
	public UILabel name;
	public UILabel points;
	public UISprite flag;
	public UILabel best_lap;
	public UILabel end_time;
	public Color outline_color;
	
	public void SetName(string name)
	{
		this.name.text = name;
	}
	
	public void SetFlag(string flag)
	{
		
		this.flag.spriteName = flag;
		
	}
	
	public void SetPoints(int points)
	{
		// The points label may be absent from the prefab, in which case this setter does nothing.
		if(this.points == null)
		{
			return;
		}
		this.points.text = points.ToString();
	}
	
	public void SetPositionNumber(int position)
	{
		this.position.text = position.ToString();
	}
	
	/// <summary>
	/// Splits the time into whole minutes and the remaining seconds, padding seconds to two digits:
	/// 75.5 gives 1:15.50, and 65.3 gives 1:05.30.
	/// </summary>
	public void SetBestLap(float best_lap)
	{
		int minutes = Mathf.FloorToInt(best_lap/60.0f);
		float seconds = best_lap - ((minutes)*60);
		
		string seconds_string = seconds.ToString("n2");
		if(seconds < 10.0f)
		{
			seconds_string = "0"+seconds_string;
		}
		
		this.best_lap.text = minutes.ToString()+":"+seconds_string;
	}
	
	/// <summary>
	/// Uses the same formatting as SetBestLap, applied to the total race time.
	/// </summary>
	public void SetEndTime(float t)
	{
		int minutes = Mathf.FloorToInt(t/60.0f);
		float seconds = t - ((minutes)*60);

		string seconds_string = seconds.ToString("n2");
		if(seconds < 10.0f)
		{
			seconds_string = "0"+seconds_string;
		}

		this.end_time.text = minutes.ToString()+":"+seconds_string;
	}
	
	public void OutlineToPlayer()
	{
		position.effectColor = outline_color;
		position.effectStyle = UILabel.Effect.Outline;
		name.effectColor = outline_color;
		name.effectStyle = UILabel.Effect.Outline;
		best_lap.effectColor = outline_color;
		best_lap.effectStyle = UILabel.Effect.Outline;
		end_time.effectColor = outline_color;
		end_time.effectStyle = UILabel.Effect.Outline;
		// The points label is outlined only when the prefab has one, matching the null check in
		// SetPoints.
		if(points != null){
			points.effectColor = outline_color;
			points.effectStyle = UILabel.Effect.Outline;
		}
	}
	
}
