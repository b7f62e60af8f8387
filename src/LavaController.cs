/*
 * Does nothing when hit. A bullet touching it turns off 2D collisions between layers 4 and 8
 * everywhere, not just here.
 */
using UnityEngine;

public class LavaController : MonoBehaviour {

    // Use this for initialization
    void Start () {
        
    }
    public void gotHit()
    {
        
    }

	void OnCollisionEnter2D(Collision2D coll)
	{
        if (coll.gameObject.tag == "Bullet")
        {
            Physics2D.IgnoreLayerCollision(4, 8);
        }
	}
}
