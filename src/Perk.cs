/*
 * Base for pickups: a perk lasts 10 seconds unless collected. When either player touches it, it
 * plays a sound, spawns a score particle, applies the subclass's OnPlayerEnter effect and removes
 * itself, with a networked destroy in multiplayer.
 */
using UnityEngine;
using System.Collections;
using Network = UnityEngine.Network;

public abstract class Perk : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (!NetworkManager.isMultiplayer)
        {
            // Single player uses Unity's delayed Destroy; multiplayer needs Network.Destroy so
            // every peer drops the object, hence the coroutine.
            Destroy(gameObject, 10);
        }
        else
        {
            StartCoroutine(waitAndDestroy());
            // Both player references are looked up once here, so a Player2 object must already
            // exist when a multiplayer perk starts.
            playerController1 = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
            playerController2 = GameObject.FindGameObjectWithTag("Player2").GetComponent<PlayerController>();
        }
    }

    public PlayerController playerController1;

    public PlayerController playerController2;

    IEnumerator waitAndDestroy()
    {
        yield return new WaitForSeconds(10);
        Network.Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player" || coll.gameObject.tag == "Player2")
        {
			Sounds.Instance.playPerk ();
			coll.gameObject.GetComponent<ScoreParticle>().CreateScoreParticle(transform.position);

            OnPlayerEnter(coll.gameObject.GetComponent<PlayerController>());

            if (NetworkManager.isMultiplayer)
            {
                Network.Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public abstract void OnPlayerEnter(PlayerController playerController);
}
