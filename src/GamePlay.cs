/*
 * Runs the scene of an endless traffic run. Awake publishes the static instance, spawns the player
 * vehicle picked by the stored vehicle index, and builds two ground blocks laid end to end and
 * linked to each other. While the state is Playing, a coroutine spawns rows of traffic cars one
 * block length ahead of the player, at intervals that shrink as forward speed grows. Other scripts
 * add points through AddScore. ShowGameOverWindow swaps panels, turns score into coins and updates
 * the stored best.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GamePlay : MonoBehaviour
{
    public enum GameState
    {
        Playing,
        Paused,
        GameOver,
        Loading
    }

    private const float distanceZ = 25;
    private const float playerY = 0.6f, carY = 0.5f, coinY = 0.4f, magnetY = 0.8f;

    public static GamePlay instance;

    public GameObject groundBlockObject;

    public GameObject[] playerPrefabs;
    public GameObject[] carPrefabs;
    public GameObject coinPrefab;
    public GameObject magnetPrefab;
    private GameObject groundBlockObjectCopy;

    public Transform player;
    private float halfGroundSize;
    public bool hasMagnet;

    private int score;

    public Text scoreLabel,speedLabel;

    public Transform[] lanes = new Transform[4];

    public GameState gameState = GameState.Playing;

    public CanvasGroup ingamePanel, gameoverPanel;

    public GameSettings gameSettings;

    [HideInInspector]
    public bool leftside;
    [HideInInspector]
    public bool rightside;

    public Text leftText;
    public Text rightText;
    public Text scoreResult;
    public Text coinResult;
    public Text f_newBest;

    private float endOffset = 10;
    public float trafficCarsDelay = 50;

    void Awake()
    {
        instance = this;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;

        // Falls back to prefab 0 when no vehicle is stored; the stored index must lie within
        // playerPrefabs.
        GameObject playerObject = Instantiate(playerPrefabs[PlayerPrefs.GetInt("vehicle", 0)]) as GameObject;

        playerObject.transform.position = new Vector3(0, playerY, 0);
        player = playerObject.transform;

        gameSettings = GetComponent<GameSettings>();

    	// The ground is generated before copying, so the copy is instantiated from the already
    	// generated block.
    	groundBlockObject.GetComponent<GroundBlock>().GenerateGround();

        //create second ground block and place it right behind the other one
        groundBlockObjectCopy = Instantiate(groundBlockObject, groundBlockObject.transform.position, groundBlockObject.transform.rotation) as GameObject;
        // An offset of the renderer's full z length places the copy one block length ahead of the
        // original.
        groundBlockObjectCopy.transform.position = groundBlockObject.transform.position + new Vector3(0, 0, groundBlockObject.GetComponent<Renderer>().bounds.size.z);

        groundBlockObject.GetComponent<GroundBlock>().otherBlock = groundBlockObjectCopy.transform;
        groundBlockObjectCopy.GetComponent<GroundBlock>().otherBlock = groundBlockObject.transform;

        //generate environment objects
        groundBlockObject.GetComponent<GroundBlock>().CreateEnvironment();
        groundBlockObjectCopy.GetComponent<GroundBlock>().CreateEnvironment();

        // Doubled later, this gives a full block length, the distance ahead at which traffic rows
        // spawn.
        halfGroundSize = groundBlockObject.GetComponent<Renderer>().bounds.size.z / 2;
    }

    void Start()
    {
        // Started by name so that StopCoroutine with the same string in SetPaused can stop it.
        StartCoroutine("GenerateTrafficObjects");
    }

    void Update()
    {
        // The displayed figure is speed.z times 3, floored; speed.z 20 shows "60 Kmh".
        speedLabel.text = Mathf.FloorToInt(BaseController.instance.speed.z * 3).ToString() + " Kmh";
    }

    public void SetPaused(bool paused)
    {
        if(paused)
        {
            gameState = GameState.Paused;

            StopCoroutine("GenerateTrafficObjects");

			if (gameSettings.soundEnabled)
            {
				player.GetComponent<AudioSource>().Pause();
			}

			if (gameSettings.musicEnabled)
            {
				FindObjectOfType<MusicManager>().GetComponent<AudioSource>().Pause();
			}
        }
        else
        {
            gameState = GameState.Playing;

            StartCoroutine("GenerateTrafficObjects");

            if (gameSettings.soundEnabled)
            {
                player.GetComponent<AudioSource>().Play();
            }

			if (gameSettings.musicEnabled)
            {
				FindObjectOfType<MusicManager>().GetComponent<AudioSource>().Play();
			}
        }
    }

    IEnumerator GenerateTrafficObjects()
    {
        // The loop exits once the state leaves Playing, and unpausing starts a fresh coroutine.
        while(gameState == GameState.Playing)
        {
            // The delay is inversely proportional to forward speed: with trafficCarsDelay 50,
            // speed.z 25 waits 2 s and speed.z 50 waits 1 s.
            float sec = trafficCarsDelay/player.GetComponent<BaseController>().speed.z;
            yield return new WaitForSeconds(sec);
            AddTrafficObjects(player.transform.position.z + halfGroundSize*2);
        }
    }

    private void AddTrafficObjects(float zPos)
    {
        int amount = 0;
        for (int i = 0; i < lanes.Length; i++)
        {   
            // Each lane is a coin flip, but once lanes.Length-1 cars are placed the rest stay
            // empty, so with 4 lanes a row holds at most 3 cars.
            bool carInLane = Random.Range(0, 2) == 1;
            if (carInLane && amount < lanes.Length-1)
            {
                amount++;
                
                // Cars are scattered up to 7.5 units either side of zPos, so a row is staggered.
                float off = -7.5f + Random.Range(0f, 15f);
                Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)],
                            new Vector3(lanes[i].transform.position.x, carY, zPos + off),
                            Quaternion.identity);
            }
        }
    }

    void SetBest()
    {
        // When no best has been stored, the score becomes the best without showing "New Best".
        if (!PlayerPrefs.HasKey("Best"))
        {
            PlayerPrefs.SetInt("Best", score);
            f_newBest.text = string.Empty;
            SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", score);
        }
        else
        {
            // The <= comparison means tying the best also shows "New Best" and submits the score
            // again.
            if (PlayerPrefs.GetInt("Best") <= score)
            {
                PlayerPrefs.SetInt("Best", score);
                f_newBest.text = "New Best";
                SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById("YOUR_LEADERBOARD_ID", score);
            }
            else
            {
                f_newBest.text = string.Empty;
            }
        }
    }


    public void AddScore(int s)
    {
        score += s;
        scoreLabel.text = score.ToString();
    }

    public void ShowGameOverWindow()
    {
        ingamePanel.alpha = 0;
        ingamePanel.blocksRaycasts = false;
        scoreResult.text = score.ToString();
        // Coins use integer division, so a score of 1250 gives 12, and the same amount is added to
        // the stored Coin total.
        coinResult.text = (score / 100).ToString();

        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") + score / 100);

        gameoverPanel.alpha = 1;
        gameoverPanel.blocksRaycasts = true;

        SetBest();
    }

    public void RestartGame()
    {
        // Reloads the scene that is currently open.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void ExitGame()
    {
        Application.LoadLevel(0);
    }

    void OnApplicationPause()
    {
        PlayerPrefs.SetInt("AtTheBegin", 1);
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("AtTheBegin", 1);
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            PlayerPrefs.SetInt("AtTheBegin", 0);
        }
    }
}
