/*
 * Settings panel that binds three volume sliders to the sound manager, toggles vibration and opens
 * external pages, logging each button press as a "SettingsButtons" analytics event. OnEnable loads
 * the current volumes into the sliders and records them as start values. OnDisable compares the
 * sliders against those values to report which volumes changed, along with the final volumes and
 * the vibrate flag. With doLockCursor set, the cursor is freed while the panel is enabled and
 * locked again when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SettingsScreen : UITransitionScreen
{
	public Slider sfxSlider;
	public Slider musicSlider;
	public Slider voSlider;

	public string feedbackURL = "https://docs.google.com/forms/d/FEEDBACK_FORM_ID/viewform?usp=send_form";
	public string tosURL = "http://studio.example/terms-of-service/";
	public string privacyURL = "http://studio.example/privacy-policy/";

	private const string ANALYTICS_SETTINGS_BUTTONS = "SettingsButtons";  
	public bool doLockCursor = false;

	/// <summary>
	/// Captured in OnEnable, these are the only baseline for the DidChange flags sent on disable.
	/// </summary>
	private float m_sfxStartValue;
	private float m_musicStartValue;
	private float m_voStartValue;

	public override void Show()
	{
		base.Show();
		TransitionIn();
	}

	void OnEnable()
	{
		if (doLockCursor)
		{
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}
		sfxSlider.value = SoundManager.instance.sfxVolume;
		musicSlider.value= SoundManager.instance.musicVolume;
		voSlider.value = SoundManager.instance.voVolume;
		// Start values are read back from the sliders after assignment, so they hold what the
		// slider stores, clamped to its min and max range.
		m_sfxStartValue = sfxSlider.value;
		m_musicStartValue= musicSlider.value;
		m_voStartValue = voSlider.value;
	}

	void OnDisable()
	{
		if (doLockCursor)
		{
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		// Exact float comparison: a slider moved away and back to exactly its start value counts
		// as unchanged, so a start of 0.5 and an end of 0.5 sends "False".
		eventData.Add("DidChangeMusic",(m_musicStartValue != musicSlider.value).ToString());
		eventData.Add("DidChangeSFX",(m_sfxStartValue != sfxSlider.value).ToString());
		eventData.Add("DidChangeVO",(m_voStartValue != voSlider.value).ToString());
		eventData.Add("SFX",sfxSlider.value.ToString());
		eventData.Add("Music",musicSlider.value.ToString());
		eventData.Add("VO",voSlider.value.ToString());
		eventData.Add("Vibrate",GameCore.instance.doVibrate.ToString());
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
	}

	public void OnPrivacy()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","Privacy");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
		Application.OpenURL(privacyURL);
	}

	public void OnTOS()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","TermsOfService");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
		Application.OpenURL(tosURL);
	}

	/// <summary>
	/// The value argument is ignored and the volume is read from the slider itself, so each handler
	/// only reflects its own slider.
	/// </summary>
	public void OnSFXMove(float value)
	{
		SoundManager.instance.sfxVolume = sfxSlider.value;
	}

	public void OnMusicMove(float value)
	{
		SoundManager.instance.musicVolume = musicSlider.value;
	}

	public void OnVOMove(float value)
	{
		SoundManager.instance.voVolume = voSlider.value;
	}

	public void OnFeedback()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","Feedback");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
		// Opens the feedback screen through the screen manager by its registered name.
		UIScreenManager.Instance.Show("MelveRiaMobile.Review.FeedbackController");
	}

	public void OnCredits()
	{
		 // Credits, restore purchase and help only log the press in this class; no other action
		 // follows here.
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","Credits");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
	}

	public void OnRestorePurchase()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","RestorePurchase");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
	}

	public void OnHelp()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","Help");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
	}

	public void OnQuit()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","Quit");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);
		Application.Quit();
	}

	public void OnVibrateButton()
	{
		 Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData.Add("ButtonPressed","Vibrate");
		AnalyticsManager.instance.TrackEvent(ANALYTICS_SETTINGS_BUTTONS, false, eventData);


		// Flips the shared vibrate flag. OnDisable reports the value it holds when the panel
		// closes.
		GameCore.instance.doVibrate = !GameCore.instance.doVibrate;
	}

	public void Close()
	{
		// Closing asks the screen manager to go back rather than hiding this screen directly.
		UIScreenManager.Instance.Back();
	}
}
