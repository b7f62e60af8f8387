using UnityEngine;

/// <summary>
/// The home base. A bullet on it shows it destroyed and ends the game; a new co-op game shows it
/// whole again.
/// </summary>
public class Home : MonoBehaviour
{
    public static Home Instance;

    public Sprite homeSprite;
    public Sprite destroyedSprite;

    void Start()
    {
        Instance = this;
    }

    public void died()
    {
        GetComponent<SpriteRenderer>().sprite = destroyedSprite;
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().GameOver();
    }

    public void Reset()
    {
        GetComponent<SpriteRenderer>().sprite = homeSprite;
    }
}
