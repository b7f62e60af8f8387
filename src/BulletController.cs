/*
 * Moves a bullet along its local down axis each physics step and sorts whatever it hits by tag. It
 * passes damage to bricks, enemies, players or home, then spawns dust and removes itself.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{

    public float speed;
    public CharacterType shooter;
    public GameObject dust;

    private bool hasCollidedWithEnv = false;

    // Use this for initialization
    void Start()
    {
    }

    void FixedUpdate()
    {
        if (!hasCollidedWithEnv)
        {
            transform.Translate(-Vector3.up * speed);
        }
    }
   
    void OnCollisionEnter2D(Collision2D coll)
    {
        Hit(coll.gameObject);
    }

    void Hit(GameObject hitObject)
    {
        // Only a player's bullet hitting an Env object plays the hit sound.
        if (hitObject.tag != "Player" && shooter == CharacterType.player && hitObject.tag == "Env")
        {
            Sounds.Instance.playHit();
        }

        if (hitObject.tag == "Env")
        {
            if (hitObject.GetComponent<BrickController>() != null)
            {
                hitObject.GetComponent<BrickController>().gotHit();

            }
            displayDust();
            Destroy(this.gameObject);
        }
        else if (hitObject.tag == "Enemy" && shooter != CharacterType.enemy)
        {
            // Enemy and player damage is applied only in single player or on the server, but every
            // peer shows the dust and destroys the bullet.
            if (!NetworkManager.isMultiplayer || Network.isServer)
            {
                hitObject.GetComponent<EnemyController>().gotHit();
            }
            displayDust();
            Destroy(this.gameObject);
        }
        else if (hitObject.tag == "Player" && shooter != CharacterType.player)
        {
            if (!NetworkManager.isMultiplayer || Network.isServer)
            {
                hitObject.GetComponent<PlayerController>().gotHit(false);
            }
            displayDust();
            Destroy(this.gameObject);
        }
        else if (hitObject.tag == "Player2" && shooter != CharacterType.player)
        {
            if (!NetworkManager.isMultiplayer || Network.isServer)
            {
                hitObject.GetComponent<PlayerController>().gotHit(true);
            }
            displayDust();
            Destroy(this.gameObject);
        }
        else if (hitObject.tag == "Bullet")
        {
            displayDust();
            Destroy(this.gameObject);
        }
        else if (hitObject.tag == "Home")
        {
            hitObject.GetComponent<Home>().died();
            displayDust();
            Destroy(this.gameObject); 
        }
    }

    void displayDust()
    {
        GameObject dustInstance = Instantiate(dust);
        dustInstance.transform.position = this.transform.position;
    }
}
