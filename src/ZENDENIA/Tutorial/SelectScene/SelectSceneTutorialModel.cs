/*
 * Holds the tutorial progress read from the saved PlayerData when Initialize is called; nothing
 * here saves it back.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace ZENDENIA.Tutorial.SelectScene
{
    public class SelectSceneTutorialModel : MonoBehaviour
    {
        public ReactiveProperty<int> tutorialProgress = new ReactiveProperty<int>();
        
        public void Initialize()
        {
            PlayerData playerData = PlayerData.Load();
            tutorialProgress.Value = playerData.tutorialProgress;
        }

    }
}
