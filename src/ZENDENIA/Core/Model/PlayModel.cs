/*
 * Tracks play-mode progress: checkpoints passed, goal availability, clear flag, power, sensor
 * state and keys held. Initialize wires two reactions: the goal opens when the passed count
 * reaches the checkpoint count, and the sensor state follows the active sensor count. Reload,
 * SwitchToEditMode, SwitchToPlayMode and ResetPlayModel each put these values back to a starting
 * state, taking the checkpoint count from scene objects tagged CheckPoint.
 */
using UniRx;
using UnityEngine;
namespace ZENDENIA.Core.Model
{
    /// <summary>
    /// プレイモードの状態(チェックポイント、電気、センサー、鍵など)を扱うモデル。
    /// </summary>
    public class PlayModel : MonoBehaviour
    {
        /// <summary>
        /// プレイモードにおけるチェックポイントの更新情報
        /// </summary>
        [HideInInspector]
        public int CheckPointNumber;

        /// <summary>
        /// プレイモードにおける最終チェックポイント通過状態
        /// </summary>
        public ReactiveProperty<bool> IsGoalAvailable = new ReactiveProperty<bool>(false);

        /// <summary>
        /// プレイモードにおける最終通過チェックポイント
        /// </summary>
        public ReactiveProperty<int> PassedCheckPointNumber = new ReactiveProperty<int>(0);

        /// <summary>
        /// プレイモードにおけるクリア状態
        /// </summary>
        public ReactiveProperty<bool> Cleared = new ReactiveProperty<bool>(false);

        /// <summary>
        /// プレイモードにおける電気状態
        /// </summary>
        public ReactiveProperty<bool> Electricity_On = new ReactiveProperty<bool>(false);
    
        /// <summary>
        /// 初期の電気状態
        /// </summary>
        private bool InitialElectricity;

        public ReactiveProperty<bool> IsSensorOn = new ReactiveProperty<bool>(false);
        public ReactiveProperty<int> ActiveSensorNum = new ReactiveProperty<int>(0);

        public bool IsFadeOut;

        public int HavingKeyNum;

        public void Initialize()
        {
            // CheckPointNumber is read as each value arrives, so -1 never matches, while 0 matches
            // a scene with no checkpoints.
            PassedCheckPointNumber.Where(passed => passed == CheckPointNumber)
                .Subscribe(_ =>
                {
                    IsGoalAvailable.Value = true;
                });

            ActiveSensorNum.Where(x => x >= 0).Subscribe(x =>
            {
                Debug.Log("ONのセンサーの数は" + x + "個です");
                // Sensor state follows parity: 3 active sensors give on, 2 give off; negatives are
                // filtered out above, so the -1 set in Reload does not reach this handler.
                IsSensorOn.Value = x % 2 == 1;
            });

            PassedCheckPointNumber.Value = -1;
            IsGoalAvailable.Value = false;
            HavingKeyNum = 0;
        }

        /// <summary>
        /// モデルをリロード
        /// </summary>
        public void Reload(bool initialElectricity)
        {
            CheckPointNumber = GameObject.FindGameObjectsWithTag("CheckPoint").Length;
            Cleared.Value = false;
            IsGoalAvailable.Value = false;
            PassedCheckPointNumber.Value = 0;
            ActiveSensorNum.Value = -1;
            IsSensorOn.Value = false;

            // Kept so edit mode and ResetPlayModel can restore the power state the stage started
            // with.
            InitialElectricity = initialElectricity;
            Electricity_On.Value = initialElectricity;
            Debug.Log(initialElectricity);
            HavingKeyNum = 0;
        }

        /// <summary>
        /// 編集モードの変更
        /// </summary>
        public void SwitchToEditMode()
        {
            IsGoalAvailable.Value = false;
            PassedCheckPointNumber.Value = -1;
            ActiveSensorNum.Value = 0;
            IsSensorOn.Value = false;
            Cleared.Value = false;
            Electricity_On.Value = InitialElectricity;
        }

        /// <summary>
        /// プレイモードへの変更
        /// </summary>
        public void SwitchToPlayMode()
        {
            CheckPointNumber = GameObject.FindGameObjectsWithTag("CheckPoint").Length;
            PassedCheckPointNumber.Value = 0;
            IsGoalAvailable.Value = false;
            // Setting false first makes subscribers see a new true when there are no checkpoints,
            // because a ReactiveProperty does not republish an unchanged value.
            IsGoalAvailable.Value = CheckPointNumber == 0 ? true : false;
            HavingKeyNum = 0;
        }

        public void ResetPlayModel(){
            PassedCheckPointNumber.Value=0;
            ActiveSensorNum.Value=0;
            Cleared.Value = false;
            Electricity_On.Value = InitialElectricity;
            IsGoalAvailable.Value = false;
            IsGoalAvailable.Value = CheckPointNumber == 0 ? true : false;
            HavingKeyNum=0;
        }
    }
}
