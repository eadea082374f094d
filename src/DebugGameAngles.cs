/*
 * Tunes CharadesGame's tilt thresholds at runtime. The input fields set the accept and pass angles
 * for accelerometer input, or the pitch threshold for gyro input, and save them to PlayerPrefs.
 * The restore methods reset the values to the Android defaults or reload the saved ones, and each
 * card change logs the rotation and pitch.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugGameAngles : MonoBehaviour
{

    const string ACCEPT_ANGLES = "_DebugGameAnglesAccept";
    const string PASS_ANGLES = "_DebugGameAnglesPass";

    public InputField acceptField;

    public InputField passField;

    public Text accelerometerShowText;

    public CharadesGame game;

    void OnDestroy()
    {
        acceptField = null;
        passField = null;
        // Unsubscribing stops the game from calling back into this destroyed panel.
        game.onCardChange -= Game_onCardChange;
        game = null;
    }

    void Start()
    {
        game.onCardChange += Game_onCardChange;

        if (game.IsGyro())
        { // Gyro
            ((Text)acceptField.placeholder).text = "Gyro values: 0-90";
            ((Text)passField.placeholder).text = "IGNORE THIS FIELD: USING GYROSCOPE INPUT";
        }
    }

    void Game_onCardChange(string value)
    {
		if (null != ScrollingTextArea.instance)
        {
			ScrollingTextArea.instance.Append("Last pass/accept angle: " + DeviceRotation.Get().eulerAngles.ToString(), true);
			ScrollingTextArea.instance.Append("Pitch: " + game.GetPitch(), true);
        }
    }

    public void OnAcceptChange(string value)
    {
        float valFloat = ParseFloat(value);

        if (!game.IsGyro())
        { // Accel
            game.acceptAngles = valFloat;
        }
        else
        { // Gyro
            // In gyro mode the accept field drives cardPitchThreshold, which matches the 0-90
            // placeholder.
            game.cardPitchThreshold = valFloat;
        }

        PlayerPrefsUtil.SetFloat(ACCEPT_ANGLES, valFloat);
    }

    public void OnPassChange(string value)
    {
        if (game.IsGyro())
        { // Gyro, we don't need pass angles
            return;
        }

        float valFloat = ParseFloat(value);
        // The pass angle is typed as a positive number and applied negated, so typing 30 sets
        // passAngles to -30 while PlayerPrefs keeps 30.
        game.passAngles = -valFloat;
        PlayerPrefsUtil.SetFloat(PASS_ANGLES, valFloat);
    }

    public void RestoreDefaultAngles()
    {
        game.passAngles = game.androidPassAngles;
        game.acceptAngles = game.androidAcceptAngles;
        game.cardPitchThreshold = game.defaultCardPitchThreshold;
    }

    public void RestoreSavedAngles()
    {
        game.acceptAngles = PlayerPrefsUtil.GetFloat(ACCEPT_ANGLES, game.acceptAngles);
        // The saved value is positive, so the fallback is negated going in and the result negated
        // coming out. cardPitchThreshold is not reloaded.
        game.passAngles = -PlayerPrefsUtil.GetFloat(PASS_ANGLES, -game.passAngles);

        acceptField.text = game.acceptAngles.ToString();
        passField.text = Mathf.Abs(game.passAngles).ToString();
    }

    public float ParseFloat(string value)
    {
        float result = 0f;
        // Unparseable text gives 0, because TryParse sets the result to 0 when it fails.
        float.TryParse(value, out result);
        return result;
    }

}
