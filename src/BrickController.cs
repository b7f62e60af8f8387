/*
 * Tracks hits on a brick, changing its sprite after the first and second hit and destroying it on
 * the third. In multiplayer, enabling it parents it under the current level, or the scene's level
 * when there is none.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BrickController : MonoBehaviour
{
	public int gotHitTimes = 0;

	public Sprite sprite0Hit;
	public Sprite sprite1Hit;
	public Sprite sprite2Hit;

	public GameObject prefab;

	public void SyncObject()
    {
		if (NetworkManager.isMultiplayer)
		{
            if (Levels.Instance.currentLevel != null)
            {
                transform.SetParent(Levels.Instance.currentLevel.transform);
            }
            else
            {
                transform.SetParent(Levels.Instance.levels[Levels.Instance.sceneLevelNumber].gameObject.transform);
            }

			// With a prefab set, only the server spawns a networked copy. Every peer destroys the
			// local original, so one synced brick remains.
			if (prefab != null)
			{
                if (Network.isServer)
                {
					Network.Instantiate(prefab, transform.position, transform.rotation, 0);
                }
				Destroy(gameObject);
			}
		}
    }

    void OnEnable()
    {
        SyncObject();
    }


	public void gotHit()
	{
		// Example: the first hit shows sprite1Hit and the second shows sprite2Hit. The third
		// destroys the brick through Network.Destroy in multiplayer. Any later count matches no
		// branch.
		gotHitTimes++;
		if (gotHitTimes == 1)
		{
			GetComponent<SpriteRenderer>().sprite = sprite1Hit;
		}
		else if (gotHitTimes == 2)
		{
			GetComponent<SpriteRenderer>().sprite = sprite2Hit;
		}
		else if (gotHitTimes == 3)
		{
            if (NetworkManager.isMultiplayer)
            {
                Network.Destroy(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
		}
	}
}
