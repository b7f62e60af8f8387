/*
 * On pickup passes BULLET_PROOF_TIME (10) to the player's becommingBulletProof and adds 20 score.
 */
using UnityEngine;

public class Shield : Perk
{
    private const float BULLET_PROOF_TIME = 10;

    public override void OnPlayerEnter(PlayerController playerController)
    {
        playerController.becommingBulletProof(BULLET_PROOF_TIME);
		playerController.score += 20;
    }
}
