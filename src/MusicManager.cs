/*
 * Plays background music when it is enabled. Unless stopOnGameOver is set, it keeps a single copy
 * alive across scene loads, destroys later duplicates, and removes itself when scene 0 loads. With
 * stopOnGameOver set it stays in its scene and stops its audio once the game is over.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public bool stopOnGameOver = false;

	private static MusicManager instance = null;
	public static MusicManager Instance
	{	
		get { return instance; }
	}

	private GamePlay gameplay;

	void Awake()
    {
		gameplay = FindObjectOfType<GamePlay>();
	}

	void Start()
    {
		if (!stopOnGameOver)
        {
			if (instance != null && instance != this)
            {
				// The early return keeps a duplicate from starting its audio before it is
				// destroyed.
				Destroy(gameObject);
				return;
			}
			else
            {
				instance = this;
			}

			DontDestroyOnLoad (gameObject);
        }

		if (gameplay.gameSettings.musicEnabled)
			GetComponent<AudioSource>().Play ();
	}

    void OnLevelWasLoaded(int level)
    {
    	if(level == 0)
        {
            Destroy(gameObject);
        }
    }

	void Update()
    {
		if (stopOnGameOver)
        {
			if ((gameplay.gameState == GamePlay.GameState.GameOver) && GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop ();
		}
	}
}
