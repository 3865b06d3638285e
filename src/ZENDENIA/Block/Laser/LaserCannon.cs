/*
 * Builds a laser beam from segment objects and keeps it matched to what it hits. GenerateLaser
 * casts twin rays, lays one-unit segments up to the hit point plus a shortened last piece, and on
 * hitting a Mirror spawns a chained cannon that repeats this in the bent direction. While active,
 * a per-frame check casts again and rebuilds the beam and its downstream chain when the hit
 * changes. Beam pieces are children of the cannon, and edit mode tears the chain down recursively.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace ZENDENIA.Block.Laser
{
    public class LaserCannon : MonoBehaviour
    {
        [SerializeField] private GameObject laser;
        [SerializeField] private GameObject firstLaser;
        [SerializeField] private GameObject lastLaser;
        [SerializeField]
        private GameObject laserCannnon;

        private bool isActive;
        private Direction direction;
        private Vector3 directionVec;
        /// <summary>
        /// Used both as the ray length and as the maximum number of segments laid.
        /// </summary>
        private int distance = 30;
        /// <summary>
        /// Sentinel stored in irradiatedPoint, meaning the last cast hit nothing.
        /// </summary>
        private Vector2 infinityVec = new Vector2(1000f, 1000f);
        /// <summary>
        /// Half a cell. It is the distance from a cell centre to its edge and the gap between a
        /// mirror and its chained cannon.
        /// </summary>
        const float offset = 0.5f;
        /// <summary>
        /// Minimum shift of the hit point, in units, that triggers a rebuild.
        /// </summary>
        const float epsilon = 0.1f;

        IDisposable updateEvent;
        /// <summary>
        /// Last hit point of this beam, or infinityVec when nothing was hit.
        /// </summary>
        Vector2 irradiatedPoint;
        /// <summary>
        /// Cannon spawned when this beam hits a mirror.
        /// </summary>
        LaserCannon next;

        public void Initialize(Direction direction)
        {
            irradiatedPoint = infinityVec;
            this.direction = direction;
            directionVec = DirectionHelper.ToVector3(direction);
        }

        public void SwitchToPlayMode()
        {
            SetEvent();
        }

        public void SwitchToEditMode()
        {
            isActive = false;
            // The subscription exists only after SetEvent, so this check covers a cannon that
            // never entered play mode.
            if (updateEvent != null)
            {
                updateEvent.Dispose();
            }
            DestroyLaser();
            // Each chained cannon clears its own chain before being destroyed, so everything
            // behind this cannon is removed.
            if (next != null)
            {
                next.SwitchToEditMode();
                Destroy(next.gameObject);
                next = null;
            }
        }

        // UpdateのRaycastを購読
        private void SetEvent()
        {
            updateEvent = this.UpdateAsObservable().Where(_ => isActive)
                .Subscribe(_ =>
                   {
                       var hit = Raycast();
                       // Rebuilds when an existing hit point moves by 0.1 or more, for example
                       // from x=5.2 to 5.0.
                       if (Vector2.Distance(hit.point, irradiatedPoint) >= epsilon && irradiatedPoint != infinityVec)
                       {
                           RegenerateLaser();
                       }
                       // Also rebuilds when the beam had hit nothing and now hits something.
                       if (irradiatedPoint == infinityVec && hit) // 衝突点にかすりそうなとき
                       {
                           RegenerateLaser();
                       }
                   });
        }

        //Laser生成の呼び出し元はここだけ
        public void GenerateLaser()
        {
            isActive = true;
            var hit = Raycast();

            MakeFirstLaser();
            if (hit)
            {
                irradiatedPoint = hit.point;
                if (hit.collider.gameObject.tag == "Mirror")
                {
                    var mirrorPos = hit.collider.transform.position;
                    // The mirror's current shape decides the outgoing direction. The next cannon
                    // starts half a unit from the mirror centre in that direction.
                    var newDir = hit.collider.gameObject.GetComponent<MirrorBlock>().ChangeDirection(direction);
                    GenerateNextCannon(mirrorPos, newDir);
                    var hitMirrorLaser = MakeHitMirrorLaser(mirrorPos);
                    // The piece covering the mirror is parented here so that DestroyLaser removes
                    // it with the rest of the beam.
                    hitMirrorLaser.transform.SetParent(gameObject.transform);
                }
            }
            else
            {
                irradiatedPoint = infinityVec;
            }
            SetLaserImage(); // ここでImageを作っていく
        }

        GameObject MakeHitMirrorLaser(Vector3 mirrorPos)
        {
            var pos = mirrorPos;
            pos.z = 2;
            var rotation = DirectionHelper.ToQuaternion(direction);
            GameObject hitMirrorLaser = Instantiate(lastLaser, pos, rotation);
            hitMirrorLaser.GetComponent<Laser>().Initialize();

            return hitMirrorLaser;
        }

        // レーザが衝突する点をセットして返す
        private RaycastHit2D Raycast()
        {
            RaycastHit2D hit0;
            RaycastHit2D hit1;
            switch (direction)
            {
                case Direction.Left:
                case Direction.Right:
                    // Two parallel rays, 0.15 either side of the centre line, catch objects that
                    // touch only one side of the beam.
                    hit0 = Physics2D.Raycast(transform.position + new Vector3(0, 0.15f, 0), directionVec, distance, CollisionMask());
                    hit1 = Physics2D.Raycast(transform.position + new Vector3(0, -0.15f, 0), directionVec, distance, CollisionMask());
                    break;
                default: // Up,Down
                    hit0 = Physics2D.Raycast(transform.position + new Vector3(0.15f, 0, 0), directionVec, distance, CollisionMask());
                    hit1 = Physics2D.Raycast(transform.position + new Vector3(-0.15f, 0, 0), directionVec, distance, CollisionMask());
                    break;
            }

            // A zero distance is treated as no hit, so the other ray is used. Otherwise the nearer
            // hit wins, so 3.2 and 4.0 give 3.2; if both distances are zero, hit1 is returned.
            if (hit0.distance == 0)
            {
                return hit1;
            }
            else if (hit1.distance == 0)
            {
                return hit0;
            }
            else
            {
                return hit0.distance < hit1.distance ? hit0 : hit1;
            }
        }

        // 鏡が置かれた時に呼ばれて、次のレーザ砲台を生成する
        private void GenerateNextCannon(Vector3 pos, Direction newDir)
        {
            // The prefab reference is copied into the new instance so it can spawn further cannons
            // at later mirrors.
            next = Instantiate(laserCannnon, pos + DirectionHelper.ToVector3(newDir) * offset, Quaternion.identity).GetComponent<LaserCannon>();
            next.laserCannnon = laserCannnon;
            next.transform.SetParent(transform.parent);
            next.Initialize(newDir);
            next.SetEvent();
            next.GenerateLaser();
            next.isActive = true;
        }

        // 当たり判定を再生成する。
        private void RegenerateLaser()
        {
            DestroyLaser();
            if (next != null)
            {
                // The whole downstream chain is removed first, since the new beam may reach a
                // different mirror or none.
                next.DestroyLaserCannon();
            }
            GenerateLaser();
        }

        // レーザを再生成する
        private void SetLaserImage()
        {
            var putPos = CreateSettingLaserPosition();
            var rotation = DirectionHelper.ToQuaternion(direction);
            // Example, direction Right, cannon at x=2.3, hit at x=5.2: segments go at 3 and 4
            // because 5.2 is at least 3.5 and 4.5. At 5 the check fails, the edge is 4.5, and a
            // last piece centred at 4.85 with length 0.7 is placed.
            for (int i = 0; i < distance; ++i)
            {
                if (IsPositionEmpty(putPos))
                {
                    GameObject putLaser = Instantiate(laser, putPos, rotation);
                    putLaser.GetComponent<Laser>().Initialize();
                    // The position advances only after a full segment; the shortened piece ends
                    // the loop.
                    putPos += directionVec;
                    putLaser.transform.SetParent(transform);
                }
                else
                {
                    var edgeVec = GetEdgeVector(putPos);
                    var irradiateVec = (Vector3)irradiatedPoint;
                    GameObject hitLaser;
                    switch (direction)
                    {
                        case Direction.Left:
                        case Direction.Right:
                            putPos = new Vector3((edgeVec.x + irradiateVec.x) / 2, edgeVec.y, edgeVec.z);
                            hitLaser = Instantiate(laser, putPos, rotation); break;
                        default:
                            putPos = new Vector3(edgeVec.x, (edgeVec.y + irradiatedPoint.y) / 2, edgeVec.z);
                            hitLaser = Instantiate(laser, putPos, rotation); break;
                    }
                    hitLaser.GetComponent<Laser>().Initialize();
                    // Scaling x lengthens the piece along the beam because the rotation turns its
                    // local x axis onto the beam direction.
                    hitLaser.transform.localScale = CalculateLastLaserSize((irradiateVec - edgeVec));
                    hitLaser.transform.SetParent(transform);
                    break;
                }
            }
        }

        private void MakeFirstLaser()
        {
            // One step back from the first segment cell, which puts this piece on the cannon's own
            // cell.
            var putPos = CreateSettingLaserPosition() - directionVec;
            var rotation = DirectionHelper.ToQuaternion(direction);
            GameObject putLaser = Instantiate(firstLaser, putPos, rotation);
            putLaser.GetComponent<Laser>().Initialize();

            putLaser.transform.SetParent(gameObject.transform);
        }

        private void DestroyLaser()
        {
            // Destroys every child, including segments and the mirror piece. Chained cannons are
            // parented to this cannon's parent, so they are not affected.
            foreach (Transform childTransform in gameObject.transform)
            {
                Destroy(childTransform.gameObject);
            }
        }

        private void DestroyLaserCannon()
        {
            DestroyLaser();
            if (next != null)
            {
                next.DestroyLaserCannon();
                next = null;
            }
            Destroy(gameObject);
        }

        private int CollisionMask()
        {
            // Rays pass through the three named layers and through layer 2, Unity's built-in
            // Ignore Raycast layer.
            var mask = ~LayerMask.GetMask("Blocks/Pierceable", "Blocks/Laser", "Check and Goal");
            mask &= ~(1 << 2);
            return mask;
        }

        private Vector3 CreateSettingLaserPosition()
        {
            switch (direction)
            {
                case Direction.Right:
                case Direction.Up:
                    // Right and Up round down and Left and Down round up, then the position steps
                    // one cell out. For example, x=2.3 gives 3 moving Right and 2 moving Left.
                    return new Vector3(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.y), 2) + directionVec;
                default:
                    return new Vector3(Mathf.Ceil(transform.position.x), Mathf.Ceil(transform.position.y), 2) + directionVec;
            }
        }

        private bool IsPositionEmpty(Vector3 pos)
        {
            // With no hit, every cell counts as free, so the loop lays all 30 segments.
            if (irradiatedPoint == infinityVec)
            {
                return true;
            }

            switch (direction)
            {
                case Direction.Left:
                    // A cell is free only when the hit point lies at or beyond its far edge, half
                    // a unit from its centre.
                    return irradiatedPoint.x <= pos.x - 0.5;
                case Direction.Right:
                    return irradiatedPoint.x >= pos.x + 0.5;
                case Direction.Up:
                    return irradiatedPoint.y >= pos.y + 0.5;
                case Direction.Down:
                    return irradiatedPoint.y <= pos.y - 0.5;
            }
            return false;
        }

        private Vector3 GetEdgeVector(Vector3 putPos)
        {
            // Returns the cell's near edge, the side facing the cannon.
            switch (direction)
            {
                case Direction.Left: return putPos + new Vector3(offset, 0, 0);
                case Direction.Right: return putPos + new Vector3(-offset, 0, 0);
                case Direction.Up: return putPos + new Vector3(0, -offset, 0);
                case Direction.Down: return putPos + new Vector3(0, offset, 0);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Length of the last piece along the beam, taken as an absolute value so it stays positive
        /// for Left and Down.
        /// </summary>
        private Vector3 CalculateLastLaserSize(Vector3 length)
        {
            switch (direction)
            {
                case Direction.Left:
                case Direction.Right:
                    return new Vector3(Math.Abs(length.x), 1, 1);
                case Direction.Up:
                case Direction.Down:
                    return new Vector3(Math.Abs(length.y), 1, 1);
            }
            return new Vector3(1, 1, 1);
        }
    }
}
