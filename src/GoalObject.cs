/*
 * Goal marker whose sprite follows the IsActive reactive flag: c_active while the flag is true,
 * c_deactive otherwise. Initialize caches the renderer and AudioPlayer and shows the inactive
 * sprite. It then binds the flag for as long as this object lives. Edit mode forces the inactive
 * look without touching the flag, and play mode brings back the active look if the flag is still
 * set.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class GoalObject : MonoBehaviour
{
    [SerializeField]
    Sprite c_active;
    [SerializeField]
    Sprite c_deactive;

    SpriteRenderer spriteRenderer;
    AudioPlayer audioPlayer;

    public IObservable<Collider2D> OnTriggerEnter;
    public ReactiveProperty<bool> IsActive = new ReactiveProperty<bool>(false);

    public void Initialize()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        audioPlayer = GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
        OnTriggerEnter = this.OnTriggerEnter2DAsObservable();
        InActivate();

        // IsActiveの変更により視覚的に変化させる
        IsActive
            .Subscribe(isActive =>
            {
                if (isActive)
                {
                    Activate();
                }
                else
                {
                    InActivate();
                }
            })
            .AddTo(this);
    }

    public void SwitchToEditMode()
    {
        InActivate();
    }

    public void SwitchToPlayMode()
    {
        // Only restores the active sprite; when the flag is false the inactive sprite from edit
        // mode stays.
        if (IsActive.Value)
        {
            Activate();
        }
    }

    void Activate()
    {
        spriteRenderer.sprite = c_active;
    }

    void InActivate()
    {
        spriteRenderer.sprite = c_deactive;
    }

    public void ShotClearSE()
    {
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Goal);
    }
}
