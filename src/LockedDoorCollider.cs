/*
 * Exposes the trigger-stay stream of its object. OnStay stays null until Initalize is called.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class LockedDoorCollider : MonoBehaviour
{
    public IObservable<Collider2D> OnStay;

    public void Initalize()
    {
        OnStay = this.OnTriggerStay2DAsObservable();
    }
}
