/*
 * Shows the results of one finished race. Create walks the given players from the end of the list
 * to the start, treating the last entry as the winner, and creates one RacePointsTableRowScript
 * row for each with race points, lap and finish times. It then titles the table with the track id,
 * looked up from the quick race or championship track list. OnDisable destroys the rows, and
 * sharing captures the table on screen and sends it through an Android share intent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class RaceResultsTableScript : MonoBehaviour {
	
	
	public GameObject table_row_prefab;
	public UIGrid parent_grid;
	public UILabel title;
	public UILabel difficulty_label;
	public UIButton button_for_escape;
	/// <summary>
	/// Kept from Create so the share message can name the track.
	/// </summary>
	private int current_track_id;

	private List<GameObject> rows = new List<GameObject>();

	// Use this for initialization
	public void Create (List<PlayerScript> players_ordered) {
		difficulty_label.text = "Difficulty: "+GameSettings.difficulty_name_small[MainMenuControllerScript.championship_data.difficulty];
		 

		int place_counter = 0;


		// Walks the list in reverse: with four players, index 3 gets place 1 and race_points[0],
		// and index 0 gets place 4 and race_points[3]. GameSettings.race_points needs at least as
		// many entries as there are players.
		for(int i = players_ordered.Count-1; i >= 0; i--)
		{


			GameObject new_row = (GameObject)Instantiate(table_row_prefab,new Vector3(0,0,0), Quaternion.identity);
			rows.Add(new_row);
			RacePointsTableRowScript row_script = new_row.GetComponent<RacePointsTableRowScript>();
			
			PlayerScript p = players_ordered[i];
			row_script.SetName(p.player_name);
			row_script.SetFlag(p.player_nationality);
			row_script.SetPoints(GameSettings.race_points[place_counter]);
			row_script.SetBestLap(p.best_lap);
			row_script.SetEndTime(p.arbiter_race_finish_time);
			place_counter++;
			
			row_script.SetPositionNumber(place_counter);
			if(p.is_human)
			{
				row_script.OutlineToPlayer();				
			}

			
			new_row.transform.parent = parent_grid.transform;
			new_row.transform.localScale = new Vector3(1,1,1);
			new_row.GetComponent<UITable>().Reposition();
			new_row.GetComponent<UITable>().repositionNow = true;
		}
		// Uses the same two-pass layout as PointsTableScript: the grid is repositioned once all
		// rows are parented, then each row's UITable is repositioned again.
		parent_grid.gameObject.SetActive(true);
		parent_grid.Reposition();
		parent_grid.repositionNow = true;
		
		for(int i =0; i < rows.Count; i++)
		{
			GameObject new_row = rows[i];
			new_row.GetComponent<UITable>().Reposition();
			new_row.GetComponent<UITable>().repositionNow = true;
			new_row.GetComponent<UITable>().enabled = true;
		}

		ChampionshipData champ_data = MainMenuControllerScript.championship_data;
		MenuTrackScript track;
		// current_race_track indexes a different track array depending on championship_mode.
		if(champ_data.championship_mode == false)
		{
			track = MainMenuControllerScript.this_script.menu_quick_race_tracks[MainMenuControllerScript.championship_data.current_race_track];
		}else{
			track = MainMenuControllerScript.this_script.menu_championship_tracks[MainMenuControllerScript.championship_data.current_race_track];
		}

		title.text = "Race results for track "+track.track_id;
		current_track_id = track.track_id;

	}

	void OnEnable()
	{
		EscapeHandler.AddEscapeButtonPopoup(this.button_for_escape);
	}
	
	void OnDisable()
	{
		// Rows are destroyed and the list cleared so a later Create starts from an empty table.
		EscapeHandler.RemoveEscapeButtonPopoup(this.button_for_escape);
		for(int i = 0; i < rows.Count; i++)
		{
			Destroy(rows[i]);
		}
		rows.Clear();
	}

	public void ShareButtonClicked()
	{
		UISprite s = this.gameObject.GetComponent<UISprite>();
		Rect r = MainMenuControllerScript.GetSpriteActualSize(s, 10, 10, 10, 10);
		StartCoroutine(ShareTexture(r));
		
	}
	
	IEnumerator ShareTexture (Rect r) {
		
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Sharing", "Race Results Table", "Clicked");

		UnityAnalytics.CustomEvent("Sharing", new Dictionary<string,object>{
			{"stage","Race Results Table"}
		});

		transform.Find("Button ok").gameObject.SetActive(false);
		transform.Find("Button share").gameObject.SetActive(false); 
		
		// Lets the frame finish rendering without the two buttons before the screen area is read.
		yield return new WaitForEndOfFrame ();
		
		
		Texture2D tex = new Texture2D(Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height));
		tex.ReadPixels(new Rect(Mathf.RoundToInt(r.x), Mathf.RoundToInt(r.y), Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height)), 0, 0);
		tex.Apply();
		
		transform.Find("Button ok").gameObject.SetActive(true);
		transform.Find("Button share").gameObject.SetActive(true); 

		// string.Format inserts the track id into the message template.
		string share_txt = string.Format(GameSettings.share_msg_race_finish_table, current_track_id);
		AndroidSocialGate.StartShareIntent(GameSettings.share_tite_race_finish_table, share_txt, tex, string.Empty);
		// The intent has taken the image, so the texture is released.
		Destroy(tex);
		
	}
	
	void SaveTextureToFile(Texture2D texture) {
		var bytes = texture.EncodeToPNG();
		var file = System.IO.File.Open(Application.dataPath + "/../SavedScreen_race.png", System.IO.FileMode.Create);
		var binary = new System.IO.BinaryWriter(file);
		binary.Write(bytes);
		file.Close();
	}
}
