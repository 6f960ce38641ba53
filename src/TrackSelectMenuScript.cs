/*
 * Drives the track selection screen for both championship and quick race, writing choices into the
 * shared MainMenuControllerScript.championship_data. OnEnable plays the UI and camera tweens
 * forward, spawns one scaled copy of the chosen track under surface and fills the labels, and
 * OnDisable destroys that copy. TweenBackPosition reverses only the camera tweens. In quick race
 * mode the left and right buttons cycle through menu_quick_race_tracks, swapping the copy and
 * refreshing the labels, the lock overlay and the title each time. The other handlers cycle
 * difficulty, laps and opponents, or copy NGUI toggle choices into the equipment and upgrade
 * fields of championship data.
 */
using System;
using UnityEngine;

public class TrackSelectMenuScript : MonoBehaviour
{
    private void OnEnable()
    {
        // These UI tweens play forward on every enable, but TweenBackPosition later reverses only
        // the three camera tweens, not these.
        this.back_button.GetComponent<UITweener>().PlayForward();
        this.next_button.GetComponent<UITweener>().PlayForward();
        this.bottom_menu.GetComponent<UITweener>().PlayForward();
        this.camera_tween_position.enabled = true;
        // camera_tween_position.to is the camera's target here and is reused below as the anchor
        // point where the track copy is placed.
        this.camera_tween_position.PlayForward();
        this.camera_tween_rotation.enabled = true;
        this.camera_tween_rotation.PlayForward();
        this.camera_tween_local_position.enabled = true;
        this.camera_tween_local_position.PlayForward();
        if (!this.quick_race_mode)
        {
            // Championship mode shows the track at current_race_track and leaves that index
            // unchanged; the race lap count is taken from the track's own value.
            MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_championship_tracks[MainMenuControllerScript.championship_data.current_race_track];
            // Instantiate makes a copy, so the menu track in the controller's array is not moved
            // or scaled. Only the copy is destroyed later, in OnDisable or when browsing.
            GameObject track_copy = (GameObject)UnityEngine.Object.Instantiate(menuTrackScript.gameObject, menuTrackScript.gameObject.transform.position, Quaternion.identity);
            // Uniform scale on all three axes, by default 0.0774.
            track_copy.transform.localScale = new Vector3(this.track_scale, this.track_scale, this.track_scale);
            // The parent is set before localPosition so that the next line's position is read
            // relative to surface.
            track_copy.transform.parent = this.surface;
            // Example: with to = (0,10,0) and the source track at (5,0,2), the copy sits at local
            // (5,10,2) under surface.
            track_copy.transform.localPosition = this.camera_tween_position.to + menuTrackScript.transform.position;
            this.current_menu_track = track_copy.GetComponent<MenuTrackScript>();
            // The copy feeds the labels. lap_count_label is the championship label, while quick
            // race writes lap_count_button_label instead.
            this.track_lenght_label.text = this.current_menu_track.track_lenght.ToString() + " km";
            this.FillBestLapLabel(GameSettings.GetLapRecordForTrack(this.current_menu_track.track_id));
            this.lap_count_label.text = this.current_menu_track.lap_count.ToString();
            // Instantiate copies the component's field values, so the source and the copy hold the
            // same lap_count here.
            MainMenuControllerScript.championship_data.current_race_lap_count = menuTrackScript.lap_count;
        }
        else
        {
            // Quick race always restarts on the first track. The browse index is not kept between
            // openings of this menu, and the race track follows it.
            this.quick_race_track_index = 0;
            MainMenuControllerScript.championship_data.current_race_track = this.quick_race_track_index;
            MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_quick_race_tracks[0];
            GameObject track_copy = (GameObject)UnityEngine.Object.Instantiate(menuTrackScript.gameObject, menuTrackScript.gameObject.transform.position, Quaternion.identity);
            track_copy.transform.localScale = new Vector3(this.track_scale, this.track_scale, this.track_scale);
            track_copy.transform.parent = this.surface;
            track_copy.transform.localPosition = this.camera_tween_position.to + menuTrackScript.transform.position;
            this.current_menu_track = track_copy.GetComponent<MenuTrackScript>();
            this.lap_count_button_label.text = menuTrackScript.lap_count.ToString();
            MainMenuControllerScript.championship_data.current_race_lap_count = menuTrackScript.lap_count;
            // Quick race opens at 7 opponents, the top of the 0 to 7 cycle in
            // OpponentsButtonClicked.
            MainMenuControllerScript.championship_data.opponents_count = 7;
            this.opponent_count_button_label.text = MainMenuControllerScript.championship_data.opponents_count.ToString();
            this.FillBestLapLabel(GameSettings.GetLapRecordForTrack(this.current_menu_track.track_id));
            this.track_lenght_label.text = this.current_menu_track.track_lenght.ToString() + " km";
            // Difficulty starts from whatever championship data already holds, so
            // difficulty_colors must have an entry for that value.
            this.quick_race_difficulty = MainMenuControllerScript.championship_data.difficulty;
            this.UpdateDifficultyButton();
            // Lock state is checked only in quick race; the championship branch never calls
            // UpdateLockedTrack.
            this.UpdateLockedTrack();
        }
        this.UpdateTitleLabel();
    }

    private void UpdateTitleLabel()
    {
        if (this.quick_race_mode)
        {
            MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_quick_race_tracks[this.quick_race_track_index];
            // Example: track_id 3 gives the title "QUICK RACE - TRACK 3".
            this.title_label.text = "QUICK RACE - TRACK " + menuTrackScript.track_id;
        }
        else
        {
            MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_championship_tracks[MainMenuControllerScript.championship_data.current_race_track];
            this.title_label.text = "TRACK " + menuTrackScript.track_id;
        }
    }

    private void OnDisable()
    {
        // The null check covers a disable that happens before any copy has been spawned.
        if (this.current_menu_track != null)
        {
            UnityEngine.Object.Destroy(this.current_menu_track.gameObject);
        }
    }

    /// <summary>
    /// Reverses the camera back toward its tween start values, and leaves the UI tweens and the
    /// track copy as they are.
    /// </summary>
    public void TweenBackPosition()
    {
        this.camera_tween_position.PlayReverse();
        this.camera_tween_rotation.PlayReverse();
        this.camera_tween_local_position.PlayReverse();
    }

    public void SelectTrackLeftButtonClicked()
    {
        // The index wraps around. With 4 quick race tracks, pressing left at index 0 goes to index
        // 3.
        if (this.quick_race_track_index > 0)
        {
            this.quick_race_track_index--;
        }
        else
        {
            this.quick_race_track_index = MainMenuControllerScript.this_script.menu_quick_race_tracks.Length - 1;
        }
        // The old copy must be destroyed before current_menu_track is overwritten, or it would
        // stay in the scene with no reference. This relies on OnEnable having spawned a copy
        // first.
        UnityEngine.Object.Destroy(this.current_menu_track.gameObject);
        MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_quick_race_tracks[this.quick_race_track_index];
        GameObject track_copy = (GameObject)UnityEngine.Object.Instantiate(menuTrackScript.gameObject, menuTrackScript.gameObject.transform.position, Quaternion.identity);
        track_copy.transform.localScale = new Vector3(this.track_scale, this.track_scale, this.track_scale);
        track_copy.transform.parent = this.surface;
        track_copy.transform.localPosition = this.camera_tween_position.to + menuTrackScript.transform.position;
        this.current_menu_track = track_copy.GetComponent<MenuTrackScript>();
        // The browsed index is written straight into current_race_track, so the race starts on the
        // track being shown.
        MainMenuControllerScript.championship_data.current_race_track = this.quick_race_track_index;
        // Choosing a track resets the lap count to that track's default, which discards any change
        // made with LapsButtonClicked.
        this.lap_count_button_label.text = menuTrackScript.lap_count.ToString();
        MainMenuControllerScript.championship_data.current_race_lap_count = menuTrackScript.lap_count;
        this.track_lenght_label.text = this.current_menu_track.track_lenght.ToString() + " km";
        this.FillBestLapLabel(GameSettings.GetLapRecordForTrack(this.current_menu_track.track_id));
        this.UpdateLockedTrack();
        this.UpdateTitleLabel();
    }

    public void SelectTrackRightButtonClicked()
    {
        // Mirror of the left handler, for example 3 wraps to 0 with 4 tracks. Apart from the index
        // step the body repeats the left handler line for line, so any change must be made in
        // both.
        if (this.quick_race_track_index < MainMenuControllerScript.this_script.menu_quick_race_tracks.Length - 1)
        {
            this.quick_race_track_index++;
        }
        else
        {
            this.quick_race_track_index = 0;
        }
        UnityEngine.Object.Destroy(this.current_menu_track.gameObject);
        MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_quick_race_tracks[this.quick_race_track_index];
        GameObject track_copy = (GameObject)UnityEngine.Object.Instantiate(menuTrackScript.gameObject, menuTrackScript.gameObject.transform.position, Quaternion.identity);
        track_copy.transform.localScale = new Vector3(this.track_scale, this.track_scale, this.track_scale);
        track_copy.transform.parent = this.surface;
        track_copy.transform.localPosition = this.camera_tween_position.to + menuTrackScript.transform.position;
        this.current_menu_track = track_copy.GetComponent<MenuTrackScript>();
        MainMenuControllerScript.championship_data.current_race_track = this.quick_race_track_index;
        this.lap_count_button_label.text = menuTrackScript.lap_count.ToString();
        MainMenuControllerScript.championship_data.current_race_lap_count = menuTrackScript.lap_count;
        this.track_lenght_label.text = this.current_menu_track.track_lenght.ToString() + " km";
        this.FillBestLapLabel(GameSettings.GetLapRecordForTrack(this.current_menu_track.track_id));
        this.UpdateLockedTrack();
        this.UpdateTitleLabel();
    }

    private void FillBestLapLabel(float best_lap_time)
    {
        // Exactly 1000 prints a dash; any other time is printed as minutes:seconds with two
        // decimals.
        if (best_lap_time != 1000f)
        {
            int minutes = Mathf.FloorToInt(best_lap_time / 60f);
            // Example: 65.25 gives minutes 1 and seconds 5.25. This formats as "5.25", is padded
            // below to "05.25", and the label reads 1:05.25.
            float seconds = best_lap_time - minutes * 60;
            // "n2" keeps two decimals, so 75.5 gives seconds 15.5, the string "15.50" and the
            // label 1:15.50.
            string seconds_string = seconds.ToString("n2");
            if (seconds < 10f)
            {
                seconds_string = "0" + seconds_string;
            }
            this.best_lap_label.text = minutes + ":" + seconds_string;
        }
        else
        {
            this.best_lap_label.text = "-";
        }
    }

    public void DifficultyButtonClicked()
    {
        // Cycles 0, 1, 2, 0 and writes straight into championship data, so the choice carries into
        // the race.
        if (this.quick_race_difficulty == 2)
        {
            this.quick_race_difficulty = 0;
        }
        else
        {
            this.quick_race_difficulty++;
        }
        MainMenuControllerScript.championship_data.difficulty = this.quick_race_difficulty;
        this.UpdateDifficultyButton();
    }

    private void UpdateDifficultyButton()
    {
        // difficulty_colors is indexed by difficulty, so it needs at least three entries.
        this.quick_race_difficulty_button.GetComponent<UIButton>().defaultColor = this.difficulty_colors[this.quick_race_difficulty];
        this.quick_race_difficulty_button.GetComponent<UIButton>().hover = this.difficulty_colors[this.quick_race_difficulty];
        Color color = this.difficulty_colors[this.quick_race_difficulty];
        // The pressed state uses the same colour at half alpha.
        color.a = 0.5f;
        this.quick_race_difficulty_button.GetComponent<UIButton>().pressed = color;
        switch (this.quick_race_difficulty)
        {
            case 0:
                // The button's first child must carry the UILabel that shows the difficulty name.
                this.quick_race_difficulty_button.transform.GetChild(0).GetComponent<UILabel>().text = "Easy";
                break;
            case 1:
                this.quick_race_difficulty_button.transform.GetChild(0).GetComponent<UILabel>().text = "Medium";
                break;
            case 2:
                this.quick_race_difficulty_button.transform.GetChild(0).GetComponent<UILabel>().text = "Hard";
                break;
        }
    }

    public void LapsButtonClicked()
    {
        // Counts up to GameSettings.max_lap_count_in_qr_mode and then wraps to 2. With a max of 5
        // the sequence is 3, 4, 5, 2.
        if (MainMenuControllerScript.championship_data.current_race_lap_count == GameSettings.max_lap_count_in_qr_mode)
        {
            MainMenuControllerScript.championship_data.current_race_lap_count = 2;
        }
        else
        {
            MainMenuControllerScript.championship_data.current_race_lap_count++;
        }
        this.lap_count_button_label.text = MainMenuControllerScript.championship_data.current_race_lap_count.ToString();
    }

    public void OpponentsButtonClicked()
    {
        // Cycles from 0 to 7 and wraps back to 0, so a race with no opponents can be chosen.
        if (MainMenuControllerScript.championship_data.opponents_count == 7)
        {
            MainMenuControllerScript.championship_data.opponents_count = 0;
        }
        else
        {
            MainMenuControllerScript.championship_data.opponents_count++;
        }
        this.opponent_count_button_label.text = MainMenuControllerScript.championship_data.opponents_count.ToString();
    }

    public void EquipmentSelectButtonClicked()
    {
        // The popup holds the equipment toggles that the handlers below read.
        this.SelectEquipmentPopup.SetActive(true);
    }

    public void PopupOkButtonClicked()
    {
        this.SelectEquipmentPopup.SetActive(false);
    }

    public void EngineUpgradeChanged()
    {
        // NGUI toggle group 1 holds the engine choices. Object names MK1 to MK4 become levels 1 to
        // 4, no active toggle means level 0, and any other name leaves the level unchanged.
        UIToggle activeToggle = UIToggle.GetActiveToggle(1);
        if (activeToggle != null)
        {
            switch (activeToggle.name)
            {
                case "MK1":
                    MainMenuControllerScript.championship_data.Engine_upgrades = 1;
                    break;
                case "MK2":
                    MainMenuControllerScript.championship_data.Engine_upgrades = 2;
                    break;
                case "MK3":
                    MainMenuControllerScript.championship_data.Engine_upgrades = 3;
                    break;
                case "MK4":
                    MainMenuControllerScript.championship_data.Engine_upgrades = 4;
                    break;
            }
        }
        else
        {
            MainMenuControllerScript.championship_data.Engine_upgrades = 0;
        }
    }

    public void TiresUpgradeChanged()
    {
        // Same mapping as the engine handler, read from toggle group 2.
        UIToggle activeToggle = UIToggle.GetActiveToggle(2);
        if (activeToggle != null)
        {
            switch (activeToggle.name)
            {
                case "MK1":
                    MainMenuControllerScript.championship_data.Tires_upgrades = 1;
                    break;
                case "MK2":
                    MainMenuControllerScript.championship_data.Tires_upgrades = 2;
                    break;
                case "MK3":
                    MainMenuControllerScript.championship_data.Tires_upgrades = 3;
                    break;
                case "MK4":
                    MainMenuControllerScript.championship_data.Tires_upgrades = 4;
                    break;
            }
        }
        else
        {
            MainMenuControllerScript.championship_data.Tires_upgrades = 0;
        }
    }

    public void NitroUpgradeChanged()
    {
        // Same mapping, read from toggle group 3.
        UIToggle activeToggle = UIToggle.GetActiveToggle(3);
        if (activeToggle != null)
        {
            switch (activeToggle.name)
            {
                case "MK1":
                    MainMenuControllerScript.championship_data.Nitro_upgrades = 1;
                    break;
                case "MK2":
                    MainMenuControllerScript.championship_data.Nitro_upgrades = 2;
                    break;
                case "MK3":
                    MainMenuControllerScript.championship_data.Nitro_upgrades = 3;
                    break;
                case "MK4":
                    MainMenuControllerScript.championship_data.Nitro_upgrades = 4;
                    break;
            }
        }
        else
        {
            MainMenuControllerScript.championship_data.Nitro_upgrades = 0;
        }
    }

    public void ShieldUpgradeChanged()
    {
        // Same mapping from toggle group 4, but the result goes into Active_armor_upgrades.
        UIToggle activeToggle = UIToggle.GetActiveToggle(4);
        if (activeToggle != null)
        {
            switch (activeToggle.name)
            {
                case "MK1":
                    MainMenuControllerScript.championship_data.Active_armor_upgrades = 1;
                    break;
                case "MK2":
                    MainMenuControllerScript.championship_data.Active_armor_upgrades = 2;
                    break;
                case "MK3":
                    MainMenuControllerScript.championship_data.Active_armor_upgrades = 3;
                    break;
                case "MK4":
                    MainMenuControllerScript.championship_data.Active_armor_upgrades = 4;
                    break;
            }
        }
        else
        {
            MainMenuControllerScript.championship_data.Active_armor_upgrades = 0;
        }
    }

    public void FrontEquipmentChanged()
    {
        // All launcher flags are cleared first, so at most one front weapon ends up set.
        MainMenuControllerScript.championship_data.Installed_rocket_luncher = false;
        MainMenuControllerScript.championship_data.Installed_guidance_rocket_luncher = false;
        MainMenuControllerScript.championship_data.Has_rocket_luncher = false;
        MainMenuControllerScript.championship_data.Has_guidance_rocket_luncher = false;
        UIToggle activeToggle = UIToggle.GetActiveToggle(5);
        if (activeToggle != null)
        {
            switch (activeToggle.name)
            {
                case "rocket_luncher":
                    MainMenuControllerScript.championship_data.Has_rocket_luncher = true;
                    // Front_equipment_slot stores, as text, the name of the Has_ flag that was
                    // just set.
                    MainMenuControllerScript.championship_data.Front_equipment_slot = "Has_rocket_luncher";
                    MainMenuControllerScript.championship_data.Installed_rocket_luncher = true;
                    break;
                case "guidance_rocket_luncher":
                    MainMenuControllerScript.championship_data.Has_guidance_rocket_luncher = true;
                    MainMenuControllerScript.championship_data.Front_equipment_slot = "Has_guidance_rocket_luncher";
                    MainMenuControllerScript.championship_data.Installed_guidance_rocket_luncher = true;
                    break;
            }
        }
        else
        {
            // No active toggle leaves the slot empty and every launcher flag false.
            MainMenuControllerScript.championship_data.Front_equipment_slot = string.Empty;
        }
    }

    public void BackEquipmentChanged()
    {
        // All four back flags of each kind are cleared first, so at most one back item ends up
        // set.
        MainMenuControllerScript.championship_data.Installed_mine_ejector = false;
        MainMenuControllerScript.championship_data.Installed_enhanced_mine_ejector = false;
        MainMenuControllerScript.championship_data.Installed_jump_pneumatics = false;
        MainMenuControllerScript.championship_data.Installed_timer_mine_ejector = false;
        MainMenuControllerScript.championship_data.Has_mine_ejector = false;
        MainMenuControllerScript.championship_data.Has_enhanced_mine_ejector = false;
        MainMenuControllerScript.championship_data.Has_jump_pneumatics = false;
        MainMenuControllerScript.championship_data.Has_timer_mine_ejector = false;
        UIToggle activeToggle = UIToggle.GetActiveToggle(6);
        if (activeToggle != null)
        {
            switch (activeToggle.name)
            {
                // Toggle names differ from the field names: each mine_dropper toggle maps to the
                // matching mine_ejector fields, and pneumatic_jump_installation maps to
                // jump_pneumatics.
                case "mine_dropper":
                    MainMenuControllerScript.championship_data.Has_mine_ejector = true;
                    MainMenuControllerScript.championship_data.Back_equipment_slot = "Has_mine_ejector";
                    MainMenuControllerScript.championship_data.Installed_mine_ejector = true;
                    break;
                case "enhanced_mine_dropper":
                    MainMenuControllerScript.championship_data.Has_enhanced_mine_ejector = true;
                    MainMenuControllerScript.championship_data.Back_equipment_slot = "Has_enhanced_mine_ejector";
                    MainMenuControllerScript.championship_data.Installed_enhanced_mine_ejector = true;
                    break;
                case "timer_mine_dropper":
                    MainMenuControllerScript.championship_data.Has_timer_mine_ejector = true;
                    MainMenuControllerScript.championship_data.Back_equipment_slot = "Has_timer_mine_ejector";
                    MainMenuControllerScript.championship_data.Installed_timer_mine_ejector = true;
                    break;
                case "pneumatic_jump_installation":
                    MainMenuControllerScript.championship_data.Has_jump_pneumatics = true;
                    MainMenuControllerScript.championship_data.Back_equipment_slot = "Has_jump_pneumatics";
                    MainMenuControllerScript.championship_data.Installed_jump_pneumatics = true;
                    break;
            }
        }
        else
        {
            MainMenuControllerScript.championship_data.Back_equipment_slot = string.Empty;
        }
    }

    public void RandomizeAIEquipmentCheckboxChanged()
    {
        // Copies the checkbox state into championship data on each change.
        MainMenuControllerScript.championship_data.randomize_ai_equipment = this.ai_randomize_checkbox.value;
    }

    /// <summary>
    /// Reads only menu_quick_race_tracks through quick_race_track_index, so it applies to quick
    /// race mode alone.
    /// </summary>
    private void UpdateLockedTrack()
    {
        MenuTrackScript menuTrackScript = MainMenuControllerScript.this_script.menu_quick_race_tracks[this.quick_race_track_index];
        // A track marked is_locked is still playable once its track_id appears anywhere in
        // GameSettings.unlocked_tracks; one match in the full scan is enough.
        if (menuTrackScript.is_locked)
        {
            bool is_unlocked = false;
            for (int i = 0; i < GameSettings.unlocked_tracks.Count; i++)
            {
                if (GameSettings.unlocked_tracks[i] == menuTrackScript.track_id)
                {
                    is_unlocked = true;
                }
            }
            if (!is_unlocked)
            {
                // lock_background needs a child named Label that carries a UILabel.
                UILabel lock_label = this.lock_background.transform.Find("Label").GetComponent<UILabel>();
                string difficulty_name = string.Empty;
                // unlock_difficulty 0, 1 and 2 give easy, medium and hard; any other value leaves
                // the name empty.
                int unlock_difficulty = menuTrackScript.unlock_difficulty;
                if (unlock_difficulty != 0)
                {
                    if (unlock_difficulty != 1)
                    {
                        if (unlock_difficulty == 2)
                        {
                            difficulty_name = "hard";
                        }
                    }
                    else
                    {
                        difficulty_name = "medium";
                    }
                }
                else
                {
                    difficulty_name = "easy";
                }
                // unlock_place is zero-based. A value of 0 asks for a win, and for example 2 asks
                // for at least 3rd position in the text.
                if (menuTrackScript.unlock_place > 0)
                {
                    lock_label.text = "Finish the race in Championship mode (difficulty: " + difficulty_name + ") on this race track at least on " + (menuTrackScript.unlock_place + 1) + " position to unlock it";
                }
                else
                {
                    lock_label.text = "Win the race in Championship mode (difficulty: " + difficulty_name + ") on this race track to unlock it";
                }
                // A locked track disables the race button and shows the overlay. Both other
                // branches restore them, so the overlay does not stay up when browsing to an open
                // track.
                this.race_button.isEnabled = false;
                this.lock_background.SetActive(true);
            }
            else
            {
                this.race_button.isEnabled = true;
                this.lock_background.SetActive(false);
            }
        }
        else
        {
            this.race_button.isEnabled = true;
            this.lock_background.SetActive(false);
        }
    }

    public GameObject back_button;

    public GameObject next_button;

    public GameObject bottom_menu;

    public UILabel title_label;

    /// <summary>
    /// Its to value also serves as the anchor for the spawned track copy.
    /// </summary>
    public TweenPosition camera_tween_position;

    public TweenRotation camera_tween_rotation;

    public TweenPosition camera_tween_local_position;

    public Transform surface;

    public UILabel track_lenght_label;

    public UILabel best_lap_label;

    public UILabel lap_count_label;

    public bool quick_race_mode;

    public GameObject quick_race_difficulty_button;

    public float track_scale = 0.0774f;

    /// <summary>
    /// Index into menu_quick_race_tracks, kept between 0 and Length-1 by the browse buttons.
    /// </summary>
    private int quick_race_track_index;

    /// <summary>
    /// 0 is easy, 1 medium and 2 hard; the value also indexes difficulty_colors.
    /// </summary>
    private int quick_race_difficulty;

    /// <summary>
    /// The single spawned track copy. It is destroyed on disable and replaced on each browse.
    /// </summary>
    private MenuTrackScript current_menu_track;

    public Color[] difficulty_colors;

    /// <summary>
    /// Quick race lap label; lap_count_label is the one used by championship mode.
    /// </summary>
    public UILabel lap_count_button_label;

    public UILabel opponent_count_button_label;

    public GameObject SelectEquipmentPopup;

    public UIToggle ai_randomize_checkbox;

    public UIButton race_button;

    public GameObject lock_background;
}
