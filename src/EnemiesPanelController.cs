using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Counter and icons for the remaining enemies. Instance is only set once Start has run.
/// </summary>
public class EnemiesPanelController : MonoBehaviour {
	
	public GameObject[] enemyIcons; // the icons of the remaining enemies
	public int remainingEnemies; // the number of remaining enemies 
	public const int MAX_ENEMIES = 30; // the maximum number of enemies
	public Text numberOfRemainingText; // the text that is showing number of remaining enemies

	public static EnemiesPanelController Instance; // static instance of the class

	public NetworkView networkView; // network view of the class


	// Use this for initialization
	void Start () {
		Instance = this; // set the instance as current class
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void RenderListOfEnemies() {
		if (NetworkManager.isMultiplayer) { // if the game is in online mode
			// Sends the count so every peer renders the same number.
			networkView.RPC ("RenderListOfEnemiesRPC", RPCMode.All, remainingEnemies);
		} else {
			RenderListOfEnemiesRPC(remainingEnemies);
		}
	}

	[RPC]
	public void RenderListOfEnemiesRPC(int remaining) { // render the remaining enemies (initial rendering)
		// Only enables icons, and never more than 20.
		for (int i = 0; i < remaining && i < 20 /* not higher that 20 otherwise it will generate exceptions*/; i++) {
			enemyIcons [i].GetComponent<Image> ().enabled = true; // render the remaining enemies in game pannel
		}
	}

	public void ReduceAnEnemy() { // reducts the enemy counter by 1
		// Decremented only on the caller. Peers receive the absolute count, so they all show the
		// caller's value.
		remainingEnemies = remainingEnemies - 1;
		if (NetworkManager.isMultiplayer) { // if the game is in online mode
			networkView.RPC ("ReduceAnEnemyRPC", RPCMode.All, remainingEnemies);
		} else {
			ReduceAnEnemyRPC (remainingEnemies);
		}
	}

	[RPC]
	public void ReduceAnEnemyRPC(int remaining){// reduce an enemy in client,server and hosts games
		numberOfRemainingText.text = remaining.ToString(); // render the remaining ones in remaining text
		try {
			// The text always updates, but the icons change only below 20. With 12 remaining,
			// icons 0 to 11 show and the rest hide.
			if (remaining < 20) {
				for(int i = 0; i < remaining && i < 20; i++){ // go though each remaining
					enemyIcons [i].GetComponent<Image> ().enabled = true; // make them visible for the panel
				}
				for(int i = remaining; i < enemyIcons.Length; i++){
					enemyIcons [i].GetComponent<Image> ().enabled = false; // remove the remaining ones from the panel
				}
				enemyIcons [remaining].GetComponent<Image> ().enabled = false; // the icon at the remaining index must also be removed from list
			}
		} catch(Exception e){
			Debug.Log (e.ToString()); // show the exceptions :)
		}
	}
}
