/*
 * Builds the championship standings popup. Create gathers the human and every opponent from
 * MainMenuControllerScript.championship_data into ordered_list, sorts them by points, and
 * instantiates one row prefab per entry under parent_grid, filled through PointsTableRowScript.
 * OnDisable destroys those rows and empties the list, so each showing starts from scratch. The
 * share button hides the buttons, copies the table's screen area into a texture after the frame
 * renders, and hands it to an Android share intent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

/// <summary>
/// Sort entry for one driver. row_gameobject keeps the created row so it can be repositioned and
/// later destroyed.
/// </summary>
class PlayerPoints {
	public string name;
	public string flag;
	public int points;
	public int wins;
	public GameObject row_gameobject;
	public bool is_human;
}

public class PointsTableScript : MonoBehaviour {


	public ChampionshipData championship_data;
	public GameObject table_row_prefab;
	public UIGrid parent_grid;
	public UILabel title;
	public UILabel difficulty_label;
	public UIButton ok_button;
	private List<PlayerPoints> ordered_list = new List<PlayerPoints>();

	// Use this for initialization
	public void Create (int races_driven) {
	
		// Without championship data nothing is built and the table stays empty. Rows are appended
		// to ordered_list, so Create relies on OnDisable having cleared it since the last call.
		championship_data = MainMenuControllerScript.championship_data;
	
		if(championship_data == null)
		{
			return;
		}


		// Picks singular or plural wording: 1 gives "after 1 race", 3 gives "after 3 races".
		if(races_driven==1)
		{
			title.text = "Current Championship standings after "+races_driven+" race";
		}
		else
		{
			title.text = "Current Championship standings after "+races_driven+" races";
		}

		difficulty_label.text = "Difficulty: "+GameSettings.difficulty_name_small[championship_data.difficulty];

		PlayerPoints pp = new PlayerPoints();
		pp.name = championship_data.name;
		pp.flag = championship_data.nationality;
		pp.points = championship_data.points;
		pp.wins = championship_data.wins;
		pp.is_human = true;

		ordered_list.Add(pp);

		for(int i = 0; i < championship_data.opponents_list.Count; i++)
		{


			Opponent o = championship_data.opponents_list[i];
			pp = new PlayerPoints();
			pp.name = o.Name;
			pp.flag = o.Nationality;
			pp.points = o.Points;
			pp.wins = o.Wins;
			pp.is_human = false;
			ordered_list.Add(pp);
	
		}

		ordered_list.Sort(ComparePlayerPoints);

		// Tied drivers share a place. place_number rises by one only when points drop below the
		// previous row's, starting from a ceiling above any expected score, so points 25, 25, 18
		// give places 1, 1, 2.
		int place_number = 0;
		int place_last_point = 9999999;
		for(int i = 0; i < ordered_list.Count; i++)
		{


			GameObject new_row = (GameObject)Instantiate(table_row_prefab,new Vector3(0,0,0), Quaternion.identity);
			PointsTableRowScript row_script = new_row.GetComponent<PointsTableRowScript>();
		
			row_script.SetName(ordered_list[i].name);
			row_script.SetFlag(ordered_list[i].flag);
			row_script.SetPoints(ordered_list[i].points);

			row_script.SetWins(ordered_list[i].wins);

			if(ordered_list[i].points < place_last_point)
			{
				place_number++;
				place_last_point = ordered_list[i].points;
			}
			row_script.SetPositionNumber(place_number);

			if(ordered_list[i].is_human)
			{
				row_script.OutlineToPlayer();

			}

			new_row.transform.parent = parent_grid.transform;
			new_row.transform.localScale = new Vector3(1,1,1);
			new_row.GetComponent<UITable>().Reposition();
			new_row.GetComponent<UITable>().repositionNow = true;

			ordered_list[i].row_gameobject = new_row;

		}
		// The grid is activated and repositioned once all rows exist. Each row's UITable is then
		// repositioned again now that it sits in the active grid.
		parent_grid.gameObject.SetActive(true);
		parent_grid.Reposition();
		parent_grid.repositionNow = true;


		for(int i = 0; i < ordered_list.Count; i++)
		{
			GameObject new_row = ordered_list[i].row_gameobject;
			new_row.GetComponent<UITable>().Reposition();
			new_row.GetComponent<UITable>().repositionNow = true;
			new_row.GetComponent<UITable>().enabled = true;
		}
  	
	}




	void OnEnable()
	{
		EscapeHandler.AddEscapeButtonPopoup(this.ok_button);
	}
	
	void OnDisable()
	{
		EscapeHandler.RemoveEscapeButtonPopoup(this.ok_button);
		for(int i = 0; i < ordered_list.Count; i++)
		{
			Destroy(ordered_list[i].row_gameobject);
		}
		ordered_list.Clear();
	}

	
	/// <summary>
	/// Orders by points, highest first. On a tie the human goes after opponents, and tied opponents
	/// are ordered by flag name, ignoring case.
	/// </summary>
	static int ComparePlayerPoints(PlayerPoints p1, PlayerPoints p2)
	{
		if(p1.points < p2.points)
		{
			return 1;
		}
		
		if(p1.points > p2.points)
		{
			return -1;
		}
		
		if(p1.is_human)
		{
			return 1;
		}
		
		if(p2.is_human)
		{
			return -1;
		}
			
		return string.Compare(p1.flag, p2.flag, true);

	}

	public void ShareButtonClicked()
	{
		UISprite s = this.gameObject.GetComponent<UISprite>();
		Rect r = MainMenuControllerScript.GetSpriteActualSize(s, 10, 10, 10, 10);
		StartCoroutine(ShareTexture(r));
		
	}
	
	IEnumerator ShareTexture (Rect r) {
		
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Sharing", "Championship Table", "Clicked");

		UnityAnalytics.CustomEvent("Sharing", new Dictionary<string,object>{
			{"stage","Championschip Table"}
		});

		transform.Find("Button ok").gameObject.SetActive(false);
		transform.Find("Button share").gameObject.SetActive(false);

		// Waiting for the end of the frame lets it render without the hidden buttons before
		// ReadPixels copies that screen area.
		yield return new WaitForEndOfFrame ();


		Texture2D tex = new Texture2D(Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height));
		tex.ReadPixels(new Rect(Mathf.RoundToInt(r.x), Mathf.RoundToInt(r.y), Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height)), 0, 0);
		tex.Apply();

		transform.Find("Button ok").gameObject.SetActive(true);
		transform.Find("Button share").gameObject.SetActive(true);
		AndroidSocialGate.StartShareIntent(GameSettings.share_tite_championship_table, GameSettings.share_msg_championship_table, tex, string.Empty);
		// The intent has taken the image, so the texture is released.
		Destroy(tex);
			
	}

	void SaveTextureToFile(Texture2D texture) {
		var bytes = texture.EncodeToPNG();
		var file = System.IO.File.Open(Application.dataPath + "/../SavedScreen.png", System.IO.FileMode.Create);
		var binary = new System.IO.BinaryWriter(file);
		binary.Write(bytes);
		file.Close();
	}

}
