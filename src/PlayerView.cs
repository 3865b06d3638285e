/*
 * Wraps the player's Animator and sound effects: the Ground bool drives the grounded animation,
 * and each Play method forwards a named effect to the AudioPlayer found by tag. Initialize must
 * run first to cache both.
 */
using UnityEngine;

public class PlayerView : MonoBehaviour
{
    private Animator animator;

    private AudioPlayer audioPlayer;

    public void Initialize()
    {
        animator = GetComponent<Animator>();
        audioPlayer = GameObject.FindGameObjectWithTag("AudioPlayer").GetComponent<AudioPlayer>();
    }

    public void PlayAnimation()
    {
        animator.SetBool("Ground",true);
    }

    public void StopAnimation()
    {
        animator.SetBool("Ground",false);
    } 

    public void PlayJumpSE()
    {
        PlaySE(AudioPlayer.NameOfSE.Jump);
    }
    public void PlayJumpMissSE()
    {
        PlaySE(AudioPlayer.NameOfSE.Jump_miss);
    }
    public void PlayMissSE()
    {
        PlaySE(AudioPlayer.NameOfSE.Miss);
    }
    private void PlaySE(AudioPlayer.NameOfSE nameOfSE)
    {
        audioPlayer.PlaySE(nameOfSE);
    }
}
