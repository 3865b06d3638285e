/*
 * Checkpoint that hides its sprite and collider when an object tagged Player enters its trigger,
 * and shows both again in edit mode. Initialize caches the components, finds the scene's
 * AudioPlayer and creates the trigger stream. It must run before the other methods, which use
 * those cached references.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    public IObservable<Collider2D> OnTriggerEnter;
    PolygonCollider2D polygonCollider;
    SpriteRenderer spriteRenderer;
    AudioPlayer audioPlayer;

    public void Initialize()
    {
        polygonCollider = GetComponent<PolygonCollider2D>();
        polygonCollider.enabled = true;

        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.enabled = true;

        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
        
        // Exposed publicly so other code can react to the same trigger entries as the hiding logic
        // below.
        OnTriggerEnter = this.OnTriggerEnter2DAsObservable();

        OnTriggerEnter
            .Where(other => other.gameObject.tag == "Player")
            .Subscribe(_ =>
             {
                 spriteRenderer.enabled = false;
                 polygonCollider.enabled = false;
             });
    }

    public void SwitchToEditMode()
    {
        polygonCollider.enabled = true;
        spriteRenderer.enabled = true;
    }

    public void ShotSE()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Checkpoint);
    }

    public void ShotSE_lastCheckPoint()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.All_checkpoints);
    }
}
