/*
 * On pickup adds 30 score, then calls the player's stopEnemy and the enemy factory's stopThemAll.
 */
using UnityEngine;
using Network = UnityEngine.Network;

public class Clock : Perk
{
    public override void OnPlayerEnter(PlayerController playerController)
    {
		playerController.score += 30;
        playerController.stopEnemy();
        EnemiesFactory.Instance.stopThemAll();
    }
}
