/*
 * Spawns a level's list of enemies one at a time at rotating start points, limits how many are
 * alive at once, and tracks spawned, alive and killed counts. StartTheGenerator expands the list
 * by difficulty and opens a gate. Update then starts GenerateAnEnemy whenever the gate is open and
 * there is room, and that coroutine keeps the gate closed until its delay has passed. EnemyKilled
 * lowers the alive count, and once every listed enemy is killed the next level is loaded. In
 * multiplayer only the host spawns, and kill and stop orders are broadcast to all peers as RPCs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// One entry of a level's spawn list: which enemy to create and which perk, if any, it carries.
/// </summary>
[System.Serializable]
public class EnemyToGenerate {
    public EnemyType enemyType;
    public PerkTypes perkType;
}

public class EnemiesFactory : MonoBehaviour {
    public int MaxConcurrentEnemies = 5;

    /// <summary>
    /// Seconds between spawns; StartTheGenerator divides it by the difficulty and keeps it at 0.5
    /// or more.
    /// </summary>
    private float timeBetweenEnemies = 2.5f;
    /// <summary>
    /// Start point for the next spawn. It begins at the enum's zero value and is cast to an index
    /// into StartLocations, so their order must match the enum.
    /// </summary>
    private EnemyStartLocation lastEnemyStartLocation;

    public GameObject[] StartLocations;

    public EnemiesPanelController enemiesPanelController;

    public EnemyToGenerate[] enemies;

	public GameObject enemyWeakPrefab;

    public GameObject enemyJeep1Prefab;
    public GameObject enemyJeep2Prefab;
    public GameObject enemyNormalPrefab;
    public GameObject enemyStrongBluePrefab;
    public GameObject enemyStrongYellowPrefab;

    /// <summary>
    /// Enemies currently alive; spawning pauses while this equals MaxConcurrentEnemies.
    /// </summary>
    public int numberOfEnemiesIn;
    public int numberOfGeneratedEnemies;
    public int numberOfKilledEnemies;

    public static EnemiesFactory Instance;
    public PlayerController playerController;

    /// <summary>
    /// Gate that lets Update start a spawn. It is cleared while a GenerateAnEnemy run is in
    /// progress, so only one runs at a time.
    /// </summary>
    public bool canCreateEnemy;

    /// <summary>
    /// Spawned enemies that kill and stop orders act on. Destroyed entries compare equal to null
    /// and are skipped.
    /// </summary>
    public List<GameObject> inSceneEnemies = new List<GameObject>();

    public NetworkView networkView;


    UnityEngine.Object factoryLock = new UnityEngine.Object();

    /// <summary>
    /// Destroys every tracked enemy, through the network in multiplayer, then empties the list and
    /// the alive count. The generated and killed counts are left unchanged.
    /// </summary>
    public void cleanEnemies() {
        // Loops over a snapshot array so changes to the list during the loop cannot break
        // enumeration.
        foreach (GameObject obj in inSceneEnemies.ToArray())
        {
            if (obj != null)
            {
                if (NetworkManager.isMultiplayer)
                {
                    Network.Destroy(obj);

                } else
                {
                    Destroy(obj);
                }

                
            }
        }

        inSceneEnemies = new List<GameObject>();
        numberOfEnemiesIn = 0;
    }


	// Use this for initialization

    public void StartTheGenerator(EnemyToGenerate[] enemies, int difficultyLevel) {

        // The gate stays closed while the counters and list are rebuilt and reopens at the end.
        canCreateEnemy = false;

        numberOfEnemiesIn = 0;
        numberOfGeneratedEnemies = 0;
        numberOfKilledEnemies = 0;

        inSceneEnemies = new List<GameObject>();

        // Adds to the cap's current value, e.g. 5 at difficulty 2 becomes 7.
        MaxConcurrentEnemies += difficultyLevel;

        // Divides the current delay. At difficulty 2, 2.5 s becomes 2.5 / 3 ≈ 0.83 s. At
        // difficulty 5 it would be about 0.42 s, which the clamp below raises to 0.5 s.
        timeBetweenEnemies = timeBetweenEnemies /(difficultyLevel + 1);

        if (timeBetweenEnemies < 0.5f) {
            timeBetweenEnemies = 0.5f;
        }

        // Repeats the given list difficulty + 1 times in order, e.g. A, B, C at difficulty 1 gives
        // A, B, C, A, B, C. An empty list gives length zero, so the modulo below never runs.
        int newEnemiesLength = (difficultyLevel +1) * enemies.Length;


        this.enemies = new EnemyToGenerate[newEnemiesLength];
        for (int i = 0; i < newEnemiesLength; i++)
        {
            this.enemies[i] = enemies[i % enemies.Length];
        }

       // The panel starts from the expanded count and drops by one on each spawn through
       // ReduceAnEnemy.
       enemiesPanelController.remainingEnemies = this.enemies.Length;
       enemiesPanelController.RenderListOfEnemies();

        canCreateEnemy = true;
    }

    void Start() {
        // Publishes this component as the shared instance; it is null until this Start runs.
        Instance = GetComponent<EnemiesFactory>();
    }

    // Update is called once per frame
    void Update () {

        // Clients never spawn; the host's Network.Instantiate creates the enemies on their side.
        if (NetworkManager.isMultiplayer && Network.isClient) {
            return;
        }

        // Spawns only while the gate is open, list entries remain, fewer than the cap are alive
        // and enemies are not frozen.
        if (canCreateEnemy && numberOfGeneratedEnemies < enemies.Length &&
            numberOfEnemiesIn < MaxConcurrentEnemies &&
            !playerController.areEnemiesStopped)
        {
            // Reopened only at the end of GenerateAnEnemy, so spawns are spaced by at least
            // timeBetweenEnemies.
            canCreateEnemy = false;
            StartCoroutine(GenerateAnEnemy());
		}
	}

	IEnumerator GenerateAnEnemy()
	{
        lock (factoryLock) {

            // Reads the next entry by the generated count, which advances only when an enemy is
            // actually created.
            EnemyType newEnemy = enemies[numberOfGeneratedEnemies].enemyType;
            PerkTypes perkType = enemies[numberOfGeneratedEnemies].perkType;
		    //START LOCATION
		    //choose the location of the new enemy
			if (numberOfEnemiesIn < MaxConcurrentEnemies){
			
			

				// Uses the current start point, then moves it left, middle, right and back to
				// left, so consecutive spawns rotate across the three points.
				GameObject StartLocationObj = StartLocations [(int)lastEnemyStartLocation];

                if (lastEnemyStartLocation == EnemyStartLocation.left)
                {
                    lastEnemyStartLocation = EnemyStartLocation.middle;
                }
                else if (lastEnemyStartLocation == EnemyStartLocation.middle)
                {
                    lastEnemyStartLocation = EnemyStartLocation.right;
                }
                else
                {
                    lastEnemyStartLocation = EnemyStartLocation.left;
                }


                GameObject enemyPrefab;

                // Maps the type to its prefab; any type not matched below falls back to the weak
                // prefab.
                if (newEnemy == EnemyType.strongYellow) {
                    enemyPrefab = enemyStrongYellowPrefab;
                }else
                if (newEnemy == EnemyType.jeep1)
                {
                    enemyPrefab = enemyJeep1Prefab;
                }
                else
                if (newEnemy == EnemyType.jeep2)
                {
                    enemyPrefab = enemyJeep2Prefab;
                }
                else
                if (newEnemy == EnemyType.normal)
                {
                    enemyPrefab = enemyNormalPrefab;
                }
                else if (newEnemy == EnemyType.strongBlue)
                {
                    enemyPrefab = enemyStrongBluePrefab;
                }
                else
                {
                    enemyPrefab = enemyWeakPrefab;
                }


                //ENEMY GENERATION
                GameObject newEnemyObject;

                if (NetworkManager.isMultiplayer)
                {
                    // Network.Instantiate in group 0 creates the enemy on every peer; the flag
                    // tells its controller which creation path was used.
                    newEnemyObject = (GameObject)Network.Instantiate(enemyPrefab, StartLocationObj.transform.position, Quaternion.identity, 0);
                    newEnemyObject.GetComponent<EnemyController>().isNetworkGenerated = true;
                }
                else {
                    newEnemyObject = Instantiate(enemyPrefab, StartLocationObj.transform.position, Quaternion.identity);
                    newEnemyObject.GetComponent<EnemyController>().isNetworkGenerated = false;
                }





                // Enemies that carry a perk are told which one.
                if (perkType != PerkTypes.None) {
                    newEnemyObject.GetComponent<EnemyController>().thankHasPerk(perkType);
                }




                // Tracked for kill and stop orders, and parented under the factory object.
                inSceneEnemies.Add(newEnemyObject);

				//add this enemy to the factory
				newEnemyObject.transform.SetParent (this.transform);

				//reduce 1 enemy in the top enemies list
				enemiesPanelController.ReduceAnEnemy();

                // Both counters advance only when an enemy was created.
                numberOfEnemiesIn++;
				numberOfGeneratedEnemies ++;
			}


			//wait before generating another enemy
			yield return new WaitForSeconds (timeBetweenEnemies);
			//if player hit a perk to freeze all enemies, stop generating new enemies
			yield return new WaitUntil (() => playerController.areEnemiesStopped == false);
		}

		// Reached after the delay and after any freeze has ended, so Update can start the next
		// spawn.
		canCreateEnemy = true;
	}

	/// <summary>
	/// Records one enemy death. The freeze flag is cleared once no enemy is alive, and the next
	/// level starts when the killed count equals the expanded list length. Any exception from that
	/// step is logged, not thrown.
	/// </summary>
	public void EnemyKilled() {
		numberOfEnemiesIn --;
		numberOfKilledEnemies ++;

		if (numberOfEnemiesIn == 0){
			playerController.areEnemiesStopped = false;
		}

        try
        {
            if (numberOfKilledEnemies == enemies.Length)
            {
                Levels.Instance.NextLevel();

            }
        }catch (Exception e) {
            Debug.Log(e.ToString());
        }

    }

    /// <summary>
    /// Kills every tracked enemy, with an optional camera shake. In multiplayer the RPC goes to all
    /// peers including this one; otherwise the method is called directly.
    /// </summary>
    public void killThemAll(bool shake = true) {
        if (NetworkManager.isMultiplayer)
        {
            networkView.RPC("killThemAllRPC", RPCMode.All, shake);
        }
        else
        {
            killThemAllRPC(shake);
        }
    }
    [RPC]
    public void killThemAllRPC(bool shake)
    {

        if (shake)
        {
            CameraShake.Shake(1, .08f);
        }

        // Each enemy's own enemyKilled runs, over a snapshot so list changes during the loop are
        // harmless.
        foreach (GameObject obj in inSceneEnemies.ToArray())
        {
            if (obj != null)
            {
                obj.GetComponent<EnemyController>().enemyKilled();
            }
        }
    }

    /// <summary>
    /// Uses the same routing as killThemAll, but halts every tracked enemy through its stopEnemy
    /// instead of killing it.
    /// </summary>
    public void stopThemAll() {
        if (NetworkManager.isMultiplayer)
        {
            networkView.RPC("stopThemAllRPC", RPCMode.All);
        }
        else
        {
            stopThemAllRPC();
        }
    }
    [RPC]
    public void stopThemAllRPC()
    {

        foreach (GameObject obj in inSceneEnemies.ToArray())
        {
            if (obj != null)
            {
                obj.GetComponent<EnemyController>().stopEnemy();
            }
        }
    }

}
