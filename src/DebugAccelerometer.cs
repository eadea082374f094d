using UnityEngine;
using UnityEngine.UI;

public class DebugAccelerometer : MonoBehaviour
{

    public Text text;
    public CharadesGame game;

    void Start()
    {
        if (null == text)
            text = GetComponent<Text>();

        if (null == game)
            game = FindObjectOfType<CharadesGame>();
    }

    void Update()
    {
        if (null != text)
        {
#if !UNITY_EDITOR
            text.text = "Pitch: " + game.GetPitch() + "\n deviceRotation.euler: " + DeviceRotation.Get().eulerAngles.ToString(); 
#endif
        }
    }
}
