/*
 * Runs the stage select tutorial for saved progress 1 or 4: it highlights the first stage button
 * through FocusController and locks the tabs and the back-to-title button, and for progress 4 it
 * also locks the second stage button. The first click on the first stage button switches the tab
 * styling to the stage tab; a coroutine then waits a frame, highlights LoadStageButton and adds
 * one to the saved tutorial progress. GetStageButton must run before the tab and title helpers,
 * which read the fields it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace ZENDENIA.Tutorial.SelectScene
{
    public class SelectSceneTutorialView : MonoBehaviour
    {
        [SerializeField]
        int tutorialProgress;

        /// <summary>
        /// OnColor is given to the named tab as its disabled colour so it stays visible; OffColor
        /// is fully transparent, which hides every other tab while they are disabled.
        /// </summary>
        Color OnColor = new Color(0.5f, 0.5f, 0.5f, 255);
        Color OffColor = new Color(0,0,0,0);

        GameObject loadStageButton;
        GameObject stageButton1;
        GameObject stageButton2;
        GameObject backTitleButton;
        GameObject Tab;
        FocusController focusController;

        public void Initialize(int tutorialProgress)
        {
            this.tutorialProgress = tutorialProgress;
            loadStageButton = GameObject.Find("LoadStageButton");
            focusController = GetComponent<FocusController>();
            focusController.Initialize();
            StartTutorial(tutorialProgress);
        }

        
        private void StartTutorial(int tutorialProgressNumber)
        {
            switch(tutorialProgressNumber)
            {
                case 1:
                    PlayTutorial1();
                    break;
                case 4:
                    PlayTutorial4();
                    break;
                default:
                    Debug.LogError("存在しないチュートリアルです");
                    break;
            }
        }

        public GameObject PlayTutorial1()
        {
          
            Debug.Log("playTutorial1");

            // Only child 0 is fetched for progress 1.
            GetStageButton(1);
            SetEventStage1Button(stageButton1);

            InActivateTabsButton("BlockTabLabel");

            

            InActivateTitleButton();


            return stageButton1;
        }

        public void PlayTutorial4()
        {
            Debug.Log("playTutorial4");

            GetStageButton(2);
            // Progress 4 reuses the stage 1 click flow; stage 2 is only made non-interactable.
            SetEventStage1Button(stageButton1);

            stageButton2.GetComponent<Button>().interactable = false;


            InActivateTabsButton("BlockTabLabel");
            InActivateTitleButton();
        }

        IEnumerator SetEventLoadStageButton()
        {
            Debug.Log("start コルーチン");
            // LoadStageButton is looked up again after one frame rather than reusing the one found
            // in Initialize.
            yield return null;
            loadStageButton = GameObject.Find("LoadStageButton");
            EmphasizeObject(loadStageButton);

            IncreaseProgress();
        }

        void  GetStageButton(int stageNumber)
        {
            // Stage buttons are children of the scroll content in stage order: child 0 is stage 1
            // and child 1 is stage 2.
            GameObject scrollViewObj = GameObject.Find("StagePanel/Viewport/Content");
             stageButton1 = scrollViewObj.transform.GetChild(0).gameObject;

            if(stageNumber == 2)
            {
                stageButton2 = scrollViewObj.transform.GetChild(1).gameObject;
            }
            backTitleButton = GameObject.Find("BackTitleButton");
            Tab = GameObject.Find("PackPanel/Tabs/Lables");
        }

        void InActivateTitleButton()
        {
            backTitleButton.GetComponent<Button>().interactable = false;
        }

        void InActivateTabsButton(string tabName)
        {
            // Every tab is made non-interactable, and only its disabled colour differs. ColorBlock
            // is a struct copy, so it has to be assigned back after editing.
            for (int i =0; i < Tab.transform.childCount; i++)
            {
                var tabButton = Tab.transform.GetChild(i).GetComponent<Button>();
                var colorBlock = tabButton.colors;

                if(tabButton.name != tabName)
                {
                    colorBlock.disabledColor = OffColor;
                }
                else
                {
                    colorBlock.disabledColor = OnColor;
                }
                tabButton.interactable = false;
                tabButton.colors = colorBlock;
            }

        }

        #region eventSet


        public void SetEventStage1Button(GameObject button)
        {
            EmphasizeObject(button);
            // Only the first click acts for the tutorial: it starts the coroutine, which saves
            // progress once.
            button.GetComponent<Button>().OnClickAsObservable().First().
            Subscribe(_ =>
            {
                Debug.Log("clclclclc");

                // Moves the visible tab from the block tab to the stage tab while all tabs stay
                // locked.
                InActivateTabsButton("StageTabLabel");
               StartCoroutine("SetEventLoadStageButton");      
            });
        }

        void IncreaseProgress()
        {
             // Reads the progress fresh from storage rather than using this view's field, adds one
             // and saves it, so 1 becomes 2.
             PlayerData data = PlayerData.Load();
                data.tutorialProgress++;

                Debug.Log("tutorialProgressを一つ進めます");

                data.Save();
        }
        #endregion

        public void EmphasizeObject(GameObject obj)
        {
            //まずはobjが存在するか。
            if (!obj)
                Debug.LogWarning("objがありません");
            else
                Debug.Log(obj + "強調します");

            // The unfocus below has its own First subscription, so both it and the one from
            // SetEventStage1Button run on the same first click.
            focusController.Focus(obj);

           

            obj.GetComponent<Button>().OnClickAsObservable().First()
             .Subscribe(_ => { Debug.Log("clcked"); focusController.Unfocus(obj); });
        }
    }
}
