/*
 * Holds player movement state and block contact tracking. Horizontal speed is a base of ±2 plus an
 * offset, speedchange, that decays with each ReduceSpeedChange call and can be set from outside
 * only while IsPlayable. SetUnderBlock records the blocks hit on the left and right and fires
 * BlockBehaviour exit and enter effects only for blocks that changed. Effect colliders apply on
 * each ApplyEffectCollider call while they contain the player, and are dropped after their exit
 * callback. Reset restores the transform that Initialize recorded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class PlayerModel : MonoBehaviour
{
    const float speed = 2f, jumpPower = 4.85f, reduceSpeed = 0.935f;
    GameObject rightBlock, leftBlock;
    Vector3 initialPosition;
    Vector3 initialScale;
    public float ExJumpPower = 0;
    float bottomOfStage;
    float speedchange;
    List<EffectCollider> effectColliders = new List<EffectCollider>();

    bool canJump = true;

    public bool IsPlayable { get; set; }
    public int CantJumpCount { get; set; }

    /// <summary>
    /// Jumping needs both the flag and a zero CantJumpCount, so with a count of 2 it stays false
    /// until both are released. The setter changes only the flag.
    /// </summary>
    public bool CanJump { get { return canJump && CantJumpCount == 0; } set { canJump = value; } }

    public float Speedchange_X
    {
        set
        {
            // Writes are ignored while not playable; Reset and ReduceSpeedChange change the
            // backing field directly.
            if (!IsPlayable)
            {
                return;
            }
            speedchange = value;
        }
        get { return speedchange; }
    }

    /// <summary>
    /// With speedchange 1.5, right speed is 3.5 and left speed is -0.5, so the offset pushes both
    /// directions the same way.
    /// </summary>
    public float SpeedR { get { return speed + speedchange; } }
    public float SpeedL { get { return -speed + speedchange; } }
    public float SpeedU { get { return jumpPower; } }
    public Vector3 InitialScale { get { return initialScale; } }
    public Vector3 InitialPosition { get { return initialPosition; } }

    public void Initialize(float bottom)
    {
        bottomOfStage = bottom;
        initialPosition = transform.position;
        initialScale = transform.localScale;

        effectColliders = new List<EffectCollider>();
    }

    public void Reset(Rigidbody2D rigid)
    {
        rigid.velocity = Vector3.zero;
        transform.localScale = InitialScale;
        transform.position = InitialPosition;
        speedchange = 0;
        ExJumpPower = 0;
        CantJumpCount = 0;
        effectColliders = new List<EffectCollider>();

        rightBlock = null;
        leftBlock = null;
    }

    public bool IsOutOfStage(float y)
    {
        return y < bottomOfStage;
    }

    public void ReduceSpeedChange()
    {
        // Each call multiplies by 0.935 and snaps to zero inside ±0.05. Starting from 1.0, it
        // takes 45 calls to reach zero.
        speedchange = speedchange * reduceSpeed;
        if (speedchange < 0.05f && speedchange > -0.05f)
        {
            speedchange = 0f;
        }
    }

    public void AddEffectCollider(EffectCollider collider)
    {
        // Stops duplicates, so one collider's effect is applied only once per ApplyEffectCollider
        // call.
        if (!effectColliders.Contains(collider))
        {
            effectColliders.Add(collider);
        }
    }

    public void RemoveEffectCollider(EffectCollider collider)
    {
        effectColliders.Remove(collider);
    }

    public void ApplyEffectCollider()
    {
        Vector2 pos = transform.position;
        // Removal is deferred to a second loop because changing a List during foreach throws.
        List<EffectCollider> removeList = new List<EffectCollider>();
        foreach (EffectCollider collider in effectColliders)
        {
            if (!collider.InPlayer(pos))
            {
                removeList.Add(collider);
                collider.ExitPlayerCollider();
            }
            else
            {
                collider.ApplyEffect();
            }
        }

        foreach (EffectCollider collider in removeList)
        {
            effectColliders.Remove(collider);
        }
    }

    public void SetUnderBlock(RaycastHit2D hitL, RaycastHit2D hitR)
    {
        // The previous contacts are kept so the exit and enter checks can tell which blocks
        // changed.
        GameObject beforeL = leftBlock, beforeR = rightBlock;
        // A RaycastHit2D converts to true only when it hit a collider.
        leftBlock = hitL ? hitL.collider.gameObject : null;
        rightBlock = hitR ? hitR.collider.gameObject : null;

        // Exit effects of blocks that were left run before enter effects of new blocks within the
        // same call.
        ApplyEffectOnExit(beforeL, beforeR);
        ApplyEffectOnEnter(beforeL, beforeR);
    }

    public bool IsOnGround()
    {
        return leftBlock != null || rightBlock != null;
    }

    /// <summary>
    /// Each yield null waits one frame, so the flag returns after remainFrame frames. With 0, it is
    /// set on the first step of the coroutine.
    /// </summary>
    public IEnumerator EnableToJump(int remainFrame)
    {
        for(int i=0; i<remainFrame; i++)
        {
            yield return null;
        }

        CanJump = true;
    }

    void ApplyEffectOnEnter(GameObject beforeL, GameObject beforeR)
    {
        // Fires only for a block that was under neither side before. Moving from A|B to B|C enters
        // only C, while the exit pass handles A.
        if (leftBlock && leftBlock != beforeL && leftBlock != beforeR)
        {
            leftBlock.GetComponent<BlockBehaviour>().ApplyEffectOnEnter(this);
        }
        // The last check stops a second enter call when both sides stand on the same block.
        if (rightBlock && rightBlock != beforeL && rightBlock != beforeR && leftBlock != rightBlock)
        {
            rightBlock.GetComponent<BlockBehaviour>().ApplyEffectOnEnter(this);
        }
    }

    void ApplyEffectOnExit(GameObject beforeL, GameObject beforeR)
    {
        // Mirrors the enter rules: a block fires only if it is under neither side now, and one
        // block under both old sides fires once.
        if (beforeL && beforeL != leftBlock && beforeL != rightBlock)
        {
            beforeL.GetComponent<BlockBehaviour>().ApplyEffectOnExit(this);
        }
        if (beforeR && beforeR != leftBlock && beforeR != rightBlock && beforeL != beforeR)
        {
            beforeR.GetComponent<BlockBehaviour>().ApplyEffectOnExit(this);
        }
    }
}
