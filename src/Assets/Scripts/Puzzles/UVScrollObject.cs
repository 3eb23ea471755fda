/*
 * Switches the SimpleUVScroll components under this object between a default state and a switched
 * state. A '|'-separated parameter string from the quest data, parsed in SetupQuestData before
 * Start, holds the default ON/OFF flag, start and end offsets, an optional timeout and a switch
 * object id. Start resets every scroller to the default state. It then registers with each switch
 * of that id so that switch changes call StartScroll or StopScroll; OnDestroy unregisters.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Xml.Schema;
using System.Collections.Generic;

public class UVScrollObject : PlacementObject {
    // GenerateDataの読み込みパラメータ
    private const string PARAM_DEFAULT_ENABLE_ON  = "ON";
    private const string PARAM_DEFAULT_ENABLE_OFF = "OFF";
	private const string KEY_SCROLL_TIME          = "ST";
	private const string KEY_START_OFFSET_X       = "SOX";
	private const string KEY_START_OFFSET_Y       = "SOY";
	private const string KEY_END_OFFSET_X         = "EOX";
	private const string KEY_END_OFFSET_Y         = "EOY";
	private const string KEY_SWITCH_OBJECT_ID     = "SOID";


	// 対象UVスクロール
	private SimpleUVScroll[]  uvScrollList;

	// デフォルトが有効か
	private bool              defaultEnable;

	// スクロール時間
	private float             scrollTime;
	// スクロール時間計測中
	private IEnumerator       scrollTimeCountEnumerator;

	// スクロール開始位置UV
	private Vector2           startOffset = -Vector2.one;
	// スクロール終了位置UV
	private Vector2           endOffset   = -Vector2.one;


	// 対象スイッチオブジェクトID
	private int               switchObjectId = -1;


	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		if(data          == null) return;
		if(data.generateData == null) return;

		// 読み込んだCSVの解析
		SetParameter(data.generateData.variable);
	}

	// CSVデータからのパラメータ設定
	protected virtual void SetParameter(string csv) {
		if (string.IsNullOrEmpty(csv))       return;

		// Example "ON|ST:2|SOX:0.5|SOID:4": ON sets defaultEnable, then the scroll time becomes 2
		// s, start offset x 0.5 and switch id 4. Empty tokens are skipped, as are tokens that do
		// not split on ':' into exactly two non-empty parts.
		string[] paramList = csv.Split('|');

		foreach(string param in paramList) {
			if(string.IsNullOrEmpty(param))                continue;
			// パラメータ判定
			if(SetParameterWithParam(param))               continue;

			string[] keyValyeList = param.Split(':');

			// キーと値でペアになっているか
			if(keyValyeList.Count() != 2)                  continue;
			// キーのチェック
			if(string.IsNullOrEmpty(keyValyeList[0]))      continue;
			// 値のチェック
			if(string.IsNullOrEmpty(keyValyeList[1]))      continue;

			SetParameterWithKeyValue(keyValyeList[0], keyValyeList[1]);
		}
	}

	// パラメータに応じたセット処理(戻り値：判定)
	protected virtual bool SetParameterWithParam(string param) {
		switch(param) {
		// デフォルトで動いているかのチェック
		case PARAM_DEFAULT_ENABLE_ON:
			defaultEnable = true;
			return true;

		// デフォルトで止まっているかのチェック
		case PARAM_DEFAULT_ENABLE_OFF:
			defaultEnable = false;
			return true;
		}

		// 未判定
		return false;
	}

	// キーに応じたセット処理(戻り値：判定)
	protected virtual bool SetParameterWithKeyValue(string key, string value) {
		switch(key) {
		// 開始位置X
		case KEY_START_OFFSET_X:
			// A value that fails to parse sets the field to 0, not back to its -1 default.
			return float.TryParse(value, out startOffset.x);
		
		// 開始位置Y
		case KEY_START_OFFSET_Y:
			return float.TryParse(value, out startOffset.y);
		
		// 終了位置X
		case KEY_END_OFFSET_X:
			return float.TryParse(value, out endOffset.x);
		
		// 終了位置Y
		case KEY_END_OFFSET_Y:
			return float.TryParse(value, out endOffset.y);
		
		// スクロールタイム
		case KEY_SCROLL_TIME:
			return float.TryParse(value, out scrollTime);
		
		// 対象スイッチオブジェクトID
		case KEY_SWITCH_OBJECT_ID:
			return int.TryParse(value, out switchObjectId);
		}

		// 判定
		return false;
	}

	protected override void Start() {
		base.Start();

		// UVスクロールの収集
		SetupUVScrollList();

		// 対象スイッチ(パズル、アタック)からのコールバック
		if(0 <= switchObjectId) {
			// Scrolling counts as switched on if any one of the switches with this id is valid.
			// The SwitchCallback call then puts the scrollers into the matching state at once.
			bool valid = false;
			// 全て登録する
			List<SwitchBase> list = Singleton<StageManager>.I.GetSwitchs(switchObjectId);
			for(int i = 0; i < list.Count; i++) {
				SwitchBase obj = list[i];

				// コールバック登録
				obj.AddValidCallback(SwitchCallback);

				valid |= obj.IsValid;
			}

			// 初期コールバック呼び出し
			SwitchCallback(valid);
		}
	}

	protected override void OnDestroy() {
		// スイッチの非登録
		if(0 <= switchObjectId && Singleton<StageManager>.IsValid()) {
			List<SwitchBase> list = Singleton<StageManager>.I.GetSwitchs(switchObjectId);
			for(int i = 0; i < list.Count; i++) {
				SwitchBase obj = list[i];

				obj.RemoveValidCallback(SwitchCallback);
			}
		}

		base.OnDestroy();
	}

	// スイッチがON/OFFされた際にコールされるコールバック
	private void SwitchCallback(bool valid) {
		if(valid)  StartScroll();
		else       StopScroll();

	}

	// UVスクロールの初期化
	private void SetupUVScrollList() {
		uvScrollList = GetComponentsInChildren<SimpleUVScroll>();

		// Offsets reset to 0, so every scroller starts from the same position in its default
		// state.
		SetObjects(obj => {
			// オフセットを戻して停止
			obj.enabled = defaultEnable;

			obj.OffsetX = 0.0f;
			obj.OffsetY = 0.0f;

			// スクロールを再設定して動かす
			obj.UpdateParameter();
		});
	}

	// UVスクロールの開始
	public void StartScroll() {
		// 数え中は破棄
		StopScrollTimeCount();

		// オフセットを戻して開始
		SetObjects(obj => {
			// Switching on inverts the default: scrollers that run by default stop, and stopped
			// ones start. An offset below 0, such as the -1 default, keeps the scroller's current
			// offset.
			obj.enabled = !defaultEnable;

			// 開始位置があるか
			if(0.0f <= startOffset.x)  obj.OffsetX = startOffset.x;
			if(0.0f <= startOffset.y)  obj.OffsetY = startOffset.y;

			// スクロールを再設定して動かす
			obj.UpdateParameter();
		});

		// 時間計測開始
		if(0.0f < scrollTime) {
			// With a positive scroll time, the switched state lasts only that long. A restart
			// cancels any running count first.
			scrollTimeCountEnumerator = ScrollTimeCount();
			StartCoroutine(scrollTimeCountEnumerator);
		}
	}

	// スクロール時間の計測
	private IEnumerator ScrollTimeCount() {
		// After the wait, StopScroll is called with false, so the finishing coroutine does not try
		// to stop itself.
		yield return new WaitForSeconds(scrollTime);

		// スクロール終了
		StopScroll(false);
	}

	// スクロール時間の計測中を止める
	private void StopScrollTimeCount() {
		if(scrollTimeCountEnumerator != null) {
			StopCoroutine(scrollTimeCountEnumerator);
			scrollTimeCountEnumerator = null;
		}
	}

	// UVスクロールの停止
	public void StopScroll(bool stopCoroutine = true) {
		// 数えを止めた際は同時に破棄する
		if(stopCoroutine)  StopScrollTimeCount();

		// オフセットを戻して終了
		SetObjects(obj => {
			// Stopping returns enabled to the default and applies each end offset that is 0 or
			// more.
			obj.enabled = defaultEnable;

			// 終了位置があるか
			if(0.0f <= endOffset.x)  obj.OffsetX = endOffset.x;
			if(0.0f <= endOffset.y)  obj.OffsetY = endOffset.y;

			// スクロールを再設定して動かす
			obj.UpdateParameter();
		});
	}

	// 全対象オブジェクトの処理
	private void SetObjects(System.Action<SimpleUVScroll> callback) {
		// Before Start has filled the list, StartScroll and StopScroll do nothing.
		if(uvScrollList == null) return;

		int count = uvScrollList.Count();
		for(int i = 0; i < count; i++) {
			callback(uvScrollList[i]);
		}
	}
}
