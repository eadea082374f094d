/*
 * Edits the RoundSetting values. Show copies them into the input fields and the dropdown. OnAccept
 * parses them back, keeping the old value for any field that does not parse, then saves and goes
 * back. OnTimerTypeChange shows only the rows that apply to the chosen timer type.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundSettingScreen : UIScreenManager.UIScreen
{
    public InputField roundTimer;
    public InputField cardTimer;
    public InputField scoreAccept;
    public InputField scorePass;
    public InputField timeAccept;
    public InputField timePass;
    public Dropdown timerTypeDropdown;
    
	public override void Show()
    {
        base.Show();

        cardTimer.text = RoundSetting.instance.timePerCard.ToString();
        roundTimer.text = RoundSetting.instance.timePerRound.ToString();
        scoreAccept.text = RoundSetting.instance.acceptScore.ToString();
        scorePass.text = RoundSetting.instance.passScore.ToString();
        timeAccept.text = RoundSetting.instance.timeIncreasePerAccept.ToString();
        timePass.text = RoundSetting.instance.timeLossPerPass.ToString();
        // The dropdown index is cast straight to TimerType, so the option order must match the
        // enum values.
        timerTypeDropdown.value = (int)RoundSetting.instance.timerType;
        timerTypeDropdown.RefreshShownValue();

		// This runs after the dropdown is set, so the visible rows match the loaded timer type.
		OnTimerTypeChange ();
    }

    public void OnAccept()
    {
        RoundSetting.instance.timePerCard = TryParseTextField(cardTimer, RoundSetting.instance.timePerCard);
        RoundSetting.instance.timePerRound = TryParseTextField(roundTimer, RoundSetting.instance.timePerRound);
        RoundSetting.instance.timeIncreasePerAccept = TryParseTextField(timeAccept, RoundSetting.instance.timeIncreasePerAccept);
        RoundSetting.instance.timeLossPerPass = TryParseTextField(timePass, RoundSetting.instance.timeLossPerPass);
        RoundSetting.instance.acceptScore = TryParseTextField(scoreAccept, RoundSetting.instance.acceptScore);
        RoundSetting.instance.passScore = TryParseTextField(scorePass, RoundSetting.instance.passScore);
        // The same index-to-enum cast as in Show, in reverse.
        RoundSetting.instance.timerType = (RoundSetting.TimerType)timerTypeDropdown.value;

        RoundSetting.instance.SaveSettings();
        UIScreenManager.Instance.Back();
    }

    public void OnTimerTypeChange()
    {
		// Each field's parent row is toggled. Type 0 shows round time plus the per-accept and
		// per-pass adjustments, type 1 shows only the per-card time, and type 2 shows all four.
		// Score rows stay visible, and any other value leaves the rows unchanged.
		switch (timerTypeDropdown.value)
		{
		case 0:
			cardTimer.transform.parent.gameObject.SetActive (false);
			roundTimer.transform.parent.gameObject.SetActive (true);
			timeAccept.transform.parent.gameObject.SetActive (true);
			timePass.transform.parent.gameObject.SetActive (true);
			break;
		case 1:
			cardTimer.transform.parent.gameObject.SetActive (true);
			roundTimer.transform.parent.gameObject.SetActive (false);
			timeAccept.transform.parent.gameObject.SetActive (false);
			timePass.transform.parent.gameObject.SetActive (false);
			break;
		case 2:
			cardTimer.transform.parent.gameObject.SetActive (true);
			roundTimer.transform.parent.gameObject.SetActive (true);
			timeAccept.transform.parent.gameObject.SetActive (true);
			timePass.transform.parent.gameObject.SetActive (true);
			break;
		}
    }

    public void OnCancel()
    {
        UIScreenManager.Instance.Back();
    }

    private int TryParseTextField(InputField textField, int defaultValue)
    {
        int res = defaultValue;

        // A failed TryParse sets res to 0, so the default is returned explicitly. "12" gives 12,
        // while "", "abc" or an overflowing "99999999999" keep the old value.
        if(int.TryParse(textField.text, out res))
        {
            return res;
        }
        else
        {
            return defaultValue;
        }
    }
}
