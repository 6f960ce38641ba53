using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Final championship screen: ranks the player against all opponents, shows a placement message, a
/// podium sprite and the run statistics.
/// </summary>
public class ChampionshipEndScript : MonoBehaviour {

    public UILabel	message;
    public UILabel	stats_race_won;
    public UILabel	stats_cash_earned;
    public UILabel	stats_lap_records_beaten;
    public UILabel	stats_difficulty;
    public UILabel	stats_rockets_fired;
    public UILabel	stats_mines_dropped;
    
    //napisy na pasku z placeholderami
    public string	msg_no_podium;
    public string	msg_podium;
    public string	msg_first_place;

    public GameObject	first_place_sprite;
    public GameObject	second_place_sprite;
    public GameObject	third_place_sprite;

    private List<PlayerPoints>	ordered_list = new List<PlayerPoints>();

	// Use this for initialization
	void Start () {
	}

    /// <summary>
    /// Runs each time the screen is shown; nothing happens if no championship is active.
    /// </summary>
    void OnEnable () {
        ChampionshipData	cd = MainMenuControllerScript.championship_data;
        if ( cd == null )
            return;

        //place name text with current player
        int	pos = SortPlayersAndCheckPosition();

        //if it is first place then special message
        if ( pos == 1 )
            message.text = string.Format(msg_first_place, System.Environment.NewLine);
        else if ( pos <= 3 )
            message.text = string.Format(msg_podium, cd.name, pos);
        else
            message.text = string.Format(msg_no_podium, cd.name, pos);

        //first place
        if ( pos == 1 )
            first_place_sprite.SetActive(true);
        // Podium sprites are only switched on here, never off, so they rely on starting inactive
        // in the scene.
        if ( pos == 2 )
            second_place_sprite.SetActive(true);
        if ( pos == 3 )
            third_place_sprite.SetActive(true);

        // Shows wins over the number of championship tracks, e.g. "3/8".
        stats_race_won.text = cd.wins + "/" + MainMenuControllerScript.this_script.menu_championship_tracks.Length;
        stats_difficulty.text = GameSettings.difficulty_name_big[cd.difficulty];
        stats_lap_records_beaten.text = cd.stats_lap_records_beaten.ToString();
        stats_cash_earned.text = cd.stats_cash_earned.ToString();
        stats_rockets_fired.text = cd.stats_rockets_fired.ToString();
        stats_mines_dropped.text = cd.stats_mines_droped.ToString();
    }

    /// <summary>
    /// Builds one entry for the human and one per opponent, sorts them and returns the human's
    /// 1-based rank, e.g. index 0 gives 1.
    /// </summary>
    int SortPlayersAndCheckPosition () {
        ChampionshipData	cd = MainMenuControllerScript.championship_data;

        //utworzenie listy z dwóch tablic, sortowanie własnym delegatem i zwrócenie pozycji obiektu PlayerPoints we wszystkich ciągle
        //utworzenie własnego obiektu
        PlayerPoints	pp = new PlayerPoints();
        pp.name = cd.name;
        pp.flag = cd.nationality;
        pp.points = cd.points;
        pp.wins = cd.wins;
        pp.is_human = true;
        // IndexOf later finds this exact object by reference, so it must be the same instance that
        // was added.
        ordered_list.Add(pp);

        for ( int i = 0; i < cd.opponents_list.Count; i++ ) {
            Opponent	opp = cd.opponents_list[i];
            PlayerPoints	_pp = new PlayerPoints();
            _pp.name = opp.Name;
            _pp.flag = opp.Nationality;
            _pp.points = opp.Points;
            _pp.wins = opp.Wins;
            _pp.is_human = false;
            ordered_list.Add(_pp);
        }

        //sortowanie
        ordered_list.Sort(ComparePlayerPoints);

        //zaraportowanie miejsca gracza na miejsce o jeden wyższe od indeksu w zbiorze
        return ordered_list.IndexOf(pp) + 1;
    }

    //Comparison delegate
    static int ComparePlayerPoints ( PlayerPoints p1, PlayerPoints p2 ) {
        //najpierw porównywanie punktów
        if ( p1.points < p2.points )
            return 1;

        if ( p1.points > p2.points )
            return -1;

        //if two players have equal score then human player is placed lower
        if ( p1.is_human == true )
            return 1;

        if ( p2.is_human == true )
            return -1;

        //porównywanie narodowości w alfabecie
        return string.Compare(p1.flag, p2.flag, true);
    }

    /// <summary>
    /// Clearing on disable stops entries from piling up when the screen is shown again.
    /// </summary>
    void OnDisable () {
        ordered_list.Clear();
    }
}
