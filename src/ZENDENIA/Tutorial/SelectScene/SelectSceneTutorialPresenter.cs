/*
 * Sets up the select scene tutorial: the model loads the saved progress first, then the view gets
 * that value once, so later changes to the model's property do not reach the view.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace ZENDENIA.Tutorial.SelectScene
{
    public class SelectSceneTutorialPresenter : MonoBehaviour
    {
        SelectSceneTutorialModel tutorialModel;
        SelectSceneTutorialView tutorialView;
        
        public void Initialize()
        {
            tutorialModel = GetComponent<SelectSceneTutorialModel>();
            tutorialModel.Initialize();

            //viewのイベントを設定
            tutorialView = GetComponent<SelectSceneTutorialView>();
            tutorialView.Initialize(tutorialModel.tutorialProgress.Value);

            Debug.Log("intialize tutori;Presenter");
        }

    }
}
