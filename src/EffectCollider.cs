/*
 * Base class for effect areas: it records the block centre at Initialize and offers InPlayer to
 * test whether the player still overlaps that box, while ApplyEffect and ExitPlayerCollider are
 * empty hooks for subclasses.
 */
using UnityEngine;

public class EffectCollider : MonoBehaviour
{
    private BoxCollider2D boxCollider;
    private Vector2 colliderCenterPosition;//ブロックの中心位置

    private float epcilon = 0.05f;//この数値以上playerの位置がずれると効果コライダーに反応しない


    public virtual void Initialize()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        colliderCenterPosition = gameObject.transform.position;
    }

    public virtual void ApplyEffect()//playerにエフェクトを適用する
    {}

    public virtual void ExitPlayerCollider()//playerがコライダーから出た状態
    {}


    //playerと自分の位置の差
    public virtual bool InPlayer(Vector2 playerPos)
    {
        float player_x = playerPos.x;
        float player_y = playerPos.y;

        //ブロックの右側でなおかつブロックに触れて離れたとき
        if (player_x - 0.3f - epcilon > colliderCenterPosition.x + boxCollider.size.x/2) return false;

        //ブロックの左側でなおかつブロックに触れて離れたとき
        if (player_x + 0.3f + epcilon < colliderCenterPosition.x - boxCollider.size.x/2) return false;

        //ブロックの上側でなおかつブロックに触れて離れたとき
        if (player_y - 0.3f - epcilon > colliderCenterPosition.y + boxCollider.size.y/2) return false;

        //ブロックの下側でなおかつブロックに触れて離れたとき
        if (player_y + 0.3f + epcilon < colliderCenterPosition.y - boxCollider.size.y/2) return false;
        
        return true;
    }
}
