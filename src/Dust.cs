using UnityEngine;
using System.Collections;

public class Dust : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
        StartCoroutine(destroyExplosion());
	}

    /// <summary>
    /// Removes the dust one second after it spawns.
    /// </summary>
    IEnumerator destroyExplosion()
    {

        yield return new WaitForSeconds(1f);
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update()
	{
	
	}
}
