/*
 * Launches a player who touches the block by setting ExJumpPower to 8.3 and playing the jump
 * sound. Initialize must run first to find the scene object named AudioPlayer.
 */
using UnityEngine;

public class JumpBlock : BlockBehaviour
{
    //ジャンプブロックに乗った時のジャンプ力
    private const float jumpPower = 8.3f;

    private AudioPlayer audioPlayer;

    public override void Initialize()
    {
        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
    }

    public override void ApplyEffectOnEnter(PlayerModel playerModel)
    {
        playerModel.ExJumpPower = jumpPower;
        ShotSE();
    }

    void ShotSE()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Jumpblock);
    }
}
