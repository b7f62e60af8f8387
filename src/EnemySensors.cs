using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;

/// <summary>
/// One sensor per side of the tank. Only the sensor facing currentDirection reacts, so obstacles
/// beside or behind the tank are ignored.
/// </summary>
public class EnemySensors : MonoBehaviour {
	
	public EnemyController enemyController; // the first parent of holder of all these 4 sensors..
	public MoveDirection sensorType; // The sensor's position

	private int triggerCount = 0;
	// Use this for initialization
	void Start () {
		
	}

	void OnTriggerEnter2D(Collider2D other){
		if (sensorType != enemyController.currentDirection) {
			return;
		}
		if(other.gameObject.tag == "Env" || other.gameObject.tag == "Enemy"){
			// Skips the tank's own collider.
			if(other.gameObject.tag == "Enemy" && other.gameObject.GetInstanceID() == enemyController.gameObject.GetInstanceID()){
				return;
			}
			// Resetting the count restarts the 50-step retry interval in OnTriggerStay2D.
			triggerCount = 0;
			// Other Env objects do not turn the tank.
			if(other.gameObject.GetComponent<SideWall>() != null || other.gameObject.GetComponent<LavaController>() != null || other.gameObject.GetComponent<ConcereteController>() != null || other.gameObject.tag == "Enemy"){
				colidedWithWall (enemyController.currentDirection);
			}
		}
	}

	void OnTriggerStay2D(Collider2D other){
		if (sensorType != enemyController.currentDirection) {
			return;
		}
		if(other.gameObject.tag == "Env" || other.gameObject.tag == "Enemy"){
			if(other.gameObject.tag == "Enemy" && other.gameObject.GetInstanceID() == enemyController.gameObject.GetInstanceID()){ // ignore the enemy's own body
				return;
			}
			// Counted after the filters, once per other collider per physics step. Retries the turn
			// on every 50th stay so a blocked tank does not stay stuck. At a 0.02 s fixed step with
			// one collider, that is about once a second.
			triggerCount++;
			if(triggerCount % 50 != 0){
				return;
			}
			if(other.gameObject.GetComponent<SideWall>() != null || other.gameObject.GetComponent<LavaController>() != null || other.gameObject.GetComponent<ConcereteController>() != null || other.gameObject.tag == "Enemy"){
				colidedWithWall (enemyController.currentDirection);
			}
		}
	}

	/// <summary>
	/// Int Range excludes the max. Down picks left, right or up. Left picks right, up or down.
	/// Right picks up or down, then left 1 in 3 times. Up picks left or right, then down 1 in 3
	/// times. The blocked direction is never picked.
	/// </summary>
	void colidedWithWall(MoveDirection direction){
		int randomDirection = 0;
		if (direction == MoveDirection.Down) {
			randomDirection = UnityEngine.Random.Range (0, 3);
		} else if (direction == MoveDirection.Left) {
			randomDirection = UnityEngine.Random.Range (1, 4);
		} else if (direction == MoveDirection.Right) {
			randomDirection = UnityEngine.Random.Range (2,4);
			if (UnityEngine.Random.Range (0, 3) == 0) {
				randomDirection = 0; // sometimes turn left
			}
		} else if (direction == MoveDirection.Up) {
			randomDirection = UnityEngine.Random.Range (0,2);
			if (UnityEngine.Random.Range (1, 4) == 3) {
				randomDirection = 3; // make it a bit dowm 
			}
		}
		if (randomDirection == 0) {
			// Passing true makes directionAI wait an extra second before its next random turn.
			enemyController.MoveLeft (true);
		} else if (randomDirection == 1) {
			enemyController.MoveRight (true);
		} else if (randomDirection == 2) {
			enemyController.MoveUp (true);
		} else if (randomDirection == 3) {
			enemyController.MoveDown (true);
		}
	}
}
