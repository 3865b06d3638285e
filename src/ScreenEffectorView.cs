/*
 * Plays the miss fade on this object's Animator and reports completion through OnFinished when the
 * private OnNext runs.
 */
using UnityEngine;
using UniRx;

public class ScreenEffectorView : MonoBehaviour
{
    public IObservable<Unit> OnFinished;
    private Subject<Unit> onFinished = new Subject<Unit>();
    private Animator animator;


    public void Initialize()
    {
        // OnFinished stays null until this call.
        OnFinished = onFinished;
        animator = GetComponent<Animator>();
    }

    public void SwitchToPlayMode()
    {
        transform.localScale = Vector3.zero;
    }

    public void PlayMissEffect()
    {
        animator.Play("fade_out-in");
    }

    private void OnNext()
    {
        onFinished.OnNext(Unit.Default);
    }
}
