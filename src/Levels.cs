/*
 * Drives level progression from one counter: levelNumber % levels.Length picks the scene template,
 * never index 0, and integer division picks the difficulty. The chosen template is cloned under
 * this object, and its Level starts spawning enemies. Single player runs each step locally.
 * Multiplayer passes RPCs between server and client so both build the same level before the server
 * spawns enemies. Between levels, perks are cleared and time is paused while a won or wait menu
 * shows. StartNextLevel, or a 10-second real-time countdown on the server, advances the game and
 * saves progress under the PlayerPrefs key "level".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Network = UnityEngine.Network;
using RPC = UnityEngine.RPC;
using NetworkPlayer = UnityEngine.NetworkPlayer;


public class Levels : MonoBehaviour
{

    public Level[] levels;

    /// <summary>
    /// Reading this property has a side effect: a levelNumber that is a multiple of levels.Length
    /// is bumped by one first, so the result is never 0. With 4 levels, levelNumber 8 becomes 9 and
    /// the property returns 1.
    /// </summary>
    public int sceneLevelNumber
    {
        get
        {
            //levelNumber should not be divisible by levels.Length
            if (levelNumber % levels.Length == 0)
            {
                levelNumber++;
            }

            return levelNumber % levels.Length;
        }

    }

    public int levelNumber = 1;

    public GameObject mainMenu;
    public GameObject WonMenu;
    public GameObject WaitMenu;
    public GameObject ContinueButton;
    public PlayerController playerController;

    public static Levels Instance;

    /// <summary>
    /// StartNextLevel sets this false so a pending 10-second countdown does not advance a second
    /// time; countGoToNextLevel sets it true again when it finishes.
    /// </summary>
    private bool isCountGoToNextLevelActive = true;

    public Text levelText;

    public GameObject currentLevel;

    public NetworkView networkView;

    int levelBuilt;

    // Use this for initialization
    void Start()
    {
        // The game starts paused behind the main menu; the continue, multiplayer-ready and
        // next-level paths set timeScale back to 1.
        mainMenu.SetActive(true);
        Time.timeScale = 0;

        if (PlayerPrefs.HasKey("level"))
        {
            levelNumber = PlayerPrefs.GetInt("level");
            ContinueButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            ContinueButton.GetComponent<Button>().interactable = false;
        }

        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackToMainMenu();
        }
    }

    public void BackToMainMenu()
    {
        Sounds.Instance.playButtonClicked();

        Application.LoadLevel(Application.loadedLevel);
    }

    public void StartGameMultiplayer()
    {
        /*
           Levels indicates the Scene that is going to contain the level
           Difficulty is the clossness of the level to the top
       */

        if (Network.isServer)
        {
            // Only the server normalises levelNumber and sends it with its scene index, and the
            // client builds the level from these values. With 3 levels, levelNumber 3 becomes 4
            // and scene 1 is sent. The client then echoes both values back so the server builds
            // the level too and spawns enemies.
            if (levelNumber % levels.Length == 0)
            {
                levelNumber++;
            }
            networkView.RPC("GetMultiplayerClientLevelReady", RPCMode.Others, levelNumber, levelNumber % levels.Length);
        }
    }


    [RPC]
    public void GetMultiplayerClientLevelReady (int levelNumber, int sceneLevelNumber)
    {
        Time.timeScale = 1;

        this.levelNumber = levelNumber;
        mainMenu.SetActive(false);

        levelText.text = this.levelNumber.ToString ();

        activateSceneLevel(sceneLevelNumber);
    
		Sounds.Instance.playButtonClicked ();


		// Odd levels play the first music track and even ones the second, the same rule every
		// level-start path here uses.
		if (levelNumber % 2 == 1)
        {
			Sounds.Instance.playMusic1 ();
		}
        else
        {
			Sounds.Instance.playMusic2 ();
		}

        networkView.RPC("GetMultiplayerServerLevelReady", RPCMode.Others, this.levelNumber, sceneLevelNumber);
    }

    /// <summary>
    /// Runs on the server once the client has built its level. Only this side renders the enemies
    /// panel and starts enemy spawning.
    /// </summary>
    [RPC]
    public void GetMultiplayerServerLevelReady (int levelNumber, int sceneLevelNumber)
    {
        Time.timeScale = 1;

        this.levelNumber = levelNumber;
        EnemiesPanelController.Instance.RenderListOfEnemies ();
        mainMenu.SetActive(false);

        levelText.text = this.levelNumber.ToString ();

        activateSceneLevel(sceneLevelNumber);

		Sounds.Instance.playButtonClicked ();


		if (levelNumber % 2 == 1)
        {
			Sounds.Instance.playMusic1 ();
		}
        else
        {
			Sounds.Instance.playMusic2 ();
		}

		// Difficulty rises once per full cycle of scenes: with 4 levels, levelNumber 5 gives 5 / 4
		// = 1, and levelNumber 3 gives 0.
		var levelDifficulty = levelNumber / levels.Length;

		currentLevel.GetComponent<Level>().StartGeneratingEnemies(levelDifficulty);
	}

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old and new levels briefly exist
    /// together.
    /// </summary>
    public void activateSceneLevel(int sceneLevelNumber)
    {
        //We should first destruct the previous lavel 
        Destroy(currentLevel);

        //Then Instantiate the new level
        currentLevel = Instantiate<GameObject>(levels[sceneLevelNumber].gameObject, levels[sceneLevelNumber].gameObject.transform.position, levels[sceneLevelNumber].gameObject.transform.rotation);

        // SetParent keeps the world transform, which changes local scale under this parent, so the
        // template's local scale is copied back next.
        currentLevel.transform.SetParent(this.gameObject.transform);

		currentLevel.transform.localScale = levels[sceneLevelNumber].transform.localScale;

		currentLevel.SetActive (true);
    }


    public void NewGame(int levelGiven = 1)
    {
        ContinueGame(1);
    }

    public void ContinueGame(int levelGiven = 0)
    {
        // Zero, the default, keeps the current levelNumber, such as the one loaded from
        // PlayerPrefs in Start.
        if (levelGiven != 0)
        {
            levelNumber = levelGiven;
        }

        Time.timeScale = 1;
        mainMenu.SetActive(false);

        //levelNumber should not be divisible by levels.Length
        if (levelNumber % levels.Length == 0)
        {
            levelNumber++;
        }

        var sceneLevelNumber = levelNumber % levels.Length;

        var levelDifficulty = levelNumber / levels.Length;

        activateSceneLevel(sceneLevelNumber);

        // Clearing the generator lock first lets a continued game start spawning even if this
        // Level had already set its flag.
        currentLevel.GetComponent<Level>().UnlockGenerator();
        currentLevel.GetComponent<Level>().StartGeneratingEnemies(levelDifficulty);

        levelText.text = levelNumber.ToString();
		Sounds.Instance.playButtonClicked ();

		if (levelNumber % 2 == 1) {
			Sounds.Instance.playMusic1 ();
		}
        else {
			Sounds.Instance.playMusic2 ();
		}

    }

    public void NextLevel()
    {
        // In multiplayer the end-of-level steps run on every peer through RPCMode.All; otherwise
        // they run directly.
        if (NetworkManager.isMultiplayer)
        {
            networkView.RPC("NextLevelRPC",RPCMode.All);
        }
        else
        {
            NextLevelRPC();
        }

    }

    [RPC]
    public void NextLevelRPC()
    {
        if (NetworkManager.isMultiplayer)
        {
            if (Network.isServer)
            {
                // Only the server shows the won menu, starts the 10-second auto-advance and sets
                // the factory's canCreateEnemy to false; the client shows the wait menu.
                WonMenu.SetActive(true);

                isCountGoToNextLevelActive = true;
                StartCoroutine(countGoToNextLevel());

                EnemiesFactory.Instance.canCreateEnemy = false;
            }
            else
            {
                WaitMenu.SetActive(true);
            }

        }
        else
        {
            WonMenu.SetActive(true);

        }

        // Even level numbers call ShowOrLoadInterstitial, and odd ones call RequestAds.
        if (levelNumber % 2 == 0)
        {
            playerController.ads.ShowOrLoadInterstitial();
        }
        else
        {
            playerController.ads.RequestAds();

        }

        StartCoroutine(prepareNextLevel());

		Sounds.Instance.playButtonClicked ();
    }

    /// <summary>
    /// Waits in unscaled real time, because these countdowns run while Time.timeScale is 0, when
    /// WaitForSeconds would never finish.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        var endtime = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < endtime)
        {
            yield return null;
        }
    }

    IEnumerator countGoToNextLevel()
    {
        yield return StartCoroutine(WaitForRealSeconds(10f));

        // Advances only if StartNextLevel was not already called during the wait.
        if (isCountGoToNextLevelActive)
        {
            StartNextLevel();
        }

        isCountGoToNextLevelActive = true;
    }


    IEnumerator prepareNextLevel()
    {
        // This wait uses scaled time, so it runs before this coroutine itself sets timeScale to 0
        // at the end.
        yield return new WaitForSeconds(0.03f);

        var perks = GameObject.FindGameObjectsWithTag("Perk");

        foreach (var perk in perks)
        {
            if (NetworkManager.isMultiplayer)
            {
                Network.Destroy(perk);
            }
            else
            {
                Destroy(perk);
            }
        }

        playerController.StopMoving();


        Time.timeScale = 0;
    }

    /// <summary>
    /// Increments levelNumber, skips multiples of levels.Length, builds the level, saves progress
    /// and resets player positions. In multiplayer the server's call reaches the client, whose
    /// Network.isClient check at the end relays it back to the server, so each peer advances once.
    /// </summary>
    [RPC]
    public void StartNextLevelRPC()
    {
        WaitMenu.SetActive(false);

        WonMenu.SetActive(false);
        Time.timeScale = 1;

        //Increasing by a value of 1
        levelNumber++;

        //levelNumber should not be divisible by levels.Length
        if (levelNumber % levels.Length == 0)
        {
            levelNumber++;
        }

        var sceneLevelNumber = levelNumber % levels.Length;

        var levelDifficulty = levelNumber / levels.Length;
    
        activateSceneLevel(sceneLevelNumber);

        if (!NetworkManager.isMultiplayer || Network.isServer)
        {
            currentLevel.GetComponent<Level>().StartGeneratingEnemies(levelDifficulty);
        }

        levelText.text = levelNumber.ToString();

        PlayerPrefs.SetInt("level", levelNumber);
        PlayerPrefs.Save();

        if (levelNumber % 2 == 1)
        {
            Sounds.Instance.playMusic1();
        }
        else
        {
            Sounds.Instance.playMusic2();
        }

        playerController.ResetPosition();

        if (NetworkManager.isMultiplayer)
        {
            GameObject.FindGameObjectWithTag("Player2").GetComponent<PlayerController>().ResetPosition();
        }

        if (NetworkManager.isMultiplayer && Network.isClient)
        {
            networkView.RPC("StartNextLevelRPC",RPCMode.Others);
        }
    }

    public void StartNextLevel()
    {
        WonMenu.SetActive(false);
        isCountGoToNextLevelActive = false;

        if (NetworkManager.isMultiplayer)
        {
            // Sent to Others rather than run locally: on the server this reaches the client, which
            // then relays it back to the server.
            networkView.RPC("StartNextLevelRPC", RPCMode.Others);

        }
        else
        {
            StartNextLevelRPC();
        }
    }
}
