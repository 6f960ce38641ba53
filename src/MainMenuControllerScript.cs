using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * A Controller class for MainMenu scene.
 * Serves as a model for data in MainMenu scene and as a generic user input handler.
 */
public class MainMenuControllerScript : MonoBehaviour
{
    /// <summary>
    /// Banner ads are anchored to this logo once bought products have loaded; before that the
    /// banner is shown without an anchor.
    /// </summary>
    public GameObject title_logo;

    public UILabel debug_ads_version_label;

    // Count how many times player started race. Serves to determine next time AD playeback
    // And also this counter used as ad unique ID.
    static public int race_count = 0;
    static public int race_count_to_ad = 0;

    public int quick_race_ammo_default_count = 10;

    // A way to hold all championship related data (player name, money etc)
    static public ChampionshipData championship_data;

    // A nationality of a player
    public UILabel nationality_label = null;

    // A difficulty choosed by plater
    public RememberOnCenterScript difficulty_selected;

    // A singleton for this class
    static public MainMenuControllerScript this_script;

    public PopUpChampionshipScript popup_championship_script;

    // A Panel to display player's cash
    public UILabel cash_panel_label;
    // A Panel to display player's gold
    public UILabel gold_panel_label;

    // Object that holds a renderer with 3d model used in championship menu.
    public MeshRenderer car_mesh_renderer;
    // An array of all 3d model paint textures.
    public Texture[] car_textures;

    // Names of sprites used in paint button
    public string[] paint_button_sprite_names;
    // Reference to UI sprite which holds paint button
    public UISprite paint_button_sprite;
    // A pointer to a current car paint texture (from car_textures array)
    private int texture_index = 0;

    // Array of tracks user can play in championship mode
    public MenuTrackScript[] menu_championship_tracks;
    // Array of tracks user can play in quick race mode
    public MenuTrackScript[] menu_quick_race_tracks;

    public float wait_to_play_music = 2.0f;

    // A reference to popup window shown to poror users (user who won't allow storing
    // an application data).
    public GameObject popup_warning;

    // A reference to popup window notifying user that new track is unlocked.
    public GameObject popup_track_unlocked;

    // A reference to popup window for buying gold.
    public GameObject popup_buygold_popup;

    // A reference to controls UI element in settings (music, sound, controls).
    public UILabel music_button_label;
    public UILabel sound_button_label;
    public UILabel controls_button_label;

    public GameObject no_ad_button;

    public GameObject new_championship_next_button;
    public UIInput new_championship_uiinput;

    // A flag that guarantee that analytics tracking is started only once
    static private bool analytics_initied = false;

    // A surface where user interact with interface. Turning it off will prevent any
    // user actions.
    public GameObject surface_object;
    // A loading splash object. Shown prior to scene switching
    public GameObject loading_splash_object;

    // Reference to menu navigation script
    private MainMenuNavigationScript navigation_script;


    void Awake()
    {
        // Static singleton used by the navigation script. The most recent Awake wins, so reloading
        // the scene repoints it to the new instance.
        this_script = this;

        // These are static events. They must be removed in OnDestroy, or a destroyed menu from an
        // earlier scene load would still receive them.
        GameBillingManager.HandleProductsLoaded += BoughtProductsLoaded;
        GameBillingManager.HandleAdsLocked += AdsWereLocked;

        GameBillingManager.init();
        AdNetwork.InitAdNetwork();

        navigation_script = GetComponent<MainMenuNavigationScript> ();

        //Starting google analitycs mobile tracking
        if (!analytics_initied) {
            AndroidGoogleAnalytics.instance.StartTracking ();
            analytics_initied = true;
        }
    }


    void OnDestroy()
    {
        GameBillingManager.HandleProductsLoaded -= BoughtProductsLoaded;
        GameBillingManager.HandleAdsLocked -= AdsWereLocked;
    }


    void Start()
    {
        // Resets the pause state so that audio is not left paused when the menu loads.
        AudioListener.pause = false;

        GameSettings.LoadSettings ();
        UpdateSettingsAndButtons ();
        GameSettings.LoadLockedTracks ();
        GameSettings.LoadTrackRecords ();
        GameSettings.LoadGold ();
        GameSettings.AddGold (0);

        // checking music settings
        if(GameSettings.music_on)
            this.gameObject.GetComponent<AudioSource>().playOnAwake = true;
        else
            this.gameObject.GetComponent<AudioSource>().playOnAwake = false;
        
        // some checkin about championship mode - is it already finished?
        if (championship_data != null && championship_data.championship_mode) {

            // The lap record is stored against the track index before it is advanced below, so it
            // belongs to the race just run.
            GameSettings.RememberTrackRecord(menu_championship_tracks[championship_data.current_race_track].track_id, 
                championship_data.current_track_lap_record);

            // The two indices are equal only when the current track's race was actually finished.
            // Otherwise the index stays put and the same track is offered again.
            if(championship_data.current_race_track==championship_data.current_race_track_finished){
                
                // The season is not finished.
                // 1) Addvance to next track
                // 2) Check if not already finished - go to end stage
                // 3) Unlock next track if applicable
                
                // 3) Unlock next track
                
                MenuTrackScript current_track = menu_championship_tracks[championship_data.current_race_track];
                
                //If track is locked in track selection (in quick race mode)
                //And track is not already unlocked (locked in champioship can't unlock in quick race)
                //And player take right race position
                if(current_track.is_locked && 
                    !GameSettings.IsTrackUnlocked(current_track.track_id) && 
                    championship_data.current_race_pos<=current_track.unlock_place&&
                    championship_data.difficulty>=current_track.unlock_difficulty){
            
                    GameSettings.UnlockTrack(current_track.track_id);
                    
                    // Google analytics
                    AndroidGoogleAnalytics.instance.SendEvent(
                        "TrackUnlocked", "TrackUnlocked", "TrackUnlocked", current_track.track_id);
                    UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("TrackUnlocked", new System.Collections.Generic.Dictionary<string, object>() {
                        {"track_id", current_track.track_id}
                    });

                    // Display track unlocked popup
                    UILabel popup_info_label = popup_track_unlocked.transform.Find("Title - label").GetComponent<UILabel>();
                    
                    popup_info_label.text="Congratulations!!! You have unlocked track "+current_track.track_id.ToString()+" in quick race mode";
                    
                    popup_track_unlocked.SetActive(true);
                }
                
                
                // The advance happens after the unlock check, so current_track above still refers
                // to the finished race.
                championship_data.current_race_track++;
            }
                
            // If the index is past the last track, the season is over. Deleting the save makes
            // ShowPlayStage find no championship to continue.
            if (championship_data.current_race_track > menu_championship_tracks.Length -1) {
                ES2.Delete("ChampionshipData");
                navigation_script.ShowChampionshipEndStage();
            } else {
                // The advanced index is saved so that continuing later resumes on the next track.
                championship_data.Save ();

                StartCoroutine (WaitToShowChampionshipStage ());
            }
                
        }

        // If it's quick race mode after a race is finished...
        if (championship_data != null && !championship_data.championship_mode) {
            // After a quick race, current_race_track indexes the quick race track list, not the
            // championship list.
            GameSettings.RememberTrackRecord(menu_quick_race_tracks[championship_data.current_race_track].track_id, 
                                             championship_data.current_track_lap_record);
            
            StartCoroutine (WaitToShowMainStage ());
        }

        // If we started a game from scratch...
        if (championship_data == null) {
            StartCoroutine (WaitToShowMainStage ());
        }

        StartCoroutine (StartMusic ());

        // Initialiazing ads
        AdNetwork.ShowBanner(null, debug_ads_version_label);
    }


    /// <summary>
    /// The short delay lets the scene settle before the stage tween starts.
    /// </summary>
    private System.Collections.IEnumerator WaitToShowMainStage ()
    {
        yield return new WaitForSeconds (0.5f);
        navigation_script.ShowMainStage ();
    }


    private System.Collections.IEnumerator WaitToShowChampionshipStage ()
    {
        yield return new WaitForSeconds (0.5f);
        navigation_script.ShowChampionshipStage ();
    }


    /// <summary>
    /// The music source is enabled only after wait_to_play_music seconds, so music does not start
    /// during scene load.
    /// </summary>
    private System.Collections.IEnumerator StartMusic ()
    {
        yield return new WaitForSeconds (wait_to_play_music);
        gameObject.GetComponent<AudioSource>().enabled = true;
    }


    public void NameInputChange ()
    {
        string name = new_championship_uiinput.text.Trim();

        // The name is trimmed first, so an all-whitespace name keeps the Next button disabled.
        if (name.Length > 0) {
            new_championship_next_button.GetComponent<UIButton>().isEnabled = true;
        } else {
            new_championship_next_button.GetComponent<UIButton>().isEnabled = false;
        }
    }


    // Creating a championship data object
    public void CreateChampionshipDataForNewChampionship ()
    {
        // first of all - clear all pre-registered event handlers
        if (championship_data != null) {
            // Handlers registered on the old data object are cleared before it is replaced, so
            // they do not fire for a stale object.
            championship_data.ClearEvents();
        }

        // now it's safe to create a new one
        new ChampionshipData();

        championship_data.championship_mode = true;
        championship_data.name = new_championship_uiinput.text.Trim();
        championship_data.nationality = nationality_label.text;

        // The difficulty is matched on the centred label's text. Any other text leaves difficulty
        // at the value the constructor gave it.
        string difficulty_text = difficulty_selected.current_closest.gameObject.GetComponent<UILabel>().text;
        if (difficulty_text == "EASY")
            championship_data.difficulty = 0;
        if (difficulty_text == "MEDIUM")
            championship_data.difficulty = 1;
        if (difficulty_text == "HARD")
            championship_data.difficulty = 2;
        // Opponents are generated once per championship and saved with it, so their purchases
        // carry over between races.
        List<Opponent> opponents_list = Opponent.GenerateOponents (championship_data.opponents_count);
        championship_data.opponents_list = opponents_list;

        championship_data.Save ();

        navigation_script.ShowChampionshipStage ();
    }


    // Creating a championship data object
    public void CreateChampionshipDataForQuickRace ()
    {
        // first of all - clear all pre-registered event handlers
        if (championship_data != null) {
            // Handlers registered on the old data object are cleared before it is replaced, so
            // they do not fire for a stale object.
            championship_data.ClearEvents();
        }
        
        // now it's safe to create a new one
        new ChampionshipData();
        
        championship_data.championship_mode = false;
        championship_data.name = "Player";
        championship_data.nationality = "Brasil";
    }


    /// <summary>
    /// Gets the sprite actual size.
    /// </summary>
    /// <returns>
    /// The actual size of sprite in  pixels
    /// </returns>
    /// <param name='sp'>
    /// Sp.
    /// </param>
    /// <param name='bl'>
    /// Bottom left corner left inset in pixels
    /// </param>
    /// <param name='bb'>
    /// Bottom left corner bottom inset in pixels
    /// </param>
    /// <param name='br'>
    /// Top right corner right inset in pixels
    /// </param>
    /// <param name='bt'>
    /// Top right corner top inset in pixels
    /// </param>
    public static Rect GetSpriteActualSize (UISprite sp, 
                                            int bl, 
                                            int bb, 
                                            int br, 
                                            int bt)
    {
        // The sprite's local origin is its centre, so the corners are at ±width/2 and ±height/2,
        // moved inward by the insets. For example, width 400 with bl=br=150 gives local x from -50
        // to 50. Both corners are projected through the camera tagged "ui_camera", and the result
        // is a screen rect with a bottom-left origin.
        Rect rect = new Rect ();
        Vector3 pos3D;

        pos3D.x = -sp.width / 2f + bl;
        pos3D.y = -sp.height / 2f + bb;
        pos3D.z = 0;

        pos3D = sp.transform.TransformPoint (pos3D);
        Camera ui_camera = GameObject.FindGameObjectWithTag ("ui_camera").GetComponent<Camera> ();
        Vector3 pos2D = ui_camera.WorldToScreenPoint (pos3D);

        rect.x = pos2D.x;
        rect.y = pos2D.y;

        pos3D.x = sp.width / 2f - br;
        pos3D.y = sp.height / 2f - bt;
        pos3D.z = 0;
        
        pos3D = sp.transform.TransformPoint (pos3D);
        ui_camera = GameObject.FindGameObjectWithTag ("ui_camera").GetComponent<Camera> ();
        pos2D = ui_camera.WorldToScreenPoint (pos3D);
        
        rect.width = pos2D.x - rect.x;
        rect.height = pos2D.y - rect.y;

        return rect;
    }


    // In main stage: continue championship button clicked
    public void ContinueChampionshipButtonClicked ()
    {
        // first of all - clear all pre-registered event handlers
        if (championship_data != null) {
            championship_data.ClearEvents();
        }

        // Let's get a championship data object
        ChampionshipData current_championship_data = new ChampionshipData();

        // Load fills the passed object and reports success. On failure the player gets the warning
        // popup and goes back to the play stage instead of the championship.
        bool was_loaded = ChampionshipData.Load (current_championship_data);

        if (!was_loaded) {

            popup_warning.SetActive (true);
            popup_warning.GetComponent<UITweener>().PlayForward ();

            navigation_script.ShowPlayStage ();

        } else {
            navigation_script.ShowChampionshipStage ();
        }
    }


    // Subtracting cash from player's account
    public int SubCash (int value)
    {
        // The balance and the label are updated together, and the new balance is returned.
        championship_data.cash -= value;
        cash_panel_label.text = championship_data.cash.ToString();
        return championship_data.cash;
    }


    // Adding cash to player's account
    public int AddCash (int value)
    {
        championship_data.cash += value;
        cash_panel_label.text = championship_data.cash.ToString();    
        return championship_data.cash;
    }


    // Changing paint of 3d model
    public void ChangeCarPaintButtonClicked ()
    {
        // Renderer.materials returns the renderer's own material instances, so changing the
        // texture does not alter the shared material asset.
        Material mat = car_mesh_renderer.materials [0];
        texture_index++;
        // The index wraps around, so with 3 textures it cycles 0, 1, 2, 0.
        // paint_button_sprite_names must be at least as long as car_textures.
        if (texture_index > car_textures.Length - 1) {
            texture_index = 0;
        }

        mat.mainTexture = car_textures [texture_index];
        // The paint is stored by texture name, not by index.
        championship_data.color = car_textures [texture_index].name;
        
        paint_button_sprite.spriteName = paint_button_sprite_names[texture_index];

        paint_button_sprite.gameObject.GetComponent<UIButton> ().normalSprite = paint_button_sprite_names [texture_index];
    }


    // Start a race button clicked
    public void RaceButtonClicked ()
    {
        // Event handlers are cleared before the scene changes, so nothing in the menu is called
        // after it unloads.
        championship_data.ClearEvents ();

        if (championship_data.championship_mode) {

            // In a championship the persistent opponents shop for themselves. In a quick race,
            // fresh opponents are generated for every race.
            ProccessAIStore ();
            
            championship_data.current_track_lap_record = GameSettings.GetLapRecordForTrack (menu_championship_tracks [championship_data.current_race_track].track_id);
            
        } else {
        
            championship_data.current_track_lap_record = GameSettings.GetLapRecordForTrack (menu_quick_race_tracks [championship_data.current_race_track].track_id);

            List<Opponent> opponents_list = Opponent.GenerateOponents (championship_data.opponents_count);
            championship_data.opponents_list = opponents_list;

            // The order matters. Opponents are generated, then upgrades and equipment are
            // assigned, and ammo comes last because it depends on the Installed flags set just
            // before.
            RewriteOpponentsUpgrades ();

            if (championship_data.randomize_ai_equipment) {
                RandomizeAIEquipment ();
            } else {
                RewriteAIEquipment ();
            }

            AddAmmoInQuickRaceMode ();
        }


        // The upper bound of Random.Range(int, int) is exclusive, so every tip can be picked. The
        // tips array must not be empty.
        int tip_index = Random.Range (0, GameSettings.tips.Length);
        GameSettings.current_tip = GameSettings.tips [tip_index];
        UILabel tip_label = loading_splash_object.transform.Find ("background/Label - tip").GetComponent<UILabel>();
        tip_label.text = "Tip: " + GameSettings.current_tip;

        loading_splash_object.SetActive (true);
        surface_object.SetActive (false);

        // sound off - afew seconds of sound level normalization
        AudioListener.volume = 0;

        AdNetwork.HideBanner (null);
        AdNetwork.ShowInterstitial ();

        // race_count is static, so it keeps counting across scene reloads.
        race_count++;

    
        //Google analytics
        if (championship_data.championship_mode) {
            AndroidGoogleAnalytics.instance.SendEvent(
                "LoadLevel", "MainMenu - Championship", menu_championship_tracks [championship_data.current_race_track].scene_name, race_count);
            UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("LoadLevel", new System.Collections.Generic.Dictionary<string, object>() {
                {"mode", "Championship"},
                {"track", menu_championship_tracks [championship_data.current_race_track].scene_name}
            });
        } else {
            AndroidGoogleAnalytics.instance.SendEvent(
                "LoadLevel", "MainMenu - Quick Race", menu_quick_race_tracks [championship_data.current_race_track].scene_name, race_count);
            UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("LoadLevel", new System.Collections.Generic.Dictionary<string, object>() {
                {"mode", "Quick Race"},
                {"track", menu_quick_race_tracks [championship_data.current_race_track].scene_name}
            });
        }

        Application.LoadLevel ((championship_data.championship_mode ? menu_championship_tracks : menu_quick_race_tracks) [championship_data.current_race_track].scene_name);
    }


    // Syncing opponents upgrades to players upgrades
    private void RewriteOpponentsUpgrades ()
    {
        ChampionshipData data = championship_data;

        for (int i = 0; i<data.opponents_list.Count; i++) {

            Opponent opponent = championship_data.opponents_list [i];
            opponent.Active_armor_upgrades = data.Active_armor_upgrades;
            opponent.Engine_upgrades = data.Engine_upgrades;
            opponent.Tires_upgrades = data.Tires_upgrades;
            opponent.Nitro_upgrades = data.Nitro_upgrades;     
        }
    }


    // Randomizing AI equipment so ther will be more challenging
    private void RandomizeAIEquipment ()
    {
        ChampionshipData data = championship_data;

        for (int i = 0; i<data.opponents_list.Count; i++) {
            Opponent opponent = championship_data.opponents_list [i];

            // Gives 0 or 1, so each front launcher is equally likely.
            int random = Random.Range (0, 2);

            // -------- FRONT SLOT --------
            if (random == 0) {
                opponent.Front_equipment_slot = "Has_rocket_luncher";
                opponent.Has_rocket_luncher = true;
                opponent.Installed_rocket_luncher = true;
            }
            if (random == 1) {
                opponent.Front_equipment_slot = "Has_guidance_rocket_luncher";
                opponent.Has_guidance_rocket_luncher = true;
                opponent.Installed_guidance_rocket_luncher = true;
            }

            // Gives 0 to 3, so each of the four back-slot items is equally likely.
            random = Random.Range (0, 4);

            // -------- BACK SLOT --------
            if (random == 0) {
                opponent.Back_equipment_slot = "Has_mine_ejector";
                opponent.Has_mine_ejector = true;
                opponent.Installed_mine_ejector = true;
            }
            if (random == 1) {
                opponent.Back_equipment_slot = "Has_enhanced_mine_ejector";
                opponent.Has_enhanced_mine_ejector = true;
                opponent.Installed_enhanced_mine_ejector = true;
            }
            if (random == 2) {
                opponent.Back_equipment_slot = "Has_timer_mine_ejector";
                opponent.Has_timer_mine_ejector = true;
                opponent.Installed_timer_mine_ejector = true;
            }
            if (random == 3) {
                opponent.Back_equipment_slot = "Has_jump_pneumatics";
                opponent.Has_jump_pneumatics = true;
                opponent.Installed_jump_pneumatics = true;
            }
        }
    }


    // Syncing opponents equipment to players equipment if ai is not suppose to have
    // dirent mines other than player
    private void RewriteAIEquipment ()
    {
        ChampionshipData data = championship_data;

        for (int i = 0; i<data.opponents_list.Count; i++) {

            Opponent opponent = championship_data.opponents_list [i];

            // -------- FRONT SLOT --------
            opponent.Front_equipment_slot = data.Front_equipment_slot;
            opponent.Back_equipment_slot = data.Back_equipment_slot;
            // -------- SYNCHING EQUIPMENT FLAGS --------
            opponent.Has_rocket_luncher = data.Has_rocket_luncher;
            opponent.Has_guidance_rocket_luncher = data.Has_guidance_rocket_luncher;
            opponent.Has_mine_ejector = data.Has_mine_ejector;
            opponent.Has_enhanced_mine_ejector = data.Has_enhanced_mine_ejector;
            opponent.Has_timer_mine_ejector = data.Has_timer_mine_ejector;
            opponent.Has_jump_pneumatics = data.Has_jump_pneumatics;
            opponent.Installed_rocket_luncher = data.Installed_rocket_luncher;
            opponent.Installed_guidance_rocket_luncher = data.Installed_guidance_rocket_luncher;
            opponent.Installed_mine_ejector = data.Installed_mine_ejector;
            opponent.Installed_enhanced_mine_ejector = data.Installed_enhanced_mine_ejector;
            opponent.Installed_timer_mine_ejector = data.Installed_timer_mine_ejector;
            opponent.Installed_jump_pneumatics = data.Installed_jump_pneumatics;
        }
    }


    // Allows opponent buy himself weapons,upgrades etc.
    private void ProccessAIStore ()
    {
        for (int i = 0; i<championship_data.opponents_list.Count; i++) {
            Opponent opponent = championship_data.opponents_list [i];
            opponent.DoShopping ();
        }
    }


    // In quick race ammo
    private void AddAmmoInQuickRaceMode ()
    {
        // Ammo is set to the default count, not added, so each quick race starts from the same
        // amount.
        ChampionshipData data = championship_data;

        if (data.Installed_rocket_luncher) {
            data.Rockets = quick_race_ammo_default_count;
        }
        if (data.Installed_guidance_rocket_luncher) {
            data.Guidance_rockets = quick_race_ammo_default_count;
        }
        if (data.Installed_mine_ejector) {
            data.Mines = quick_race_ammo_default_count;
        }
        if (data.Installed_enhanced_mine_ejector) {
            data.Enhanced_mines = quick_race_ammo_default_count;
        }
        if (data.Installed_timer_mine_ejector) {
            data.Timer_mines = quick_race_ammo_default_count;
        }
        if (data.Installed_jump_pneumatics) {
            data.Pneumatic_jumps = quick_race_ammo_default_count;
        }
        // Nitro has no installed flag; any nitro upgrade is enough to get the ammo.
        if(data.Nitro_upgrades>0)
            data.Nitros = quick_race_ammo_default_count;



        for (int i = 0; i<data.opponents_list.Count; i++) {

            Opponent opponent = championship_data.opponents_list [i];

            if (opponent.Installed_rocket_luncher) {
                opponent.Rockets = quick_race_ammo_default_count;
            }
            if (opponent.Installed_guidance_rocket_luncher) {
                opponent.Guidance_rockets = quick_race_ammo_default_count;
            }
            if (opponent.Installed_mine_ejector) {
                opponent.Mines = quick_race_ammo_default_count;
            }
            if (opponent.Installed_enhanced_mine_ejector) {
                opponent.Enhanced_mines = quick_race_ammo_default_count;
            }
            if (opponent.Installed_timer_mine_ejector) {
                opponent.Timer_mines = quick_race_ammo_default_count;
            }
            if (opponent.Installed_jump_pneumatics) {
                opponent.Pneumatic_jumps = quick_race_ammo_default_count;
            }
            if(opponent.Nitro_upgrades>0)
                opponent.Nitros = quick_race_ammo_default_count;
        }
    }


    public void MusicToggleButtonClicked ()
    {
        if (GameSettings.music_on) {
            GameSettings.music_on = false;
        } else {
            GameSettings.music_on = true;
        }

        GameSettings.SaveSettings ();
        UpdateSettingsAndButtons ();
    }
    
    public void SoundToggleButtonClicked ()
    {
        if (GameSettings.sound_on) {
            GameSettings.sound_on = false;
        } else {
            GameSettings.sound_on = true;
        }
        
        GameSettings.SaveSettings ();
        UpdateSettingsAndButtons ();
    }
    
    public void ControlsButtonToggle ()
    {
        if (GameSettings.control_is_touch) {
            GameSettings.control_is_touch = false;
        } else {
            GameSettings.control_is_touch = true;
        }
        
        GameSettings.SaveSettings ();
        UpdateSettingsAndButtons ();
    }


    private void UpdateSettingsAndButtons ()
    {
        AudioSource music_source = GetComponent<AudioSource> ();

        // Music is started or stopped right away, so toggling the setting takes effect without a
        // reload.
        if (GameSettings.music_on) {
            music_source.Play ();
            music_button_label.text = "Music\nOn";
        } else {
            music_source.Stop ();
            music_button_label.text = "Music\nOff";
        }
        
        if (GameSettings.sound_on) {
            AudioListener.volume = 1.0f;
            sound_button_label.text = "Sound\nOn";
        } else {
            // AudioListener.volume is global, so turning sound off also silences the music.
            AudioListener.volume = 0.0f;
            sound_button_label.text = "Sound\nOff";
        }

        if (GameSettings.control_is_touch) {
            controls_button_label.text = "Controls\nTouch (recommended)";
        } else {
            controls_button_label.text = "Controls\nTilt";
        }
    }


    public void ChampionshipFinished ()
    {
        navigation_script.ShowMainStage ();
    }


    public void BuyGoldButtonClicked ()
    {
        // The shop popup opens only once billing has finished initialising; otherwise an Android
        // message is shown.
        if (!GameBillingManager.isInited) {
            AndroidMessage.Create("Billing", "Billing system unavailable");
            return;
        }
        
        popup_buygold_popup.SetActive(true);
        popup_buygold_popup.GetComponent<UITweener>().PlayForward ();
    }

    public void NoAdButtonClicked ()
    {
        // The no-ads button opens the same gold shop.
        BuyGoldButtonClicked ();
    }


    ////////////////////// SOCIAL FUNCTIONS ////////////////////////////////

    public void ShareEndChampionshipScreen ()
    {        
        UISprite parent_sprite = navigation_script.championship_end_stage.transform.GetChild (0).gameObject.GetComponent<UISprite> ();
        // The 150-pixel left and right insets crop the screenshot to the middle of the standings
        // sprite.
        Rect rect = GetSpriteActualSize (parent_sprite, 150, 0, 150, 0);

        StartCoroutine (ShareTexture (rect));
    }


    IEnumerator ShareTexture (Rect r)
    {
        // google analytics
        AndroidGoogleAnalytics.instance.SendEvent ("Sharing", "End Championschip Stage", "Clicked");

        // unity analytics
        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent ("Sharing", new System.Collections.Generic.Dictionary<string, object>() {
            {"stage", "Championschip End"}
        });

        // The buttons are hidden before capture, so they do not appear in the shared image.
        navigation_script.championship_end_stage.transform.Find ("Background bottom/Button ok").gameObject.SetActive (false);
        navigation_script.championship_end_stage.transform.Find ("Background bottom/Button share").gameObject.SetActive (false);

        // ReadPixels must run after the frame has rendered, or it would read an incomplete buffer,
        // and the hidden buttons would still be visible.
        yield return new WaitForEndOfFrame ();
        
        // RGB24 has no alpha, so the shared image is fully opaque.
        Texture2D tex = new Texture2D (Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height), 
                                       TextureFormat.RGB24, false);
        tex.ReadPixels (new Rect (Mathf.RoundToInt(r.x), Mathf.RoundToInt(r.y), Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height)), 0, 0);
		
		// Apply uploads the read pixels to the texture.
		tex.Apply ();

        // The buttons are restored only after the pixels have been captured.
        navigation_script.championship_end_stage.transform.Find ("Background bottom/Button ok").gameObject.SetActive (true);
        navigation_script.championship_end_stage.transform.Find ("Background bottom/Button share").gameObject.SetActive (true);
        
        AndroidSocialGate.StartShareIntent (GameSettings.share_tite_end_championship_table, GameSettings.share_msg_end_championship_table,
                                            tex, string.Empty);
        // The intent has taken the image, so the texture is released.
        Destroy (tex);

    }


    private void SaveTextureToFile (Texture2D texture)
    {
        byte[] bytes = texture.EncodeToPNG ();
        System.IO.File.WriteAllBytes (Application.dataPath + "/../SavedScreen_end.png", bytes);
    }


    public void DebugConsumeAllProducts ()
    {
        GameBillingManager.DebugConsumeAllProducts ();
    }


    ////////////////////// EVENT HANDLERS ////////////////////////////////


    void BoughtProductsLoaded ()
    {
        Debug.Log ("BoughtProductsLoaded executed");
        AdNetwork.ShowBanner (title_logo, debug_ads_version_label);
        ShowNoAdButton ();
    }


    public void ShowNoAdButton ()
    {
        // The no-ads button stays hidden until purchases are known, so an ads-free buyer never
        // sees it briefly.
        if (GameBillingManager.isAdsFree () || !GameBillingManager.bought_products_loaded) {
            no_ad_button.SetActive (false);
        } else {
            no_ad_button.SetActive (true);
        }
    }


    void AdsWereLocked ()
    {
        // Called when ads become locked, so the banner is removed at once.
        AdNetwork.HideBanner (null);
    }
}
