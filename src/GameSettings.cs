/*
 * Reads the stored control type and the sound and music flags in Awake, defaulting to on-screen
 * control with sound and music enabled.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
	public enum ControlType
	{
		OnScreen,
		Accelerometer
	}

	public ControlType controlType;
	public bool soundEnabled = true;
	public bool musicEnabled = true;

    void Awake()
    {
        // A stored 1 or a missing key means OnScreen; any other value selects Accelerometer.
        if (PlayerPrefs.GetInt("control_type", 1) == 1)
        {
            controlType = GameSettings.ControlType.OnScreen;
        }
        else
        {
            controlType = GameSettings.ControlType.Accelerometer;
        }

        soundEnabled = (PlayerPrefs.GetInt("sound_enabled", 1) == 1);
        musicEnabled = (PlayerPrefs.GetInt("music_enabled", 1) == 1);
    }
}
