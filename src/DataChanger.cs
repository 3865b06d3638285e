/*
 * A debug panel writes dropdown choices straight into saved progress. For each pack, the
 * dropdown's zero-based value plus one becomes the pack's maximum selectable stage. Another
 * dropdown sets how many packs are open.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataChanger : MonoBehaviour {
	//PLサイドでステージクリア可能数を変更する。ホントはダメだけどLT用

	[SerializeField]
	GameObject controlPanel;
	[SerializeField]
	Dropdown[] dropdownComponent;
	[SerializeField]
	Dropdown StageNumber;
	PlayerData playerData;

	public void Initialize(){
		// This must run before the button is pushed, because PushChangeButotn writes through this
		// reference.
		playerData = GameObject.Find("Presenter").GetComponent<SettingModel>().data;
	}

	public void PushChangeButotn() {
		for(int packNumber = 0;packNumber < dropdownComponent.Length; packNumber++)
		{
			PackData packdata = PackData.Load(packNumber);
			// For example, a dropdown value of 0 allows 1 stage.
			int selectableStageNumberOfTheEachPack = dropdownComponent[packNumber].value + 1;
			packdata.maximumSelectableStage = selectableStageNumberOfTheEachPack;
			packdata.Save();
		}
		// This changes the in-memory player data only; nothing here saves it.
		playerData.numberOfOpenedPacks = StageNumber.value;
		Debug.Log("ChangeData");

		controlPanel.SetActive(false);
	}
}
