using UnityEngine;
using System.Collections;

public class Explosion : MonoBehaviour {

	// Use this for initialization
	void Start () {
        StartCoroutine(destroyExplosion());
	}

    /// <summary>
    /// Removed two seconds after spawning, twice as long as dust.
    /// </summary>
    IEnumerator destroyExplosion()
    {

        yield return new WaitForSeconds(2f);
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
