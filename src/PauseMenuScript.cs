/*
 * Handles pause-menu buttons by switching the global time scale and audio pause, which each
 * handler that resumes or leaves resets to normal. Continuing re-registers the pause button as the
 * stage's escape button; restarting counts the race, shows an interstitial, logs championship or
 * quick-race analytics, then reloads the current level. The sound and control toggles flip a
 * GameSettings flag, apply it and save at once.
 */
using UnityEngine;
using System.Collections.Generic;


public class PauseMenuScript : MonoBehaviour {

	public void PauseButtonClicked() {
		// A time scale of zero freezes time-scaled movement and physics until a handler sets it
		// back to 1.
		Time.timeScale = 0.0f;
		AudioListener.pause = true;
	}


	public void ContinueButtonClicked() {
		Time.timeScale = 1.0f;
		AudioListener.pause = false;

		// Throws a null reference if the tagged root or its child named Pause button is absent.
		UIButton pause_button = GameObject.FindWithTag("main_ui_root").transform.Find("Pause button").GetComponent<UIButton>();
		EscapeHandler.SetStageEscapeButton(pause_button);
	}

	public void GoToMenuButtonClicked() {
		// Time scale and the audio pause persist across level loads, so they are reset before
		// leaving or the menu would stay frozen and silent.
		Time.timeScale = 1.0f;
		AudioListener.pause = false;
		Application.LoadLevel("menu");
	}


	public void RestartRaceButtonClicked() {
		// Incremented before the analytics calls, so the count sent includes this restart.
		MainMenuControllerScript.race_count += 1;

		AdNetwork.ShowInterstitial();

		if (MainMenuControllerScript.championship_data.championship_mode) {
			// Send google analytics data
			AndroidGoogleAnalytics.instance.SendEvent("LoadLevel", "PauseMenu - Championship", Application.loadedLevelName,
				MainMenuControllerScript.race_count);
			UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("LoadLevel", new Dictionary<string, object>
			{
				{ "mode", "LoadLevel - restart Championship" },
				{ "track", Application.loadedLevelName },
			});
		} else {
			// Send google analytics data
			AndroidGoogleAnalytics.instance.SendEvent("LoadLevel", "PauseMenu - Quick Race", Application.loadedLevelName,
				MainMenuControllerScript.race_count);
			UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("LoadLevel", new Dictionary<string, object>
			{
				{ "mode", "LoadLevel - restart Quick Race" },
				{ "track", Application.loadedLevelName },
			});
		}

		// Reloading the current scene restarts the same track, unpaused.
		Time.timeScale = 1.0f;
		AudioListener.pause = false;
		Application.LoadLevel(Application.loadedLevelName);
	}


	public void SoundOnOffButtonClicked() {
		if (GameSettings.sound_on) {
			// Volume takes effect now; the saved flag keeps the choice.
			AudioListener.volume = 0.0f;
			GameSettings.sound_on = false;
		} else {
			AudioListener.volume = 1.0f;
			GameSettings.sound_on = true;
		}

		GameSettings.SaveSettings();
	}


	public void ToggleControlButtonClicked() {
		if (GameSettings.control_is_touch) {
			GameSettings.control_is_touch = false;
			// Leaving touch control turns the accelerometer on, and the reverse.
			ButtonControlScript.this_script.UseAccelerometer(true);

		} else {
			GameSettings.control_is_touch = true;
			ButtonControlScript.this_script.UseAccelerometer(false);
		}

		GameSettings.SaveSettings();
	}

}
