/*
 * Makes a pushable box that stays pinned to its start position in edit mode and moves under
 * physics in play mode. Four child trigger areas feed it: players pushing from the side set a
 * one-frame horizontal velocity, a player below pushes on it or is marked dead if grounded, and
 * overlap with a Blocks/Appearable object hides the box. Pushes are stored in exVelocity, then
 * applied and cleared by a per-frame play-mode update, which also hides the box once it falls
 * below bottomOfStage.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

namespace ZENDENIA.Block.Box
{
    public class BoxBlock : BlockBehaviour
    {
        private Rigidbody2D rigid;
        private BoxCollider2D boxCollider;
        private Vector3 initialPosition;

        private bool isActive;

        /// <summary>
        /// Holds pushes until the next play-mode frame applies them; each component is reset to 0
        /// once used.
        /// </summary>
        private Vector2 exVelocity = new Vector2(0, 0);
        public float ExVelocityX { set => exVelocity.x = value; }
        /// <summary>
        /// Only positive values are stored, so a non-positive write leaves the pending vertical
        /// push unchanged.
        /// </summary>
        public float ExVelocityY { set => exVelocity.y = value > 0 ? value : exVelocity.y; }
        private AudioPlayer audioPlayer;

        public override void Initialize()
        {
            rigid = GetComponent<Rigidbody2D>();
            initialPosition = transform.position;
            InitializeColliders();

            audioPlayer = GameObject.FindWithTag("AudioPlayer").GetComponent<AudioPlayer>();

            //編集モードのとき
            this.UpdateAsObservable()
                .Where(_ => !isActive)
                .Subscribe(_ =>
                {
                    // Pinning every frame keeps the box at initialPosition while not active, even
                    // if something moves it.
                    transform.position = initialPosition;
                })
                .AddTo(this);

            //プレイモードのとき
            this.UpdateAsObservable()
                .Where(_ => isActive)
                .Subscribe(_ =>
                {
                    if (transform.position.y < bottomOfStage)
                    {
                        DisappearBox();
                    }
                    else
                    {
                        var velocity = rigid.velocity;
                        // Horizontal speed is zeroed each frame, so the box only slides on frames
                        // with a pending push; a stored push of 2 gives velocity.x 2 for one frame
                        // and 0 the next unless pushed again.
                        velocity.x = 0;

                        if (exVelocity.x != 0f)
                        {
                            velocity.x = exVelocity.x;
                            exVelocity.x = 0f;
                        }

                        if (exVelocity.y > 0)
                        {
                            // The stored value is subtracted, so a positive push lowers the
                            // vertical velocity; a stored 4 turns a velocity.y of 1 into -3.
                            velocity.y = velocity.y - exVelocity.y;
                            exVelocity.y = 0f;
                        }

                        rigid.velocity = velocity;
                    }
                })
                .AddTo(this);
        }

        public override void SwitchToEditMode()
        {
            gameObject.SetActive(true);
            transform.position = initialPosition;
            isActive = false;
            rigid.isKinematic = true;
        }

        public override void SwitchToPlayMode()
        {
            isActive = true;
            rigid.velocity = new Vector2(0f, 0f);
            rigid.isKinematic = false;
        }

        private void InitializeColliders()
        {
            //左コライダ情報
            var leftCol = transform.GetChild(0).GetComponent<BoxBlockOuterCollider>();
            leftCol.Initialize();
            leftCol.OnStay
                .Where(other => other.gameObject.tag == "Player")
                .Where(playerCol =>
                {
                    return IsAbovePlayer(playerCol);
                })
                .Subscribe(playerCol =>
                {
                    var player = playerCol.gameObject;
                    // Twice the player's vertical velocity is stored, and ExVelocityY keeps it
                    // only when positive, that is, when the player is moving up.
                    float velocityY = player.GetComponent<Rigidbody2D>().velocity.y * 2f;
                    ExVelocityY = velocityY;

                    // A grounded player under the box is marked dead through its presenter's
                    // IsAlive.
                    if (player.GetComponent<PlayerModel>().IsOnGround())
                    {
                        player.GetComponent<PlayerPresenter>().IsAlive.Value = false;
                    }
                }).AddTo(leftCol);
            

            //右からrigidの力によって右向きの速度に変える
            //設置時に壁が横にあると、突き抜けてゲームオーバーになってしまったので、
            //外より少し内側で処理を行う
            var centerCol = transform.GetChild(1).GetComponent<BoxBlockOuterCollider>();
            centerCol.Initialize();
            centerCol.OnStay
                .Where(other => other.gameObject.tag == "Player")
                .Subscribe(other =>
                {
                    float playerVelX = other.gameObject.GetComponent<Rigidbody2D>().velocity.x;
                    // Only a rightward player velocity is copied here, pushing the box right.
                    if (playerVelX > 0) ExVelocityX = playerVelX;
                }).AddTo(centerCol);
                    //left
            var rightCol = transform.GetChild(2).GetComponent<BoxBlockOuterCollider>();
            rightCol.Initialize();
            rightCol.OnStay
                .Where(other => other.gameObject.tag == "Player")
                .Subscribe(other =>
                {
                    float playerVelX = other.gameObject.GetComponent<Rigidbody2D>().velocity.x;
                    if (playerVelX < 0) ExVelocityX = playerVelX;
                }).AddTo(rightCol);

            var internalSideCol = transform.GetChild(3).GetComponent<BoxBlockInternalCollider>();
            internalSideCol.Initialize();
            // Any overlap with a Blocks/Appearable collider hides the box and plays the break
            // sound.
            internalSideCol.OnCollision
                .Where(other => other.gameObject.layer == LayerMask.NameToLayer("Blocks/Appearable"))
                .Subscribe(_ =>
                {
                    DisappearBox();
                    audioPlayer.PlaySE(AudioPlayer.NameOfSE.Box_Break);
                }).AddTo(internalSideCol);
        }

        //非表示状態にする
        private void DisappearBox()
        {
            // Resets position, then deactivates, which stops the Update-driven subscriptions until
            // SwitchToEditMode calls SetActive(true).
            transform.position = initialPosition;
            gameObject.SetActive(false);
        }

        //Playerがブロックの下にいるか調べる
        private bool IsAbovePlayer(Collider2D _playerCol)
        {
            // Only BoxCollider2D is handled because the top edge uses size and offset.
            if(!(_playerCol is BoxCollider2D playerCol))
            {
                Debug.LogError("Playerの持つColliderが想定と異なります");
                return false;
            }
            var player = playerCol.gameObject;
            //プレイヤのコライダを調べる
            float playerTopPosY = (player.transform.position.y + playerCol.offset.y) + (playerCol.size.y / 2) * player.transform.localScale.y;
            //ブロック下面のY座標
            float blockBottomPosY = transform.position.y - transform.localScale.y / 2;

            return playerTopPosY < blockBottomPosY;
        }
    }
}
