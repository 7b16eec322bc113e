/*
 * Drives the player car from either tilt or on-screen input, using speed, steering and audio
 * fields inherited from BaseController. Update sets the sideways part of speed and eases the car,
 * steering wheel and camera rotations toward target angles. FixedUpdate moves the Rigidbody by
 * speed and eases forward speed toward a decelerated value while neither pedal is held. A
 * collision with an object tagged Car ends the run. A counter kept in PlayerPrefs, raised each
 * time Start runs, decides whether an interstitial ad is shown at that moment.
 */
using UnityEngine;

public class CarController : BaseController
{
    /// <summary>
    /// Holds GameCount modulo 5, fixed once in Start; a crash shows the interstitial only when it
    /// is 0, which happens when the count is 5, 10, 15 and so on.
    /// </summary>
    private float remainder;

    private void Start()
    {
        Init();        
        Admob_Init();
        AdFrequency();
        if (gameplay.gameSettings.soundEnabled)
        {
            GetComponent<AudioSource>().Play();
        }
        // Pitches are offsets from the AudioSource's configured pitch: a pitch of 1 gives low 0.6,
        // normal 1 and high 1.5.
        lowSoundPitch = GetComponent<AudioSource>().pitch - 0.4f;
        normalSoundPitch = GetComponent<AudioSource>().pitch;
        highSoundPitch = GetComponent<AudioSource>().pitch + 0.5f;
            
    }

    private void AdFrequency()
    {
        // The first run stores 1, and every later Start adds 1, so the value counts Start calls
        // across sessions.
        if(PlayerPrefs.HasKey("GameCount") == false)
        {
            PlayerPrefs.SetInt("GameCount", 1);
        }
        else
        {
            PlayerPrefs.SetInt("GameCount", PlayerPrefs.GetInt("GameCount") + 1);
        }
        // The integer remainder is stored as a float, so a count of 10 gives 0 and a count of 7
        // gives 2.
        remainder = PlayerPrefs.GetInt("GameCount") % 5;
        Debug.Log("Remainder is :" + remainder.ToString());
    }

    private void Admob_Init()
    {  
        SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
        // The interstitial is requested in Start so that the crash branch can show it later in the
        // run.
        SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
    }

    private void Update()
    {
        // Steering input is ignored outside Playing, so pause, game over and loading all freeze
        // the rotations.
        if(gameplay.gameState != GamePlay.GameState.Playing)
        {
            return;
        }

		//for accelerometer control
		if ( gameplay.gameSettings.controlType == GameSettings.ControlType.Accelerometer )
		{
			// Tilt bands: under 0.1 steers not at all, then a quarter, half and full xSpeed. A
			// tilt of exactly 0.1 takes the half band; 1.0 or above matches no band and keeps the
			// previous sideways speed.
			float accelX = Mathf.Abs(Input.acceleration.x);
			if (accelX < 0.1f) {
				speed = new Vector3(0, 0, speed.z);
			} else if (0.1f < accelX && accelX < 0.2f) {
				speed = new Vector3(xSpeed/4*Mathf.Sign(Input.acceleration.x), 0, speed.z);
			} else if (accelX < 0.8f) {
				speed = new Vector3(xSpeed/2*Mathf.Sign(Input.acceleration.x), 0, speed.z);
			} else if (accelX < 1.0f) {
				speed = new Vector3(xSpeed*Mathf.Sign(Input.acceleration.x), 0, speed.z);
			}

			// Targets scale with the signed tilt: at tilt 0.5 the car yaw target is maxAngle, the
			// wheel roll is -20*maxAngle and the camera yaw is 3*maxAngle at a fixed 16-degree
			// pitch. Each Slerp closes a fraction deltaTime*rotationSpeed of the remaining gap per
			// frame.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 2*maxAngle*Input.acceleration.x, 0), Time.deltaTime*rotationSpeed);
			steeringWheel.transform.rotation = Quaternion.Slerp(steeringWheel.transform.rotation, Quaternion.Euler(0, 0, -40*maxAngle*Input.acceleration.x), Time.deltaTime*rotationSpeed);
			mainCam.transform.rotation = Quaternion.Slerp(mainCam.transform.rotation, Quaternion.Euler(16, 6* maxAngle * Input.acceleration.x, 0), Time.deltaTime * rotationSpeed);
			CheckGUIButtons(false);
		}
		else if ( gameplay.gameSettings.controlType == GameSettings.ControlType.OnScreen )
		{
			ChangeCarRotation();
			CheckGUIButtons(true);
		}
	}

	/// <summary>
	/// Picks targets from the sign of speed.x alone: positive turns to +maxAngle with the wheel at
	/// -90, negative mirrors both, and zero eases everything back to straight. The camera uses a
	/// fixed rate of 3 instead of rotationSpeed.
	/// </summary>
	private void ChangeCarRotation()
    {
		if (speed.x > 0)
        {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, maxAngle, 0), Time.deltaTime*rotationSpeed);
            steeringWheel.transform.rotation = Quaternion.Slerp(steeringWheel.transform.rotation, Quaternion.Euler(0, 0, -90), Time.deltaTime*rotationSpeed);
			mainCam.transform.rotation = Quaternion.Slerp(mainCam.transform.rotation, Quaternion.Euler(16, -0.5f, 0), Time.deltaTime * 3);
        }
		else if (speed.x < 0)
        {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, -maxAngle, 0), Time.deltaTime*rotationSpeed);
			steeringWheel.transform.rotation = Quaternion.Slerp(steeringWheel.transform.rotation, Quaternion.Euler(0, 0, 90), Time.deltaTime*rotationSpeed);
			mainCam.transform.rotation = Quaternion.Slerp(mainCam.transform.rotation, Quaternion.Euler(16, 0.5f, 0), Time.deltaTime * 3);
		}
		else
        {
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime*rotationSpeed);
			steeringWheel.transform.rotation = Quaternion.Lerp(steeringWheel.transform.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime*rotationSpeed);
			mainCam.transform.rotation = Quaternion.Lerp(mainCam.transform.rotation, Quaternion.Euler(16, 0, 0), Time.deltaTime * 3);
		}
	}

    /// <summary>
    /// Position only changes while Playing, but the deceleration below runs in every state.
    /// </summary>
    private void FixedUpdate()
    {
		//change car movement
		if (gameplay.gameState == GamePlay.GameState.Playing)
        {
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + speed*Time.deltaTime);
		}

        //deccelerate movement
		if (!upButton.isPressed && !downButton.isPressed)
        {
			t += Time.deltaTime;
	    	// While no pedal is held, t grows and each step moves speed.z by the fraction
	    	// t/duration of its remaining gap to deccelerated; once t reaches duration it lands
	    	// exactly on that value. Vertical speed is zeroed here too.
	    	speed = new Vector3(speed.x, 0, Mathf.Lerp(speed.z, deccelerated, t / duration));
		}
	}

    private void OnCollisionEnter(Collision collision)
    {
            
        // Only the first crash is handled, because the state is set to GameOver below, so the
        // window and the ad check run once per run.
        if( gameplay.gameState == GamePlay.GameState.GameOver )
        {
            return;
        }

        if ( collision.gameObject.tag == "Car" )
        {
            // Clearing constraints on both bodies lets the torque below spin them freely.
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            collision.rigidbody.constraints = RigidbodyConstraints.None;

            // Torque scales with forward speed, so speed.z 20 gives 20000. Each car spins along
            // its own normalized velocity, in opposite senses, and a body at rest gets no spin.
            float torque = speed.z * 1000;

            GetComponent<Rigidbody>().AddTorque(GetComponent<Rigidbody>().velocity.normalized * torque, ForceMode.VelocityChange);
            collision.rigidbody.AddTorque(-collision.rigidbody.velocity.normalized * torque, ForceMode.VelocityChange);

            Camera.main.GetComponent<Animation>().Play("CameraShake");
            GetComponent<AudioSource>().Stop();
            PlayCrashSound();

            gameplay.gameState = GamePlay.GameState.GameOver;
            gameplay.ShowGameOverWindow();

            if(remainder == 0)
            {
                SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
            }
        }
    }
}
