/*
 * Handles the sol-tagged side with the same combo rule, reading and writing the combo, score and
 * timer of MakasDetector.instance. Hits on either side therefore build one shared combo, and a
 * MakasDetector must already exist.
 */
using UnityEngine;
using System.Collections;

public class MakasDetectorSol : MonoBehaviour {
	
	IEnumerator OnTriggerEnter(Collider col){
		if (col.gameObject.tag== "makas") {

			if(GamePlay.instance.gameSettings.soundEnabled){
				col.gameObject.GetComponent<AudioSource>().Play ();
			}

			if (Mathf.FloorToInt (MakasDetector.instance.timer) <= 3) {
				MakasDetector.instance.combo++;
				MakasDetector.instance.score = 100*MakasDetector.instance.combo;
				
				if(gameObject.tag=="sol"){
					GamePlay.instance.leftText.text = "+"+ MakasDetector.instance.score;
					GamePlay.instance.AddScore(MakasDetector.instance.score);
					// A combo hit here also resets the shared timer, which starts a new 3-second
					// window.
					MakasDetector.instance.timer = 0;
				}
			} else {
				
				// The combo and timer reset even on an object not tagged sol, but only a
				// sol-tagged object adds score.
				if(gameObject.tag=="sol"){
					MakasDetector.instance.score=100;
					GamePlay.instance.leftText.text = "+"+ MakasDetector.instance.score;
					GamePlay.instance.AddScore(MakasDetector.instance.score);
				}
				MakasDetector.instance.timer = 0;
				MakasDetector.instance.combo = 1;
			}
			
			yield return new WaitForSeconds(1);
			
			GamePlay.instance.leftText.text = string.Empty;
		}
	}
}
