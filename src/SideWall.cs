using UnityEngine;

/// <summary>
/// Only carries a MoveDirection value for this wall.
/// </summary>
public class SideWall : MonoBehaviour {

    public MoveDirection direction;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
