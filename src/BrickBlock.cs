/*
 * Brick block that hands its setup and edit-mode reset to the bottom collider found as its first
 * child.
 */
using UnityEngine;

public class BrickBlock : BlockBehaviour
{
    private BrickBlockBottomCollider bottom;

    public override void Initialize()
    {
        bottom = transform.GetChild(0).GetComponent<BrickBlockBottomCollider>();
        bottom.Initialize();
    }

    public override void SwitchToEditMode()
    {
        bottom.SwitchToEditMode();
    }
}
