/*
 * On pickup adds 40 to the collecting player's score and calls the enemy factory's killThemAll
 * with true.
 */
using UnityEngine;

public class Grenade : Perk
{
    GameObject[] enemies;

    public NetworkView networkView;

    public override void OnPlayerEnter(PlayerController playerController)
    {
      
		playerController.score += 40;
        EnemiesFactory.Instance.killThemAll(true);
    
    }
}
