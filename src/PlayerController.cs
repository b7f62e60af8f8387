/*
 * Drives one player: movement from press-and-hold buttons, shooting with a cooldown, lives and
 * score, death and respawn with a short invulnerability, game over, and the freeze flag the enemy
 * factory reads. The Move methods set both a travel direction and a facing. FixedUpdate moves the
 * player along the facing, and Fire aims bullets from it. A hit runs playerDied, which respawns
 * the player, grants invulnerability and, one second later, either ends the game or lets the
 * player act again. In multiplayer only the owner reads input and moves; shots, invulnerability
 * and game over go out as RPCs, and position, rotation and both directions sync through
 * OnSerializeNetworkView.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// Seconds of invulnerability granted after each death.
    /// </summary>
    const int BULLET_PROOF_TIME = 4;
    /// <summary>
    /// Minimum seconds between two shots.
    /// </summary>
    const float DELAY_BETWEEN_SHOOT = 0.15f;
    const int DEFAULT_LIVES = 6;

    public static int killedFrozenEnemy = 0; //number of frozen enemies destroyed while the perk was active

    public float speed; //default speed of the players
    public GameObject bullet; //default bullet
    public Transform bulletPosition;
    public Text livesDisplayText;
    public GameObject gameOverPanel;
    public Text levelDisplayText;
    public MoveDirection moveDirection = MoveDirection.None;
    public MoveDirection currentDirection = MoveDirection.Up;

    public GameObject explosion;
    public bool areEnemiesStopped = false; //default value if an enemy have a frosted perk
    public GameObject perkTime;
    public GameObject prekGrenade;
    public GameObject perkShield;
    public GameObject perkHeart;
    public NetworkView networkView;
    public Text scoreText;
    public int level = 1;

    public Button fireButton;
    public Pressandhold leftButton;
    public Pressandhold rightButton;
    public Pressandhold upButton;
    public Pressandhold bottomButton;


    /// <summary>
    /// Backing value for score. Setting score through the property runs the extra-life check.
    /// </summary>
    int scoreValue;



    public int score
    {

        get { return scoreValue; }
        //check for a possible 1 up
        set
        {
            scoreValue = value;
            // A life is granted only when the score lands exactly on a multiple of 10000. For
            // example, 9900 + 100 = 10000 grants one, but 9950 + 100 = 10050 skips it, and zero
            // never counts.
            if (scoreValue > 0 && scoreValue % 10000 == 0)
            {
                lives++;
                Sounds.Instance.playPerk();
            }
        }
    }


    /// <summary>
    /// Starts at DEFAULT_LIVES; Reset restores it.
    /// </summary>
    int livesValue = DEFAULT_LIVES;
    public int lives
    {
        get
        {
            return livesValue;
        }
        set
        {
            livesValue = value;
            // Each change is shown on the lives text. If updating the text fails, the error is
            // swallowed and the value still changes.
            try {
                livesDisplayText.text = livesValue.ToString();
            }
            catch (System.Exception e)
            {
                //track the exception when the game over menu is displayed while receiving the last gotHitRPC data
            }

        }
    }

    /// <summary>
    /// Shared lock taken by movement, death and freeze handling.
    /// </summary>
    object playerLock = new object();

    public Ads ads;

    GameObject startPosition;
    bool hasCollidedWithEnv = false;
    bool playerIsDeadNow = false;

    /// <summary>
    /// Binds the on-screen controls. A click fires, and each direction button starts moving on
    /// press and stops on release, so releasing any of them halts the player.
    /// </summary>
    public void setupControllers(Button fireButton, Pressandhold leftButton, Pressandhold rightButton, Pressandhold upButton, Pressandhold bottomButton)
    {
          fireButton.onClick.AddListener(() =>
            {
                   Fire();
             });

        leftButton.PressedDown.AddListener(() =>
        {
             MoveLeft();
        });

        leftButton.PressedUp.AddListener(() =>
        {
             StopMoving();
        });

        rightButton.PressedDown.AddListener(() =>
        {
             MoveRight();
        });

        rightButton.PressedUp.AddListener(() =>
        {
             StopMoving();
        });

        upButton.PressedDown.AddListener(() =>
        {
             MoveUp();
        });

        upButton.PressedUp.AddListener(() =>
        {
             StopMoving();
        });

        bottomButton.PressedDown.AddListener(() =>
        {
             MoveDown();
        });

        bottomButton.PressedUp.AddListener(() =>
        {
             StopMoving();
        });
    }

    public void stopEnemy() {
        StartCoroutine(stopEnemyIEnum());
    }

    /// <summary>
    /// Count of freeze coroutines still waiting.
    /// </summary>
    int freezesRunning = 0;

    /// <summary>
    /// Raises the freeze flag that the enemy factory checks before spawning, then waits
    /// EnemyController.STOP_TIME seconds. When the flag drops, it also resets the frozen-kill
    /// counter.
    /// </summary>
    IEnumerator stopEnemyIEnum() {
        lock(playerLock) {
            freezesRunning++;
            areEnemiesStopped = true;
            yield return new WaitForSeconds(EnemyController.STOP_TIME);
            // Only the last freeze still running lifts it, so a second Clock gets its full 10 s.
            if (--freezesRunning == 0) {
                areEnemiesStopped = false;
                killedFrozenEnemy = 0;
            }
        }

    }

    /// <summary>
    /// Removes every listener from the fire and direction buttons. It returns early when no fire
    /// button is set and expects the other four to be set whenever it is.
    /// </summary>
    public void clearEvents() {

        if (fireButton == null) {
            return;
        }

        fireButton.onClick.RemoveAllListeners();

       leftButton.PressedUp.RemoveAllListeners();
       leftButton.PressedDown.RemoveAllListeners();

       rightButton.PressedUp.RemoveAllListeners();
       rightButton.PressedDown.RemoveAllListeners();

       bottomButton.PressedUp.RemoveAllListeners();
       bottomButton.PressedDown.RemoveAllListeners();

       upButton.PressedUp.RemoveAllListeners();
       upButton.PressedDown.RemoveAllListeners();

    }

    void Start()
    {

        GetComponent<SpriteRenderer>().enabled = true;

        // Clearing first keeps handlers from an earlier setup from piling up on the same buttons.
        if (fireButton != null) {
            clearEvents();
        }

        // Remote copies in multiplayer bind no controls and record no start position.
        if (NetworkManager.isMultiplayer && !networkView.isMine)
        {
            return;
        }

        if (fireButton != null)
        {
            setupControllers(fireButton, leftButton, rightButton, upButton, bottomButton);
        }

        if (livesDisplayText != null)
        {
            livesDisplayText.text = lives.ToString();
        }

        if (levelDisplayText != null)
        {
            levelDisplayText.text = level.ToString();
        }
        // An empty object used only to mark the respawn point.
        startPosition = new GameObject();


        // The second player respawns at the network manager's second location, the first player
        // wherever it stood when Start ran.
        if (gameObject.CompareTag("Player2"))
        {
            startPosition.transform.position = NetworkManager.Instance.secondPlayerLocation.position;

        }
        else
        {
           startPosition.transform.position = transform.position;
        }
    }
    /// <summary>
    /// True during post-death invulnerability; hits are ignored while it is set.
    /// </summary>
    bool isBulletProof = false;
    void FixedUpdate()
    {
        // Only the owner moves its copy; other peers get the position through
        // OnSerializeNetworkView.
        if (NetworkManager.isMultiplayer && !networkView.isMine)
        {
            return;
        }

        // Every direction moves along local up, because the Move methods rotate the object to face
        // that way and Translate works in local space by default. For example, after MoveLeft
        // turns to 90 degrees, local up points left in world space.
        if (moveDirection == MoveDirection.Right)
        {
            transform.Translate(Vector3.up * speed);
        }
        if (moveDirection == MoveDirection.Left)
        {
            transform.Translate(Vector3.up * speed);
        }
        if (moveDirection == MoveDirection.Up)
        {
            transform.Translate(Vector3.up * speed);
        }
        if (moveDirection == MoveDirection.Down)
        {
            transform.Translate(Vector3.up * speed);
        }
        // The score text is refreshed every physics step.
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
        
        
    }

    GameObject newExplosion;

    /// <summary>
    /// For the second player, only the server acts, sending the hit to the other peers through
    /// gotHitRPC; nothing happens locally. Otherwise the player dies unless invulnerable.
    /// </summary>
    public void gotHit(bool isSecondPlayer = false)
    {

        if (isSecondPlayer)
        {
            if (Network.isServer)
            {

                networkView.RPC("gotHitRPC", RPCMode.Others);

            }
        }
        else
        {
            if (!isBulletProof)
            {

                StartCoroutine(playerDied());
                Sounds.Instance.playExplosion();
            }
        }

    }
    [RPC]
    public void gotHitRPC() {
        // Runs on the peers that receive the server's hit, with the same invulnerability check as
        // the local path.
        if (!isBulletProof)
        {
            StartCoroutine(playerDied());
            Sounds.Instance.playExplosion();
        }
    }

    /// <summary>
    /// Starts a fresh game: full lives, zero score (which grants no life), visible renderer and the
    /// start position.
    /// </summary>
    public void Reset()
    {
        lives = DEFAULT_LIVES;
        score = 0;
        playerIsDeadNow = false;
        transform.GetComponent<Renderer>().enabled = true;
        ResetPosition();
    }

    public void ResetPosition()
    {

        if (gameObject.CompareTag("Player2"))
        {
            transform.position = NetworkManager.Instance.secondPlayerLocation.position;

        }
        else
        {
            transform.position = startPosition.transform.position;
           
        }


        // Faces up and stands still after respawning; MoveUp rotates only when not already facing
        // up.
        MoveUp();
        StopMoving();
    }
    /// <summary>
    /// Handles one death: an explosion at the spot, one life lost, a respawn, firing blocked and
    /// invulnerability for BULLET_PROOF_TIME seconds. After one second, reaching exactly zero lives
    /// ends the game, broadcast to all peers in multiplayer. Otherwise the sprite is shown and
    /// firing is allowed again.
    /// </summary>
    IEnumerator playerDied()
    {
        lock (playerLock)
        {

            newExplosion = Instantiate(explosion);
            newExplosion.transform.position = transform.position;

            lives--;

            try
            {
                livesDisplayText.text = lives.ToString();
            }
            catch (System.Exception e)
            {
                //track the exception when the game over menu is displayed while receiving the last gotHitRPC data
            }

            // Respawn errors are swallowed so the rest of the death sequence still runs.
            try
            {
                ResetPosition();
            } catch (System.Exception e) {
                //track the exception when the game over menu is displayed while receiving the last gotHitRPC data
            }
            playerIsDeadNow = true;
            becommingBulletProof(BULLET_PROOF_TIME);


            //wait for a second
            yield return new WaitForSeconds(1);

            if (lives == 0)
            {

                if (!NetworkManager.isMultiplayer) {
                    GameOver();
                } else {
                    networkView.RPC("GameOver", RPCMode.All);
                }

            }else {
                this.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                playerIsDeadNow = false;
            }
        }
    }
    /// <summary>
    /// Starts the game-over display and shows or loads an interstitial ad.
    /// </summary>
    [RPC]
    public void GameOver()
    {
        StartCoroutine(showGameOver());
        ads.ShowOrLoadInterstitial();
    }

    /// <summary>
    /// Single-player shows the panel after one second; multiplayer hands over to the network
    /// manager's game-over menu.
    /// </summary>
    IEnumerator showGameOver() {
        if (!NetworkManager.isMultiplayer) {
            yield return new WaitForSeconds(1);
            gameOverPanel.SetActive(true);
            yield return new WaitForSeconds(2);
        } else {
            StartCoroutine(NetworkManager.Instance.gameOverMenu());

        }
    }

    /// <summary>
    /// Broadcast in multiplayer so every copy of this player blinks and ignores hits.
    /// </summary>
    public void becommingBulletProof(float bulletProofTime)
    {
        if (NetworkManager.isMultiplayer)
        {
            networkView.RPC("becommingBulletProofRPC", RPCMode.All, bulletProofTime);
        }
        else
        {
            becommingBulletProofRPC(bulletProofTime);
        }
    }
    [RPC]
    public void becommingBulletProofRPC(float bulletProofTime)
    {
        StartCoroutine(becomeBulletProof(bulletProofTime));
    }

    /// <summary>
    /// Holds the flag for the given time while showBulletProof blinks. At 4 s with 0.4 s blink
    /// cycles, that is about ten blinks.
    /// </summary>
    IEnumerator becomeBulletProof(float bulletProofTime)
    {
        isBulletProof = true;
        StartCoroutine(showBulletProof());
        yield return new WaitForSeconds(bulletProofTime);
        isBulletProof = false;
    }
    /// <summary>
    /// Fades to 30% alpha and back, 0.2 s each way, until the flag clears; a cycle already started
    /// runs to its end.
    /// </summary>
    IEnumerator showBulletProof()
    {
        while (isBulletProof)
        {
            LeanTween.alpha(this.gameObject, 0.3f, 0.2f);
            yield return new WaitForSeconds(0.2f);
            LeanTween.alpha(this.gameObject, 1, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }
      
    }

    //start moving left
    public void MoveLeft()
    {

        // Rotates to 90 degrees only when the facing changes, then sets both fields.
        // currentDirection keeps the facing after StopMoving clears moveDirection.
        lock (playerLock)
        {

            if (currentDirection != MoveDirection.Left)
            {
                LeanTween.rotateZ(this.gameObject, 90, 0.01f);
            }

            this.currentDirection = this.moveDirection = MoveDirection.Left;
        }
    }

    //start moving right
    public void MoveRight()
    {
        // Same pattern as MoveLeft, turning to -90 degrees.
        lock (playerLock)
        {

            if (currentDirection != MoveDirection.Right)
            {
                LeanTween.rotateZ(this.gameObject, -90, 0.01f);
            }

            this.currentDirection = this.moveDirection = MoveDirection.Right;
        }
    }

    //start moving up
    public void MoveUp()
    {
        lock (playerLock)
        {

            if (currentDirection != MoveDirection.Up)
            {
                LeanTween.rotateZ(this.gameObject, 0, 0.01f);
            }

            this.currentDirection = this.moveDirection = MoveDirection.Up;
        }
    }

    //start moving down
    public void MoveDown()
    {
        lock (playerLock)
        {

            if (currentDirection != MoveDirection.Down)
            {
                LeanTween.rotateZ(this.gameObject, 180, 0.01f);
            }

            this.currentDirection = this.moveDirection = MoveDirection.Down;
        }
    }

    //stop moving in any direction
    public void StopMoving()
    {
        // Clears only the travel direction; the facing is kept for aiming shots.
        moveDirection = MoveDirection.None;
    }


    public void Fire()
    {
        // In multiplayer every peer, including this one, runs FireRPC and creates its own bullet.
        if (NetworkManager.isMultiplayer)
        {
            networkView.RPC("FireRPC", RPCMode.All);
        }
        else
        {
            FireRPC();
        }
    }

    /// <summary>
    /// Cleared for DELAY_BETWEEN_SHOOT seconds after each shot by fireDelay.
    /// </summary>
    bool canFire = true;
    [RPC]
    public void FireRPC()
    {

        // Dead players cannot shoot; playerIsDeadNow stays set for the second after a hit.
        if (!playerIsDeadNow )
        {
            if (canFire)
            {
                //instantiate a bullet object and fire it
                Sounds.Instance.playShoot();

                GameObject newBullet = Instantiate(bullet);
                newBullet.transform.position = bulletPosition.position;

                // Bullet rotation follows the facing: Down 0, Left -90, Right 90, and Up or
                // anything else 180 degrees.
                float zAngle = 0;

                if (currentDirection == MoveDirection.Down)
                {
                    zAngle = 0;
                }
                else if (currentDirection == MoveDirection.Left)
                {
                    zAngle = -90;
                }
                else if (currentDirection == MoveDirection.Right)
                {
                    zAngle = 90;
                }
                else
                {
                    zAngle = 180;
                }

                newBullet.transform.rotation = Quaternion.Euler(0, 0, zAngle);
                // Marks the bullet as a player shot.
                newBullet.GetComponent<BulletController>().shooter = CharacterType.player;

                StartCoroutine(fireDelay());
            }

        }

    }
    IEnumerator fireDelay()
    {
        canFire = false;
        yield return new WaitForSeconds(DELAY_BETWEEN_SHOOT);
        canFire = true;
    }

    /// <summary>
    /// Tracks contact with objects tagged Env, on the owner's copy only.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll)
    {

        if (NetworkManager.isMultiplayer && !networkView.isMine)
        {
            return;
        }

        if (coll.gameObject.tag == "Env")
        {
            hasCollidedWithEnv = true;

        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (NetworkManager.isMultiplayer && !networkView.isMine)
        {
            return;
        }

        if (coll.gameObject.tag == "Env")
        {
            hasCollidedWithEnv = false;
        }
    }


    /// <summary>
    /// Fields are written and read in the same order: position, local rotation, facing, then travel
    /// direction. A change to one side needs the same change on the other, and the directions
    /// travel as ints.
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (!NetworkManager.isMultiplayer)
        {
            return;
        }

        //Send the nested objects current position
        Vector3 syncPosition = Vector3.zero;
        if (stream.isWriting)
        {
            syncPosition = transform.position;
            stream.Serialize(ref syncPosition);
        }
        else
        {
            stream.Serialize(ref syncPosition);
            transform.position = syncPosition;
        }
        //send the nested objects rotation for a smoung rotation effect
        Quaternion syncRotation = Quaternion.identity;
        if (stream.isWriting)
        {
            syncRotation = transform.localRotation;
            stream.Serialize(ref syncRotation);
        }
        else
        {
            stream.Serialize(ref syncRotation);
            transform.localRotation = syncRotation;
        }

        int currentDirectionInt = (int)MoveDirection.None;
        if (stream.isWriting) {

            currentDirectionInt = (int)currentDirection;
            stream.Serialize(ref currentDirectionInt);

        }
        else
        {
            stream.Serialize(ref currentDirectionInt);
            currentDirection = (MoveDirection)currentDirectionInt;
        }


        int moveDirectionInt = (int)MoveDirection.None;
        if (stream.isWriting)
        {

            moveDirectionInt = (int)moveDirection;
            stream.Serialize(ref moveDirectionInt);

        }
        else
        {
            stream.Serialize(ref moveDirectionInt);
            moveDirection = (MoveDirection)moveDirectionInt;
        }
    }
}

/// <summary>
/// Values travel as ints in OnSerializeNetworkView, so their numbers must match on every peer.
/// </summary>
public enum MoveDirection
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3,
    None = 4,
}
