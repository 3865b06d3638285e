/*
 * Increments the player's CantJumpCount on contact and decrements it on leaving, so each pair
 * keeps the counter balanced.
 */
using UnityEngine;

public class CantJumpBlock : BlockBehaviour
{
    public override void ApplyEffectOnEnter(PlayerModel playerModel)
    {
        playerModel.CantJumpCount++;
        Debug.Log("こんにちは");
    }

    public override void ApplyEffectOnExit(PlayerModel playerModel)
    {
        playerModel.CantJumpCount--;
        Debug.Log("さようなら");
    }
}
