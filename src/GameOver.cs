using UnityEngine;

public class GameOver : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Multiplayer replay goes through the network manager. Offline, the click plays and the
    /// current scene reloads.
    /// </summary>
    public void Replay()
    {
		if (NetworkManager.isMultiplayer)
		{
			NetworkManager.Instance.Replayed();
		}
		else
		{
			Sounds.Instance.playButtonClicked();
			Application.LoadLevel(Application.loadedLevel);
		}
    }
}
