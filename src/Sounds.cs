/*
 * Holds the game's audio sources, plays effects and music on request, and stores the player's
 * sound on/off choice. Start loads the saved choice (sound on when none is saved), applies it,
 * publishes the shared Instance and starts the menu music. ChangeSound saves a new choice. Muting
 * sets the global listener volume, so it silences every source at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sounds : MonoBehaviour
{

    public AudioSource explosion;
    public AudioSource shoot;
    public AudioSource hit;
    public AudioSource perk;
    public AudioSource buttonClicked;

    public AudioSource menuMusic;
    public AudioSource music1;
    public AudioSource music2;

    public Toggle soundToggle;
    public static bool isSoundEnabled = false;

    public static Sounds Instance;

    void Start()
    {
        // A missing key means sound on; a stored 1 means on and any other value means off.
        if (PlayerPrefs.HasKey("soundEnabled"))
        {
            if (PlayerPrefs.GetInt("soundEnabled") == 1)
            {
                isSoundEnabled = true;
            }
            else
            {
                isSoundEnabled = false;
            }

        } else {
            isSoundEnabled = true;
        }
        applySoundChanges(isSoundEnabled);
        // Instance is null until this Start runs, so earlier calls through Sounds.Instance would
        // find nothing.
        Instance = this;
        playMenuMusic();
        soundToggle.isOn = isSoundEnabled;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Saves 1 or 0 under "soundEnabled" right away, then applies it.
    /// </summary>
    public void ChangeSound(bool isEnabled)
    {
        isSoundEnabled = isEnabled;

        int SoundOnOffValue = isEnabled? 1 : 0;

        PlayerPrefs.SetInt("soundEnabled", SoundOnOffValue);
        PlayerPrefs.Save();

        applySoundChanges(isEnabled);
    }



    void applySoundChanges(bool enabled) {
        if (enabled)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }
    }

    public void playExplosion()
    {
        explosion.Play();
    }
    public void playShoot()
    {
        shoot.Play();
    }
    public void playHit()
    {
        hit.Play();
    }
    public void playPerk()
    {
        perk.Play();
    }

    public void playButtonClicked()
    {
        buttonClicked.Play();
    }

    /// <summary>
    /// Each music method stops the other two tracks first, so only one plays at a time.
    /// </summary>
    public void playMenuMusic() {
        music1.Stop();
        music2.Stop();
        menuMusic.Play();
    }

    public void playMusic1() {
        music2.Stop();
        menuMusic.Stop();
        music1.Play();
    }

    public void playMusic2()
    {
        music1.Stop();
        menuMusic.Stop();
        music2.Play();
    }
}
