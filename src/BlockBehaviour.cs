/*
 * Base class for stage blocks: every hook is an empty virtual, so subclasses override only the
 * mode switches, electricity states or player contact events they react to.
 */
using UnityEngine;

public class BlockBehaviour : MonoBehaviour
{
    [HideInInspector] public float bottomOfStage;

    public virtual void Initialize() { }

    public virtual void SwitchToPlayMode() { }

    public virtual void SwitchToEditMode() { }


    public virtual void TurnOnElectricity() { } //電気が通っているときの挙動

    public virtual void TurnOffElectricity() { }//電気が通っていないときの挙動


    public virtual void ApplyEffectOnEnter(PlayerModel playerModel) { }//playerに触れた時の挙動

    public virtual void ApplyEffectOnExit(PlayerModel playerModel) { }//playerに触れなくなった時の挙動
}
