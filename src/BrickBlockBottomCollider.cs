/*
 * Breaks the parent brick when the player enters this child trigger: after a short delay it hides
 * the parent sprite, turns off both colliders and plays a sound, and SwitchToEditMode turns all
 * three back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrickBlockBottomCollider : MonoBehaviour
{
    private SpriteRenderer blockRenderer;
    private BoxCollider2D collider2d;
    private BoxCollider2D parentColldier2d;
    private AudioPlayer audioPlayer;

    public void Initialize()
    {
        collider2d = GetComponent<BoxCollider2D>();
        blockRenderer = transform.parent.GetComponent<SpriteRenderer>();
        parentColldier2d = transform.parent.GetComponent<BoxCollider2D>();
        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
    }

    public void SwitchToEditMode()
    {
        collider2d.enabled = true;
        parentColldier2d.enabled = true;
        blockRenderer.enabled = true;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects tagged Player start the break; any other trigger contact is ignored.
        if (other.gameObject.tag == "Player")
        {
            StartCoroutine(Break());
        }
    }

    private IEnumerator Break()    
    {
        // The break happens three frames after the trigger, not in the same frame.
        yield return null;
        yield return null;
        yield return null;
        blockRenderer.enabled = false;
        parentColldier2d.enabled = false;
        collider2d.enabled = false;

        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Brickblock);
    }
}
