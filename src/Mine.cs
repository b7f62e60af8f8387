/*
 * A mine that explodes when either player or an enemy touches it: a player gets gotHit(false), and
 * an enemy gets enemyKilled. The explosion spawns the player's explosion prefab at the mine,
 * shakes the camera and removes the mine, through an RPC to all peers in multiplayer. When enabled
 * in multiplayer, it reparents under the active level and, if prefab is set, replaces itself with
 * a server-spawned networked copy.
 */
using UnityEngine;
using Network = UnityEngine.Network;
using RPC = UnityEngine.RPC;

public class Mine : MonoBehaviour
{

    public NetworkView networkView;

    public GameObject explosion;

    public GameObject prefab;

    // Use this for initialization
    void Start()
    {
        // The explosion effect is taken from the object tagged Player, overwriting any value
        // assigned in the inspector.
        explosion = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().explosion;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SyncObject()
    {
        if (NetworkManager.isMultiplayer)
        {

            if (Levels.Instance.currentLevel != null)
            {
                transform.SetParent(Levels.Instance.currentLevel.transform);
            }
            else
            {
                // With no level active yet, the template at sceneLevelNumber is used instead;
                // reading that property may bump Levels.levelNumber past a multiple of the level
                // count.
                transform.SetParent(Levels.Instance.levels[Levels.Instance.sceneLevelNumber].gameObject.transform);
            }

            if (prefab != null)
            {
                if (Network.isServer)
                {
                    Network.Instantiate(prefab, transform.position, transform.rotation, 0);
                }
                // Every peer destroys its local copy, and only the server calls
                // Network.Instantiate, so one networked copy is created.
                Destroy(gameObject);
            }

        }
    }

    void OnEnable()
    {
        SyncObject();
    }




    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player" || coll.gameObject.tag == "Player2")
        {
            coll.gameObject.GetComponent<PlayerController>().gotHit(false);


            if (NetworkManager.isMultiplayer)
            {
                networkView.RPC("exploidTheMineRPC", RPCMode.All);
            }
            else
            {
                exploidTheMineRPC();
            }
        }
        else if (coll.gameObject.tag == "Enemy")
        {
            coll.gameObject.GetComponent<EnemyController>().enemyKilled();

            if (NetworkManager.isMultiplayer)
            {
                networkView.RPC("exploidTheMineRPC", RPCMode.All);
            }
            else
            {
                exploidTheMineRPC();
            }

        }
    }

    [RPC]
    void exploidTheMineRPC()
    {
        var newExplosion = Instantiate<GameObject>(explosion);
        newExplosion.transform.position = transform.position;

        CameraShake.Shake(0.5f, 0.005f);
        if (NetworkManager.isMultiplayer)
        {
            Network.RemoveRPCs(networkView.viewID);
            Network.Destroy(networkView.viewID);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
