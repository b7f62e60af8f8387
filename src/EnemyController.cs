using System; // basic system types
using System.Collections; // for coroutines
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Enemy tank behaviour. In multiplayer only the server runs the AI and the movement; clients
/// interpolate positions received in OnSerializeNetworkView.
/// </summary>
public class EnemyController : MonoBehaviour {

	/// <summary>
	/// Freeze length in seconds used by stopEnemy.
	/// </summary>
	public const float STOP_TIME = 10.0f; // the time that the enemy will stop:)

	public const float DIRECTION_EXPLICITELY_CHANGED_TIME = 1.0f; // When the enemy is explicitly changing the direction, this value will stop the enmey for this amount 


	/// <summary>
	/// Bounds in seconds for the random pause before each shot. The float Random.Range can return
	/// either bound.
	/// </summary>
	public float minDelayBetweenShots = 1;
	public float maxDelayBetweenShots = 4;

	public float speed = 0.04f; // movement speed of the enemy

	public const int SCORE_ENEMY_HIT = 10; // used to calculate the score of player when hitting an enemy 

	public GameObject bullet; // enemy's bullets fire animation
	public GameObject explosion; // explode animation

	public Transform bulletPosition; // where the bullet of the enmey comes from

	public MoveDirection moveDirection = MoveDirection.Down; // the direction of current move that the enemy should do
	public MoveDirection currentDirection = MoveDirection.Down;  // current direction of enemy.

	public bool hasPerk; // does the enemy has a perk image in its head and a perk item in its body?

	public GameObject perkHolder; // the holder of the perk in the enemies head.

	public PerkTypes perkType = PerkTypes.None; // the overall perk type of the enemy is this property
	public int gotHitTimes; // how much does it need to be hit to finally die :)
	public bool isStoped = false; // is it stoped now?


	private GameObject newExplosion; // to instantiated the explosion objects

	public bool isNetworkGenerated = false; // the game object is generated via network or from inside script.
 
	public int maxHitTimes = 1; // You should hit this amount of bullets to destroy this tank

	public int chanceOfcomingDown = 5; // This is the percentage of coming down by the enemy while going to change direction.. 

	private bool directionExplicityChanged = false; // When the enemy is explicitly changing the direction, this value will stop the enmey for this amount 

	public PlayerController playerController;

	public NetworkView networkView;

	private float lastSynchronizationTime = 0f; // last time do we synced the data
	private float syncDelay = 0f; // last sync delay
	private float syncTime = 0f; // sync time
	private Vector3 syncStartPosition = Vector3.zero; // the last position
	private Vector3 syncEndPosition = Vector3.zero; // the new position
	private float syncTimeDelay = 0f; // the last sync time delay 

	public bool isYelloStrongEnemy; // just in case we have the yellow strong enemy and we want to fire twice :)))
	private object enemyLock = new object(); // standard lock for controlling race conditions

	// Use this for initialization
	void Start () {

		// Setting start and end to the current position keeps client interpolation still until the
		// first packet arrives.
		syncStartPosition = transform.position; // set the start position syncronization as current position
		syncEndPosition = transform.position; // set the end position of syncronization as the current position

		playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		// Clients start no coroutines. Direction and shooting come from the server, and Fire
		// reaches clients by RPC.
		if (NetworkManager.isMultiplayer && !Network.isServer) { // if the multiplayer is on and this is a client
			return; // the decisions are made on server side and not client side
		}
		// Start the AI ASAP's 
		MoveDown (false);
		AI (); // the ai of enemy
	}
		
	private void AI(){
		StartCoroutine (directionAI ()); // Fires enemy AI for changeing direction
		StartCoroutine (shootingAI ()); // Also controls the shooting ai of the enemy
	}

	// Does the enemy has a perk?

	public void thankHasPerk(PerkTypes perkType){
		if (NetworkManager.isMultiplayer) {
			// RPCMode.All includes the sender, so the caller also sets its own perk through the
			// RPC.
			networkView.RPC ("thankHasPerkRPC", RPCMode.All, (int)perkType);
		} else {
			thankHasPerkRPC((int)perkType);
		}
	}

	[RPC]
	public void thankHasPerkRPC(int perkTypeInt){
		// The enum travels as an int, so PerkTypes must keep the same order on every peer.
		PerkTypes perkType = (PerkTypes)perkTypeInt;
		this.hasPerk = true;
		this.perkHolder.SetActive (true);
		this.perkType = perkType;
	}
	
	// stop the enemy
	public void stopEnemy(){
		// Each call starts its own timer. Only the last timer still running clears isStoped, so
		// a second call extends a freeze.
		StartCoroutine (stopEnemyIEnum ());
	}

	int freezesRunning = 0;

	IEnumerator stopEnemyIEnum(){
		freezesRunning++;
		isStoped = true; 
        yield return new WaitForSeconds(STOP_TIME);
        if (--freezesRunning == 0) {
            isStoped = false;
        }
 
	}

	/// <summary>
	/// Waits 1 to 3 s, then waits for any freeze to end, then picks a random direction.
	/// </summary>
	IEnumerator directionAI(){
		lock (enemyLock) {
 
			while (true) {

                float directionDelay = UnityEngine.Random.Range(1.0f, 3.0f);
				yield return new WaitForSeconds (directionDelay);

                yield return new WaitUntil(() => !isStoped);
                
				// After a sensor-forced turn, waits one more second before a random turn can
				// replace it. Clearing the flag lets the Move methods turn again.
				if(directionExplicityChanged){
					yield return new WaitForSeconds (DIRECTION_EXPLICITELY_CHANGED_TIME);
					directionExplicityChanged = false;
				}

				// Int Range excludes the max. With chanceOfcomingDown 5 the roll is 0..4, so left,
				// right and up each get 1 in 5 and down gets 2 in 5.
				int randomDirection = UnityEngine.Random.Range (0, chanceOfcomingDown);
				if (randomDirection == 0) {
					MoveLeft (false);
				} else if (randomDirection == 1) {
					MoveRight (false);
				} else if (randomDirection == 2) {
					MoveUp (false);
				} else {
					MoveDown (false);
				}

			}

		}
	}

	IEnumerator shootingAI(){
		while (true) {
 
			float shootingDelay = UnityEngine.Random.Range (minDelayBetweenShots, maxDelayBetweenShots);
			yield return new WaitForSeconds (shootingDelay);

            yield return new WaitUntil(() => !isStoped);
            
			// RPCMode.All makes the server fire too; clients fire only through this RPC.
			if (NetworkManager.isMultiplayer) {
				networkView.RPC ("Fire", RPCMode.All);
			} else {
				Fire ();
			}
		}
	}

	void FixedUpdate(){
		if (NetworkManager.isMultiplayer && !Network.isServer) { // if the multiplayer is on and this is a client
			return; // the decisions are made on server side and not client side
		}
		if(isStoped){
			return;
		}
		// Every branch moves along local -Y, so the heading comes from the Z rotation set by the
		// Move methods. MoveDirection.None matches no branch, so StopMoving halts the tank.
		if (moveDirection == MoveDirection.Right) {
			transform.Translate (-Vector3.up * speed);
		} else if(moveDirection == MoveDirection.Left) {
			transform.Translate (-Vector3.up * speed);
		}else if(moveDirection == MoveDirection.Up) {
			transform.Translate (-Vector3.up * speed);
		}else if(moveDirection == MoveDirection.Down) {
			transform.Translate (-Vector3.up * speed);
		}
	}

	public void gotHit(){
		// Score rises on every hit, not only on the killing one.
		playerController.score = playerController.score + SCORE_ENEMY_HIT;
		gotHitTimes++;
		// Exact equality means the kill runs once, when the count reaches maxHitTimes.
		if (gotHitTimes == maxHitTimes) {
			// Kills made while the enemy is frozen are counted before the object goes away.
			if (isStoped) {
				PlayerController.killedFrozenEnemy++;
			}
			enemyKilled ();
		}
	}

	public void enemyKilled(){
		if (NetworkManager.isMultiplayer) { // if the multiplayer is on
			// Other peers get false and only show the effects. The killing peer runs it with true,
			// so only that peer spawns network perks and destroys the object.
			networkView.RPC ("enemyKilledRPC", RPCMode.Others, false); // let's call this method for the other people in the lobby
			enemyKilledRPC (true);
		} else {
			enemyKilledRPC (false);
		}
	}

	[RPC]
	public void enemyKilledRPC(bool isThisClient = false){
		Sounds.Instance.playExplosion (); // play explode sound
		EnemiesFactory.Instance.EnemyKilled (); // decrement enemies remaining
		playerController.gameObject.GetComponent<ScoreParticle>().CreateScoreParticle (transform.position); // create score particles

		// create the explode animation
		newExplosion = Instantiate(explosion);
		newExplosion.transform.position = transform.position; // set the position

		// if has perk create the perk
		if (hasPerk) {
			
			GameObject perk = null; // default value
			if (NetworkManager.isMultiplayer) { // if this is the network multiplayer
				if (isThisClient) { // if this client
					if (perkType == PerkTypes.Grenade) {
						perk = (GameObject)Network.Instantiate (playerController.prekGrenade, 
						                                        bulletPosition.position, Quaternion.identity, 0); // create network perk
					} else  if (perkType == PerkTypes.Heart){
						perk = (GameObject)Network.Instantiate (playerController.perkHeart, 
						                                        bulletPosition.position, Quaternion.identity, 0); // create network perk
					}else  if (perkType == PerkTypes.Shield){
						perk = (GameObject)Network.Instantiate (playerController.perkShield, 
						                                        bulletPosition.position, Quaternion.identity, 0); // create network perk
					}else  if (perkType == PerkTypes.Time){
						perk = (GameObject)Network.Instantiate (playerController.perkTime, 
						                                        bulletPosition.position, Quaternion.identity, 0); // create network perk
					}
				}
			} else {
				if (perkType == PerkTypes.Grenade) {
					perk = Instantiate (playerController.prekGrenade); // create single player perk
				} else  if (perkType == PerkTypes.Heart){
					perk = Instantiate (playerController.perkHeart); // create single player perk
				} else  if (perkType == PerkTypes.Shield){
					perk = Instantiate (playerController.perkShield); // create single player perk
				} else  if (perkType == PerkTypes.Time){
					perk = Instantiate (playerController.perkTime); // create single player perk
				}
				perk.transform.position = bulletPosition.position; // create the perk
			}
		}
		if (NetworkManager.isMultiplayer) { // if the multiplayer is on
			if (isThisClient) {
				// Network.Destroy is used for network-spawned enemies; locally made ones use
				// Destroy.
				if (isNetworkGenerated) {
					// Drops buffered RPCs for this view before the object is destroyed across the
					// network.
					Network.RemoveRPCs (networkView.viewID); // removes all previous rpcs
					Network.Destroy (gameObject); // destroy network object from exisitence
				} else {
					Destroy (gameObject); // destroy local game object (if not networked game object)
				}
			}
		} else {
			Destroy (gameObject); // destroy local game object (if not networked game object)
		}
	}

	// Move direction methods

	public void MoveLeft(bool explicitlyChanged = false){ // move left method
		// Returns only when both the current and the desired direction are already Left. After
		// StopMoving sets None, this call turns the tank and starts it again.
		if (currentDirection == MoveDirection.Left && moveDirection == MoveDirection.Left) { // if already moving in left 
			return;
		}

		lock (enemyLock) { // lock the object while in enemy context
			// While a sensor-forced turn is pending, every other turn is ignored until directionAI
			// clears the flag.
			if (!directionExplicityChanged) { // if direction not explicitly changed
				// Angles must match fireABullet: Down 0, Left -90, Right 90, Up 180. The 0.01 s
				// tween makes the turn nearly instant.
				LeanTween.rotateZ (gameObject, -90, 0.01f); // rotate the enemy as the same way as expected
				currentDirection = moveDirection = MoveDirection.Left; // change the current dirction and desired direction
			}
			if (explicitlyChanged) {
				directionExplicityChanged = explicitlyChanged; // set direction explicity changed to true
			}
		}
	}

	public void MoveRight(bool explicitlyChanged = false){ // same as move left method
		if (currentDirection == MoveDirection.Right && moveDirection == MoveDirection.Right) {
			return;
		}
		lock (enemyLock) {
			if (!directionExplicityChanged) {
				LeanTween.rotateZ (gameObject, 90, 0.01f);
				currentDirection = moveDirection = MoveDirection.Right;
			}
			if (explicitlyChanged) {
				directionExplicityChanged = explicitlyChanged;
			}
		}
	}

	public void MoveUp(bool explicitlyChanged = false){ // same as move left method
		if (currentDirection == MoveDirection.Up && moveDirection == MoveDirection.Up) {
			return;
		}
		lock (enemyLock) {
			if (!directionExplicityChanged) {
				LeanTween.rotateZ (gameObject, 180, 0.01f);
				currentDirection = moveDirection = MoveDirection.Up;
			}
			if (explicitlyChanged) {
				directionExplicityChanged = explicitlyChanged;
			}
		}
	}

	public void MoveDown(bool explicitlyChanged = false){ // same as move left method
		if (currentDirection == MoveDirection.Down && moveDirection == MoveDirection.Down) {
			return;
		}
		lock (enemyLock) {
			if (!directionExplicityChanged) {
				LeanTween.rotateZ (gameObject, 0, 0.01f);
				currentDirection = moveDirection = MoveDirection.Down;
			}
			if (explicitlyChanged) {
				directionExplicityChanged = explicitlyChanged;
			}
		}
	}
	 
	public void StopMoving(){ // Stop moving :)))
		moveDirection = MoveDirection.None;
	}

	// multiplayer synchronization of the enemy

	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		if (!NetworkManager.isMultiplayer) { // if the game is not multiplayer mode
			return; // do not do sync
		}
		// Always send transform (depending on reliability of the network view)
		Vector3 syncPosition = Vector3.zero;
		// Reads must follow the writes in the same order: position, rotation, current direction,
		// then move direction.
		if (stream.isWriting) {
			syncPosition = transform.position;
			stream.Serialize (ref syncPosition);
		} else {
			stream.Serialize (ref syncPosition);
			syncTime = 0f;
			// syncDelay is the gap between packets and becomes the Lerp length in SyncedMovement.
			syncDelay = Time.time - lastSynchronizationTime;
			lastSynchronizationTime = Time.time;
			// Interpolation restarts from where the enemy is now, so a new packet does not snap it
			// back.
			syncStartPosition = transform.position;
			syncEndPosition = syncPosition;
		}

		// Now sync the rotation and the directions

		Quaternion syncRotation = Quaternion.identity;
		if (stream.isWriting) {
			syncRotation = transform.localRotation;
			stream.Serialize (ref syncRotation);
		}else {
			stream.Serialize (ref syncRotation);
			transform.localRotation = syncRotation;
		}

		// Directions cross the network as ints, so MoveDirection must keep the same order on all
		// peers.
		int currentDirectionInt = (int)MoveDirection.None;
		if (stream.isWriting) {
			currentDirectionInt = (int)currentDirection;
			stream.Serialize (ref currentDirectionInt);
		}else {
			stream.Serialize (ref currentDirectionInt);
			currentDirection = (MoveDirection)currentDirectionInt;
		}

		int moveDirectionInt = (int)MoveDirection.None;
		if (stream.isWriting) {
			moveDirectionInt = (int)moveDirection;
			stream.Serialize (ref moveDirectionInt);
		}else {
			stream.Serialize (ref moveDirectionInt);
			moveDirection = (MoveDirection)moveDirectionInt;
		}
	}

	void Update(){
		if (NetworkManager.isMultiplayer && !Network.isServer) { // if the multiplayer is on and this is a client
			SyncedMovement (); // sync the enmey's movement with other peers
		}
	}

	private void SyncedMovement()
	{
		syncTime += Time.deltaTime; // calculate the new sync delay
		// A start at the world origin is treated as unset, so the enemy jumps straight to the
		// received position.
		if (syncStartPosition == Vector3.zero) {
			syncStartPosition = syncEndPosition;
		}
		// Lerp clamps t to 0..1. With packets 0.1 s apart, the enemy is halfway 0.05 s after a
		// packet and holds at the end after 0.1 s.
		transform.position = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay); // do the sync and make sure that the all unsynced items get moved 
	}

	[RPC]
	public void Fire() { // fires the enemy bullets.
		StartCoroutine (FireIEnum()); // fire enemies bullets and controls enemy's bullet animations.
	}

	public IEnumerator FireIEnum() { // fires the enemy bullets
		yield return new WaitForSeconds(0.0f); // wait for 0.0 seconds
		// The yellow strong enemy fires two bullets 0.3 s apart. The second bullet uses the
		// heading at that moment.
		if(isYelloStrongEnemy){ // if it's the yello strong enemy 
			fireABullet (); // fire first bullet
			yield return new WaitForSeconds(0.3f); // pause for bullet's ellapsed time .. then fire second bullet
		}
		fireABullet (); // fire last bullet
	}

	private void fireABullet(){ // this method paretn method for all fires of the enemy
		GameObject newBullet;
		newBullet = Instantiate(bullet);
		newBullet.transform.position = bulletPosition.position;
		float dir = 0;
		// Up and any other value aim at 180.
		if (currentDirection == MoveDirection.Down) {
			dir = 0;
		} else if(currentDirection == MoveDirection.Left) {
			dir = -90;
		}else if(currentDirection == MoveDirection.Right) {
			dir = 90;
		}else {
			dir = 180;
		}
		newBullet.transform.rotation = Quaternion.Euler (0, 0, dir);
		newBullet.GetComponent<BulletController>().shooter = CharacterType.enemy; // the entity that's should get damage is the player controller
	}

}
