/*
 * Starts enemy generation for one level, but only on the server or in single player. The
 * isGenerating flag turns repeat calls into no-ops until UnlockGenerator clears it.
 */
using UnityEngine;

public class Level : MonoBehaviour
{

    public EnemyToGenerate[] enemies;
    bool isGenerating;

    public void StartGeneratingEnemies(int difficultyLevel)
    {
        if (!NetworkManager.isMultiplayer || Network.isServer)
        {
            if (!isGenerating)
            {
                EnemiesFactory.Instance.cleanEnemies();

                // Deactivating and reactivating the factory object stops any coroutines running on
                // it before the generator is started again.
                EnemiesFactory.Instance.gameObject.SetActive(false);
                EnemiesFactory.Instance.gameObject.SetActive(true);
                EnemiesFactory.Instance.StartTheGenerator(enemies, difficultyLevel);
            }
            isGenerating = true;
        }
    }

    public void UnlockGenerator()
    {
        isGenerating = false;
    }


    // Update is called once per frame
    void Update()
    {

    }
}
