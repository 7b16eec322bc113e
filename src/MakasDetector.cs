/*
 * Scores passes through triggers tagged makas and exposes combo, score and timer to
 * MakasDetectorSol through the static instance. The timer counts seconds since it was last reset.
 * A hit within the window raises the combo; a later hit restarts it at 1.
 */
using UnityEngine;
using System.Collections;

public class MakasDetector : MonoBehaviour {
	
	public static MakasDetector instance;

	[HideInInspector]
	public int combo;

	[HideInInspector]
	public int score;

	public float timer;

	void Awake(){

		instance = this;
	}

	void Start(){
		combo = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
		timer+=Time.deltaTime;
		
	}
	
	IEnumerator OnTriggerEnter(Collider col){

		if (col.gameObject.tag== "makas") {

			if(GamePlay.instance.gameSettings.soundEnabled){
				col.gameObject.GetComponent<AudioSource>().Play ();
			}

		// Flooring keeps the window open up to 3.999 s, so at timer 3.5 with combo 1 the next hit
		// gives +200.
		if (Mathf.FloorToInt (timer) <= 3) {

			combo++;
			score = 100 * combo;
			if(gameObject.tag=="sag"){
				GamePlay.instance.rightText.text = "+" + score;
				GamePlay.instance.AddScore (score);
			}
			} else {

			if(gameObject.tag=="sag"){
				score = 100;
				GamePlay.instance.rightText.text = "+" + score;
				GamePlay.instance.AddScore (score);
			}
			timer = 0;
			combo = 1;

		}

		// After 1 s the label is cleared, even if a newer hit has set it meanwhile.
		yield return new WaitForSeconds (1);

		GamePlay.instance.rightText.text = string.Empty;
		}
	}
}
