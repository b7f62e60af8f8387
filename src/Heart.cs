/*
 * On pickup gives the collecting player one extra life and 20 score.
 */
using UnityEngine;

public class Heart : Perk
{
    public override void OnPlayerEnter(PlayerController playerController)
    {
        playerController.lives++;
		playerController.score += 20;
    }
}
