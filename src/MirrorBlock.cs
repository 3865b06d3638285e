/*
 * Mirror that bends laser beams and flips between its L and R shapes when electricity is switched
 * on or off. Initialize caches the name, sprite and collider points of both shape objects.
 * SwitchMirror copies the other shape's set onto this object. isR tells both SwitchMirror and
 * ChangeDirection which shape is current.
 */
using UnityEngine;

public class MirrorBlock : BlockBehaviour
{
    [SerializeField] private GameObject mirrorBlockL;
    [SerializeField] private GameObject mirrorBlockR;
    [SerializeField] private bool isR;

    SpriteRenderer spriteRenderer;
    PolygonCollider2D polygonCollider2D;

    string[] names;
    Sprite[] sprites;
    Vector2[][] pointsArray;

    public override void Initialize()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        polygonCollider2D = gameObject.GetComponent<PolygonCollider2D>();

        // Index 0 holds the L shape and index 1 the R shape in all three arrays.
        names = new string[2] { mirrorBlockL.name, mirrorBlockR.name };
        sprites = new Sprite[2]
        {
            mirrorBlockL.GetComponent<SpriteRenderer>().sprite,
            mirrorBlockR.GetComponent<SpriteRenderer>().sprite
        };
        pointsArray = new Vector2[2][]
        {
            mirrorBlockL.GetComponent<PolygonCollider2D>().points,
            mirrorBlockR.GetComponent<PolygonCollider2D>().points
        };
    }

    //鏡に電気を通した時に鏡の向きを変える
    public override void TurnOnElectricity()
    {
        // Both on and off simply toggle, so each change of power flips the mirror once.
        SwitchMirror();
    }

    //鏡の電気を切った時に鏡の向きを逆に変える
    public override void TurnOffElectricity()
    {
        SwitchMirror();
    }

    public ZENDENIA.Block.Laser.Direction ChangeDirection(ZENDENIA.Block.Laser.Direction old)
    {
        // With the R shape, a beam moving Down leaves Right and one moving Left leaves Up. The L
        // shape reverses these, so Down becomes Left and Left becomes Down.
        if (isR)
        {
            switch (old)
            {
                case ZENDENIA.Block.Laser.Direction.Down: return ZENDENIA.Block.Laser.Direction.Right;
                case ZENDENIA.Block.Laser.Direction.Up: return ZENDENIA.Block.Laser.Direction.Left;
                case ZENDENIA.Block.Laser.Direction.Left: return ZENDENIA.Block.Laser.Direction.Up;
                case ZENDENIA.Block.Laser.Direction.Right: return ZENDENIA.Block.Laser.Direction.Down;
            }
        }
        else
        {
            switch (old)
            {
                case ZENDENIA.Block.Laser.Direction.Down: return ZENDENIA.Block.Laser.Direction.Left;
                case ZENDENIA.Block.Laser.Direction.Up: return ZENDENIA.Block.Laser.Direction.Right;
                case ZENDENIA.Block.Laser.Direction.Left: return ZENDENIA.Block.Laser.Direction.Down;
                case ZENDENIA.Block.Laser.Direction.Right: return ZENDENIA.Block.Laser.Direction.Up;
            }
        }
        // Any value outside the four directions passes through unchanged.
        return old;
    }

    private void SwitchMirror()
    {
        if (isR)
        {
            gameObject.name = names[0];
            spriteRenderer.sprite = sprites[0];
            polygonCollider2D.points = pointsArray[0];
        }
        else
        {
            gameObject.name = names[1];
            spriteRenderer.sprite = sprites[1];
            polygonCollider2D.points = pointsArray[1];
        }
        // isR is flipped after copying, so it names the shape now shown. For example, from R it
        // copies index 0 and ends with isR false.
        isR = !isR;
    }
}
