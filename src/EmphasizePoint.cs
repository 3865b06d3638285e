/*
 * Moves the object up and down around its starting point by at most a quarter unit, repeating
 * every π seconds.
 */
using UnityEngine;
public class EmphasizePoint : MonoBehaviour
{
    Vector2 initialPosition;

    void Start()
    {
        initialPosition = transform.position;
    }

    void Update()
    {
        // 三角関数を利用して、往復するための値を取得する
        float val = Mathf.Sin(Time.time * 2) / 4;

        // Y座標を更新する
        Vector2 pos = initialPosition;
        pos.y = initialPosition.y + val;
        transform.position = pos;
    }
}
