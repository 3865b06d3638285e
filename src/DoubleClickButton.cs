/*
 * A UI Button that raises OnDoubleClick when two clicks land less than clickInterval seconds
 * apart; it listens to its own onClick while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DoubleClickButton : Button {
	// ダブルクリックしたら呼ばれる
	public UnityEvent OnDoubleClick;

	// 最後にクリックしたときの経過時間
	private float lastClickTime;

	// ダブルクリックしていると判定する有効範囲（間隔）
	public float clickInterval = 0.3f;

	// クリック時に呼ばれる
	private void DoubleClicked() {
		// とりあえずセーフ
		if (Time.time - lastClickTime < clickInterval) {
			OnDoubleClick.Invoke();

			// After a double click fires, lastClickTime is not updated. With last = 0, clicks at
			// 0.2 and 0.25 both fire, while a click at 0.35 starts over.
			return;
		}

		// 最後にクリックした時のタイミングを保存しておく
		lastClickTime = Time.time;
	}

	// Unityインスペクタで有効にされたら呼ばれる
	protected override void OnEnable() {
		base.OnEnable();
		onClick.AddListener(DoubleClicked);
	}

	// Unityインスペクタで無効にされたら呼ばれる
	protected override void OnDisable() {
		base.OnDisable();
		onClick.RemoveListener(DoubleClicked);
	}
}
