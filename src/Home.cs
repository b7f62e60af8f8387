using UnityEngine;

/// <summary>
/// The home base. A bullet on it shows it destroyed and ends the game, once; a new co-op game
/// shows it whole again.
/// </summary>
public class Home : MonoBehaviour
{
    public static Home Instance;

    public Sprite homeSprite;
    public Sprite destroyedSprite;

    bool isDestroyed;

    void Start()
    {
        Instance = this;
    }

    public void died()
    {
        if (isDestroyed)
        {
            return;
        }
        isDestroyed = true;
        GetComponent<SpriteRenderer>().sprite = destroyedSprite;
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().GameOver();
    }

    public void Reset()
    {
        isDestroyed = false;
        GetComponent<SpriteRenderer>().sprite = homeSprite;
    }
}
