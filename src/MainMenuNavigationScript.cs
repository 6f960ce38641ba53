using UnityEngine;

// Navigation between menu items such as next, back. Popup shows etc.

public class MainMenuNavigationScript : MonoBehaviour
{
    // Reference to Main stage objects
    public GameObject main_stage;

    // Reference to Play stage objects
    public GameObject play_stage;

    // Reference to Championship stage objects
    public GameObject championship_stage;

    // Reference to New Championship stage objects
    public GameObject new_championship_stage;

    // Reference to Championship end stage objects
    public GameObject championship_end_stage;

    // Reference to Race track select stage objects
    public GameObject race_track_select_stage;

    // Reference to New Settings stage objects
    public GameObject settings_stage;

    // Reference to Quick race stage
    public GameObject quick_race_stage;

    // A confirmation popup. Usually appears when user try to cancel some action
    public GameObject popup_confirm;

    // Reference to points table script object
    public PointsTableScript points_table_script;


    // A button to continue championship
    public UIButton ContinueChampionshipButton;

    // A singleton to hold this script information
    public static MainMenuNavigationScript this_script;

    void Awake ()
    {
        this_script = this;
    }


    void Update ()
    {
        // On Android, the back key is reported as Escape.
        if (Input.GetKeyDown (KeyCode.Escape)) {
            EscapeHandler.EscapeButtonPopupPressed ();
        }
    }


    #region Stage navigation functions

    // Go to play stage
    public void ShowPlayStage ()
    {
        
        // Checking if there is a continue-able championship, if so - enable button

        if (ES2.Exists ("ChampionshipData")) {

            ContinueChampionshipButton.isEnabled = true;

        } else {

        }


        play_stage.SetActive (true);

        // Activate tween animation
        play_stage.GetComponent<UITweener>().PlayForward ();
        // Registers this stage's back button as the target of the back key.
        EscapeHandler.SetStageEscapeButton (play_stage.transform.Find ("back button").gameObject.GetComponent<UIButton> ());
        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Go to main stage
    public void ShowMainStage ()
    {
        // The stage is moved back to the tween's start position, so the slide-in replays from the
        // beginning every time.
        main_stage.transform.position = main_stage.GetComponent<TweenTransform> ().from.position;
        main_stage.SetActive (true);
        main_stage.GetComponent<UITweener>().PlayForward ();

        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Disable main stage
    public void DisableMainStage ()
    {
        main_stage.SetActive (false);
    }


    // Go to settings stage
    public void ShowSettingsStage ()
    {
        
        settings_stage.SetActive (true);
        
        // Activate tween animation
        settings_stage.GetComponent<UITweener>().PlayForward ();
        EscapeHandler.SetStageEscapeButton (settings_stage.transform.Find ("back button").gameObject.GetComponent<UIButton> ());
        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Go to quick race stage
    public void ShowQuickRaceStage ()
    {
        
        quick_race_stage.SetActive (true);

        EscapeHandler.SetStageEscapeButton (quick_race_stage.transform.Find ("Button back").gameObject.GetComponent<UIButton> ());
        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Disable quick race stage
    public void DisableQuickRaceStage ()
    {        
        quick_race_stage.SetActive (false);
    }


    // Go to New Championship menu
    public void ShowNewChampionshipStage ()
    {
        new_championship_stage.SetActive (true);
        
        // Activate tween animation
        new_championship_stage.GetComponent<UITweener>().PlayForward ();
        EscapeHandler.SetStageEscapeButton (new_championship_stage.transform.Find ("back button").gameObject.GetComponent<UIButton> ());
        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Go to Championship menu
    public void ShowChampionshipStage ()
    {
        championship_stage.SetActive (true);

        // Registers this stage's back button as the target of the back key.
        EscapeHandler.SetStageEscapeButton (championship_stage.transform.Find ("Button back").gameObject.GetComponent<UIButton> ());

        // The no-ads button is always hidden on the championship stage, whatever the purchase
        // state.
        MainMenuControllerScript.this_script.no_ad_button.SetActive (false);
    }


    // Disable Championship menu
    public void DisableChampionshipStage ()
    {
        championship_stage.SetActive (false);
    }


    public void DisableNewChampionshipStage ()
    {
        new_championship_stage.SetActive (false);
    }


    // Go to Championship end menu
    public void ShowChampionshipEndStage ()
    {
        championship_end_stage.SetActive (true);

        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Go to track select menu
    public void ShowTrackSelectForChampionshipStage ()
    {
        race_track_select_stage.SetActive (true);

        EscapeHandler.SetStageEscapeButton (race_track_select_stage.transform.Find ("Button back").gameObject.GetComponent<UIButton> ());
        MainMenuControllerScript.this_script.ShowNoAdButton ();
    }


    // Disable track select menu
    public void DisableTrackSelectForChampionshipStage ()
    {
        race_track_select_stage.SetActive (false);
    }

    #endregion

    // If said new championship button - if continue championship is active - show a confirmation popup
    public void NewChampionshipButtonClicked ()
    {
        // Checking for a popup
        if (ES2.Exists ("ChampionshipData")) {
            popup_confirm.SetActive (true);
            popup_confirm.GetComponent<UITweener>().PlayForward ();
        } else {
            // no championship to clear - go on!
            ShowNewChampionshipStage ();
        }

        MainMenuControllerScript.this_script.ShowNoAdButton ();

    }


    public void NewChampionshipConfirmOKPressed ()
    {
        ShowNewChampionshipStage ();
    }

    
    public void ShowChampionshipPointsTable ()
    {
        // current_race_track_finished is a zero-based index, so adding 1 gives the number of races
        // finished; index 2 means three races.
        points_table_script.Create (MainMenuControllerScript.championship_data.current_race_track_finished + 1);
        points_table_script.gameObject.SetActive (true);
        TweenScale points_table_tween_scale = points_table_script.gameObject.GetComponent<TweenScale> ();
        points_table_tween_scale.PlayForward ();
    }
}





class PlayerOrder
{
    public Opponent opponent;
    public bool is_human;
    public int points;
    public string flag;
}
