/*
 * Opens the door while electricity is on by showing the open sprite and disabling both its own
 * collider and its first child's collider, and closes it again when electricity is off. Initialize
 * must run first to cache these components.
 */
using UnityEngine;

public class ElectricDoorBlock : BlockBehaviour
{
    [SerializeField]
    private Sprite openSprite;//開いた扉

    [SerializeField]
    private Sprite closeSprite;//閉じた扉

    private SpriteRenderer spriteRenderer;

    private BoxCollider2D boxCollider2D;
    private BoxCollider2D childBoxCollider2D;

    public override void Initialize()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        boxCollider2D = GetComponent<BoxCollider2D>();
        childBoxCollider2D = transform.GetChild(0).gameObject.GetComponent<BoxCollider2D>();
    }

    public override void TurnOnElectricity()
    {
        spriteRenderer.sprite = openSprite;
        boxCollider2D.enabled = false;
        childBoxCollider2D.enabled = false;
    }

    public override void TurnOffElectricity()
    {
        spriteRenderer.sprite = closeSprite;
        boxCollider2D.enabled = true;
        childBoxCollider2D.enabled = true;
    }
}
