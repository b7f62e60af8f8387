/*
 * Matchmaking and session control for a two-player game over Unity's legacy networking and master
 * server. At start it fetches this game's hosts and tries those with a free slot in turn; if none
 * are left, it hosts on a random port. A client that connects asks the host to play. On acceptance
 * the client spawns its own Player2 object and starts the game on both peers, where only the
 * server spawns enemies. Disconnects, rejections and timeouts fall back to hosting again or
 * reloading the scene. Game over runs a replay handshake from host to client and back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Network = UnityEngine.Network;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

public class NetworkManager : MonoBehaviour
{

    /// <summary>
    /// typeName groups this game's hosts on the master server; each host registers as
    /// gameNamePrefix followed by its port.
    /// </summary>
    private const string typeName = "torleza-jank-tank-1990-game";
    private const string gameNamePrefix = "jank-tank-1990-join-";
    private string gameName = gameNamePrefix;

    /// <summary>
    /// Holds the hosts from the master server list that had a free slot; availableHostIndex walks
    /// through them as connections fail or are rejected.
    /// </summary>
    private List<HostData> availableHosts = new List<HostData>();
    private HostData[] hostList;
    private int availableHostIndex = 0;

    public GameObject requestMultiplayerGame;
    public GameObject waitingForResponse;
    public GameObject joinMultiplayerGame;
    public GameObject otherPlayerRejected;
    public GameObject playerDisconnected;

    public Levels levels;
    public GameObject playerPrefab;
    public Transform secondPlayerLocation;

    public GameObject player1;
    public GameObject player2;

    public static NetworkManager Instance;

    public Button fireButton;
    public Pressandhold leftButton;
    public Pressandhold rightButton;
    public Pressandhold upButton;
    public Pressandhold bottomButton;

    public GameObject gameOverPanel;
    public GameObject waitingGameOverPanel;

    public NetworkView networkView;

    public bool createdAHost;

    public static bool isMultiplayer = false;

    private int getHostListsAttempts = 1;
    public int port;
    private bool serverAcceptedFlag = false;
    private bool stillWaitingForResponse = false;

    /// <summary>
    /// Becomes a host: it retries random ports from 1000 to 29999 while socket creation fails, and
    /// uses NAT when no public address is available. It then registers as "Open" and allows one
    /// client.
    /// </summary>
    public void RestartServer ()
    {
        StopServer();
        NetworkConnectionError result;
        do
        {
            port = UnityEngine.Random.Range(1000,30000);
            gameName = gameNamePrefix + port.ToString();
            result = Network.InitializeServer(1, port, !Network.HavePublicAddress());
        } while (result == NetworkConnectionError.CreateSocketOrThreadFailure);

        MasterServer.RegisterHost(typeName, gameName, "Open");

        Network.maxConnections = 1;
    }

    /// <summary>
    /// Disconnects and unregisters, then re-registers under the same name marked "Close"; any
    /// exception from that last registration is swallowed.
    /// </summary>
    public void StopServer ()
    {
        Network.Disconnect();
        MasterServer.UnregisterHost ();

        Network.maxConnections = -1;
        try
        {
            MasterServer.RegisterHost(typeName, gameName, "Close");
        } catch (Exception)
        { }

    }

    void Start()
    {
        Instance = this;
        isMultiplayer = false;
        // Matchmaking begins at once: the reply arrives in OnMasterServerEvent, which either joins
        // a host or starts hosting.
        RefreshHostList();
    }

    void Update()
    {

    }

    void OnServerInitialized()
    {
        createdAHost = true;
    }

    void RefreshHostList()
    {
        MasterServer.RequestHostList(typeName);
    }

    /// <summary>
    /// Server side when the client leaves: its buffered RPCs and network objects are removed, and
    /// the local disconnect path shows the notice, then hosts again.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Clean up after player " + player);
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
        disconnectRPC(false);
    }

    void OnMasterServerEvent(MasterServerEvent msEvent)
    {
        if (msEvent == MasterServerEvent.HostListReceived)
        {
            Debug.Log("HostListReceived");
            hostList = MasterServer.PollHostList();
            foreach(var host in hostList)
            {
                if (host.connectedPlayers < host.playerLimit)
                {
                    availableHosts.Add (host);
                }
            }
            Debug.Log(availableHosts.Count.ToString());
            // With no joinable host, this peer becomes a host and waits for someone to join.
            if (availableHosts.Count > 0)
            {
                joinAServer();
            } else {
                RestartServer();
            }
            return;
        }

        Debug.Log(isMultiplayer.ToString ());
        Debug.Log(msEvent.ToString ());

    }

    public void joinAServer()
    {
        if (!Network.isServer)
        {
            Network.Connect(availableHosts[availableHostIndex]);
        }
    }

    void OnConnectedToServer()
    {
        requestMultiplayerGame.SetActive(true);
    }

    /// <summary>
    /// Each failed connection moves on to the next candidate; once the list is exhausted, this peer
    /// hosts instead.
    /// </summary>
    void OnFailedToConnect(NetworkConnectionError info)
    {
        Debug.Log(info.ToString());
        availableHostIndex++;
        if (availableHostIndex < availableHosts.Count)
        {
            joinAServer();
        } else
        {
            RestartServer();
        }
    }

    /// <summary>
    /// Client side after connecting: asks the host to play, then waits up to 12 real seconds and
    /// treats silence as a rejection.
    /// </summary>
    public void requestedMultiplayerGame()
    {

        requestMultiplayerGame.SetActive(false);
        waitingForResponse.SetActive(true);
        stillWaitingForResponse = true;
        networkView.RPC("requestedMultiplayerGameRPC", RPCMode.Others);
        StartCoroutine (waitingForResponseTimeout ());
    }

    IEnumerator waitingForResponseTimeout ()
    {
        yield return Levels.WaitForRealSeconds (12f);
        if (stillWaitingForResponse)
        {
            serverAcceptanceResponse (false);
        }
    }

    /// <summary>
    /// Declining the found host turns this peer into a host; RestartServer first disconnects from
    /// the current server.
    /// </summary>
    public void notRequestedMultiplayerGame()
    {
        requestMultiplayerGame.SetActive(false);
        RestartServer();
    }

    [RPC]
    public void requestedMultiplayerGameRPC()
    {
        joinMultiplayerGame.SetActive(true);
    }

    /// <summary>
    /// The response goes to the client, which creates its player and starts the game for both
    /// peers.
    /// </summary>
    public void serverAccepted()
    {
        networkView.RPC("serverAcceptanceResponse", RPCMode.Others, true);
        joinMultiplayerGame.SetActive(false);
    }

    public void serverRejected()
    {
        networkView.RPC("serverAcceptanceResponse", RPCMode.Others, false);
        joinMultiplayerGame.SetActive(false);
        isMultiplayer = false;
    }

    [RPC]
    private void serverAcceptanceResponse(bool accepted)
    {
        if (Network.isServer)
        {
            return;
        }
        stillWaitingForResponse = false;
        if (accepted)
        {
            waitingForResponse.SetActive(false);
            createPlayer();
            startMultiplayerGame();
        }
        else
        {
            Network.Disconnect();
            isMultiplayer = false;
            // On rejection the client tries the next candidate host. Only when none remain does it
            // host itself and show the rejected notice for 3 real seconds.
            availableHostIndex++;
            if (availableHosts.Count > availableHostIndex && !Network.isServer)
            {
                Network.Connect(availableHosts[availableHostIndex]);
            } else
            {
                RestartServer();
                waitingForResponse.SetActive(false);
                otherPlayerRejected.SetActive(true);
                StartCoroutine(disappearPlayerRejectedMenu());
            }
        }
    }

    private IEnumerator disappearPlayerRejectedMenu()
    {
        yield return StartCoroutine(Levels.WaitForRealSeconds(3f));
        otherPlayerRejected.SetActive(false);

    }

    /// <summary>
    /// gameOver true handles the disconnect locally only; false runs disconnectRPC on every peer,
    /// where client and server take different branches.
    /// </summary>
    public void disconnect(bool gameOver = true)
    {
        if(gameOver)
        {
            disconnectRPC(true);
        } else
        {
            networkView.RPC("disconnectRPC", RPCMode.All, false);
        }
    }

    [RPC]
    private void disconnectRPC(bool gameOver)
    {
        isMultiplayer = false;
        serverAcceptedFlag = false;

        // On game over or on the client, the notice is followed by a scene reload, and the client
        // also asks the server to run CleanServer; the server instead starts hosting again.
        if (gameOver == true)
        {
            StartCoroutine(showDisconnected(true));
        }
        else if (Network.isClient)
        {
            StartCoroutine(showDisconnected(true));
            networkView.RPC("CleanServer", RPCMode.Others);
        }
        else if (Network.isServer)
        {
            StartCoroutine(showDisconnected(false));
        }
    }

    private IEnumerator showDisconnected(bool restart)
    {
        playerDisconnected.SetActive(true);
        yield return StartCoroutine(Levels.WaitForRealSeconds(2f));
        playerDisconnected.SetActive(false);
        if (restart)
        {
            Application.LoadLevel(Application.loadedLevel);
        } else
        {
            StartCoroutine(StartServerWait());
        }
    }

    /// <summary>
    /// Server side: tells the client to disconnect and unregister, then restarts hosting after one
    /// real second.
    /// </summary>
    [RPC]
    private void CleanServer()
    {
        if (Network.isServer)
        {
            networkView.RPC("CleanClient", RPCMode.Others);
            StartCoroutine(StartServerWait());
        }
    }

    IEnumerator StartServerWait ()
    {
        yield return StartCoroutine(Levels.WaitForRealSeconds(1f));
        RestartServer();
    }

    [RPC]
    private void CleanClient()
    {
        if (Network.isClient)
        {
            Network.Disconnect();
            MasterServer.UnregisterHost();
        }
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (!isMultiplayer)
        {
            return; //We don't want to interfere with a singleplayer game
        }
        // A host that loses its connection goes back to hosting; a client reloads the scene.
        if (Network.isServer)
        {
            StartCoroutine(showDisconnected(false));
        }
        else
        {
            StartCoroutine(showDisconnected(true));
        }
    }

    public void OnClientDisconnect(NetworkConnection conn)
    {
        StartCoroutine(showDisconnected(true));
    }

    void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {
    }

    /// <summary>
    /// Runs on the client: spawns a networked player at secondPlayerLocation tagged Player2 and
    /// moves the lives, level and score HUD references from player1 to it. Player1's copies are
    /// nulled so only the new player writes to them. The game-over panel is shared, not moved, and
    /// the on-screen buttons are wired to the new player.
    /// </summary>
    private void createPlayer()
    {
        player2 = (GameObject)Network.Instantiate(playerPrefab, secondPlayerLocation.position, secondPlayerLocation.rotation, 0);
        player2.tag = "Player2";
        player2.SetActive(true);
        var controller = player2.GetComponent<PlayerController>();
        var player1Controller = player1.GetComponent<PlayerController>();
        player1Controller.clearEvents();
        controller.livesDisplayText = player1Controller.livesDisplayText;
        player1Controller.livesDisplayText = null;
        controller.levelDisplayText = player1Controller.levelDisplayText;
        player1Controller.levelDisplayText = null;
        controller.gameOverPanel = player1Controller.gameOverPanel;
        controller.scoreText = player1Controller.scoreText;
        player1Controller.scoreText = null;
        controller.setupControllers(fireButton, leftButton, rightButton, upButton, bottomButton);
    }

    /// <summary>
    /// Set by replayServerFinilize so the next server-side start clears enemies with cleanEnemies
    /// instead of killThemAll.
    /// </summary>
    bool isResetMode = false;

    public void restartMultiplayerGame()
    {
        networkView.RPC("startMultiplayerGameRPC", RPCMode.All);
    }

    public void startMultiplayerGame()
    {
        networkView.RPC("startMultiplayerGameRPC", RPCMode.All);
    }

    /// <summary>
    /// Runs on every peer: unpauses, marks the game as multiplayer and calls StartGameMultiplayer,
    /// which acts only on the server and begins the level handshake.
    /// </summary>
    [RPC]
    private void startMultiplayerGameRPC()
    {

        waitingGameOverPanel.SetActive(false);
        Time.timeScale = 1;
        serverAcceptedFlag = true;
        isMultiplayer = true;
        levels.StartGameMultiplayer();
        Home.Instance.Reset();
        if (Network.isServer)
        {
            if (isResetMode)
            {
                isResetMode = false;
                EnemiesFactory.Instance.cleanEnemies();
            }
            else
            {
                EnemiesFactory.Instance.killThemAll(true);
            }
        }

    }


    /// <summary>
    /// One scaled second after game over, the host gets the game-over panel and a 10-second
    /// auto-replay countdown, and the client gets a waiting panel.
    /// </summary>
    public IEnumerator gameOverMenu()
    {
        if (Network.isServer)
        {
            yield return new WaitForSeconds(1);
            gameOverPanel.SetActive(true);
            StartCoroutine(countGoToReplay());
        }
        else
        {
            yield return new WaitForSeconds(1);
            waitingGameOverPanel.SetActive(true);
        }

    }

    /// <summary>
    /// Replayed clears this so a pending countdown does not replay again; countGoToReplay re-arms
    /// it when done.
    /// </summary>
    private bool isCountGoToReplayActive = true;

    private IEnumerator countGoToReplay()
    {
        yield return StartCoroutine(Levels.WaitForRealSeconds(10f));

        if (isCountGoToReplayActive)
        {
            Replayed();
        }
        isCountGoToReplayActive = true;
    }

    bool canReplay = true;

    /// <summary>
    /// Host-side replay, reached from the countdown or a direct call. canReplay blocks repeats for
    /// 6 scaled seconds. It unpauses, hides the panel and has the client rebuild its player.
    /// </summary>
    public void Replayed()
    {
        if (!canReplay) return;
        canReplay = false;
        StartCoroutine(lockReplay());
        Time.timeScale = 1;
        gameOverPanel.SetActive(false);
        isCountGoToReplayActive = false;
        networkView.RPC("replayClient", RPCMode.Others);
    }


    [RPC]
    public void replayClient()
    {
        if (Network.isServer) return;
        // The HUD texts go back to player1 first, so createPlayer hands them to the new Player2.
        var oldController = player2.GetComponent<PlayerController>();
        var player1Controller = player1.GetComponent<PlayerController>();
        player1Controller.livesDisplayText = oldController.livesDisplayText;
        player1Controller.levelDisplayText = oldController.levelDisplayText;
        player1Controller.scoreText = oldController.scoreText;
        // The old Player2 is destroyed over the network before createPlayer spawns a fresh one,
        // and then the host is told to finish.
        Network.Destroy(GameObject.FindGameObjectWithTag ("Player2"));

        createPlayer();
        networkView.RPC("replayServerFinilize", RPCMode.Others);
    }

    IEnumerator lockReplay()
    {
        yield return new WaitForSeconds(6);
        canReplay = true;
    }

    [RPC]
    public void replayServerFinilize()
    {
        // The waiting panel is hidden on the receiver. The rest runs on the host only, reviving
        // and resetting player1 before restarting the game in reset mode.
        waitingGameOverPanel.SetActive(false);
        if (Network.isClient) return;
        player1.SetActive(true);
        player1.GetComponent<PlayerController>().Reset();
        isResetMode = true;
        restartMultiplayerGame();
    }
}
