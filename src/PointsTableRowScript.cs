/*
 * Fills one row of the championship standings table. Each setter writes a value into its NGUI
 * widget, and OutlineToPlayer marks the human player's row.
 */
using UnityEngine;

public class PointsTableRowScript : MonoBehaviour {
	
	public UILabel position;
	public UILabel name;
	public UILabel points;
	public UISprite flag;
	public UILabel wins;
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
		this.points.text = points.ToString();
	}
	
	public void SetPositionNumber(int position)
	{
		this.position.text = position.ToString();
	}

	public void SetWins(int wins)
	{
		this.wins.text = wins.ToString();
	}

	/// <summary>
	/// Gives the four text labels an outline in outline_color and leaves the flag sprite unchanged.
	/// </summary>
	public void OutlineToPlayer()
	{
		position.effectColor = outline_color;
		position.effectStyle = UILabel.Effect.Outline;
		name.effectColor = outline_color;
		name.effectStyle = UILabel.Effect.Outline;
		wins.effectColor = outline_color;
		wins.effectStyle = UILabel.Effect.Outline;
		points.effectColor = outline_color;
		points.effectStyle = UILabel.Effect.Outline;
	}
	
}
