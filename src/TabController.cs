/*
 * Builds a tab strip from serialized Tab pairs. Initialize subscribes each label's click to
 * SetCurrentTab plus a sound, then selects tabs[0]. SetCurrentTab hides every content and enables
 * every label, then shows the chosen content and disables its label.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TabController : MonoBehaviour
{
	public Tab[] tabs;

    private AudioPlayer audioPlayer;

    public void Initialize()
    {
        audioPlayer = AudioPlayer.Get();

        if (tabs != null)
        {
            foreach (var tab in tabs)
            {
                // This initial state is overwritten moments later by SetCurrentTab(firstTab).
                tab.SetInteractable(!tab.content.activeSelf);
                tab.label.OnClickAsObservable().Subscribe(_ => {
                    SetCurrentTab(tab);
                    audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
                });
            }
            // Requires at least one tab in the array.
            var firstTab = tabs[0];
            SetCurrentTab(firstTab);
        }
    }

	public void SetCurrentTab(Tab tab)
	{
		foreach (var t in tabs) {
            t.content.SetActive(false);
            t.SetInteractable(true);
		}

        tab.content.SetActive(true);
        tab.SetInteractable(false);
	}

	[System.Serializable]
	public struct Tab
	{
		public Button label;
		public GameObject content;

        public void SetInteractable(bool b)
        {
            label.interactable = b;
        }
	}
}
