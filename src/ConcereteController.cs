using UnityEngine;

public class ConcereteController : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
       
	}

    /// <summary>
    /// Empty, so concrete absorbs hits without ever changing or breaking.
    /// </summary>
    public void gotHit()
    {

    }
}
