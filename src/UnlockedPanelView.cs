/*
 * Displays which pack unlocks next and exposes its OK button clicks as an observable; Initialize
 * must run first to wire the button, set the label and hide the panel.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

public class UnlockedPanelView : MonoBehaviour
{
	private bool isLastPack;
	private IObservable<Unit> okButtonEvent;

	public IObservable<Unit> OnClickOkButton
	{
		// Null before Initialize runs.
		get { return okButtonEvent; }
	}

	public void Initialize(int nextPackNumber)
	{
		okButtonEvent = transform.GetChild(1).GetComponent<Button>().OnClickAsObservable();

		// 次解放パックの選択
		var nextPack = transform.GetChild (2);
		nextPack.GetComponent<Text> ().text = "Pack" + nextPackNumber.ToString();
		// Pack number 5 makes ShowPanel do nothing, so the panel stays hidden.
		isLastPack = nextPackNumber == 5;

		HidePanel ();
	}

	public void ShowPanel()
	{
		if (!isLastPack) {
			this.gameObject.SetActive (true);
		}
	}

	public void HidePanel()
	{
		this.gameObject.SetActive (false);
	}
}
