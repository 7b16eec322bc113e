using UnityEngine;

/// <summary>
/// State and on-screen controls of the player's car that CarController drives: speed, steering,
/// the Up/Down/Left/Right buttons, engine pitch and the crash sound.
/// </summary>
public class BaseController : MonoBehaviour
{
    public static BaseController instance;

    [HideInInspector]
    public GamePlay gameplay;

    // speed.z starts at the cruising speed, deccelerated; the traffic loop divides by it.
    public Vector3 speed = new Vector3(0, 0, 25);
    public float deccelerated = 25;
    public float maxSpeed = 40;
    public float minSpeed = 10;
    public float xSpeed = 5;
    public float maxAngle = 10;
    public float rotationSpeed = 5;

    public GameObject steeringWheel;
    public AudioSource crashSound;
    [HideInInspector]
    public Camera mainCam;

    [HideInInspector]
    public ControlButton upButton, downButton, leftButton, rightButton;

    // Time since Up or Down was last held, over which the speed eases back to deccelerated.
    [HideInInspector]
    public float t;
    public float duration = 2;

    [HideInInspector]
    public float lowSoundPitch, normalSoundPitch, highSoundPitch;

    /// <summary>
    /// Finds what a prefab can't hold: the scene's control buttons and the main camera.
    /// </summary>
    public void Init()
    {
        instance = this;
        gameplay = GamePlay.instance;
        upButton = GameObject.Find("Up").GetComponent<ControlButton>();
        downButton = GameObject.Find("Down").GetComponent<ControlButton>();
        leftButton = GameObject.Find("Left").GetComponent<ControlButton>();
        rightButton = GameObject.Find("Right").GetComponent<ControlButton>();
        mainCam = Camera.main;
    }

    /// <summary>
    /// Up and Down change the forward speed and the engine pitch; with steer, Left and Right set the
    /// sideways speed.
    /// </summary>
    public void CheckGUIButtons(bool steer)
    {
        AudioSource engine = GetComponent<AudioSource>();
        if (upButton.isPressed)
        {
            t = 0;
            speed.z = Mathf.Lerp(speed.z, maxSpeed, Time.deltaTime);
            engine.pitch = highSoundPitch;
        }
        else if (downButton.isPressed)
        {
            t = 0;
            speed.z = Mathf.Lerp(speed.z, minSpeed, Time.deltaTime);
            engine.pitch = lowSoundPitch;
        }
        else
        {
            engine.pitch = normalSoundPitch;
        }

        if (steer)
        {
            speed.x = leftButton.isPressed ? -xSpeed : rightButton.isPressed ? xSpeed : 0;
        }
    }

    public void PlayCrashSound()
    {
        if (gameplay.gameSettings.soundEnabled)
        {
            crashSound.Play();
        }
    }
}
