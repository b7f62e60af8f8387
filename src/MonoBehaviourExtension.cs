/*
 * In multiplayer, SyncObject swaps this local object for a networked copy of prefab. The server
 * Network.Instantiates it at the same position and rotation under the template level at
 * sceneLevelNumber, and every peer destroys the local original.
 */
using UnityEngine;
using Network = UnityEngine.Network;

public class MonoBehaviourExtension : MonoBehaviour
{

    public GameObject prefab;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SyncObject()
    {
        if (NetworkManager.isMultiplayer)
        {
            if (prefab != null)
            {
                if (Network.isServer)
                {
                    GameObject newGameObject = (GameObject) Network.Instantiate(prefab, transform.position, transform.rotation, 0);
                    newGameObject.transform.SetParent(Levels.Instance.levels[Levels.Instance.sceneLevelNumber].gameObject.transform);
                }
                Destroy(gameObject);
            }
            Debug.Log("OnEnable Multiplayer");
        }
    }
}
