using UnityEngine;

public class MainMenu : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// Escape quits the application; Application.Quit has no effect in the editor.
		if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
		}
	}
}
