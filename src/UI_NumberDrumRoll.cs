using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_NumberDrumRoll : MonoBehaviour {
	public static int UNKOWN_VALUE = -1;

	public delegate void OnChangeValue(int value);

	[SerializeField] private GameObject m_OriginalItem;				//UI_NumberItem 1つに数字が表示されるレーンのプレハブにアタッチしてある
	[SerializeField] private Transform m_ListRoot;					//数字のリストを生成するルート
	[SerializeField] private UICenterOnChild m_CenterOnChild;		//中央の要素を判別するために使用
	[SerializeField] private UIWrapContent m_WrapContent;			//ループを実装するために使用

	private OnChangeValue m_OnChangeValue;	//中央の要素が変わるたびにEventを送信したい場合はこちら

	private int m_CurrentValue;


	private void Awake() {
		//マスターは非アクティブへ
		m_OriginalItem.gameObject.TrySetActive(false);
		//このスクロールが止まった際にコールバックを呼ぶ
		m_CenterOnChild.onFinished = OnEndScroll;
		// Center updates also arrive while scrolling, so listeners can fire before the roll stops.
		m_WrapContent.onUpdateCenterItem = UpdateCenterObject;
	}
		
	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="initNumber">初期値</param>
	/// <param name="minNumber">最小値</param>
	/// <param name="maxNumber">最大値</param>
	/// <param name="intervalNum">間隔の数値</param>
	/// <param name="visualMaxNum">表示されない余白の領域に表示する上限値</param>
	public void Setup(int initNumber, int minNumber, int maxNumber, int intervalNum = 1, int visualMaxNum = -1) {
		if(minNumber > maxNumber) {
			return;
		}
		// With visualMaxNum of 1 or more, initNumber is matched against wrapped display values, so
		// it need not lie between min and max.
		if (visualMaxNum <= 0) {
			if(initNumber < minNumber || maxNumber < initNumber) {
				return;
			}
		}

		if(intervalNum <= 0) {
			return;
		}

		// Items start at minNumber and step by intervalNum without passing maxNumber; for example
		// min 0, max 10, interval 3 gives 0, 3, 6, 9.
		var count = Mathf.Abs(maxNumber - minNumber);
		Transform rootTrans = null;
		Vector3 position = Vector3.zero;
		//高さを把握
		Vector3 stepVec = new Vector3(0, -m_WrapContent.itemSize, 0);
		//Firstをあらかじめ生成しScrollに見せる
		for(int count2 = 0; count2 <= count; count2 += intervalNum) {
			int num = minNumber + count2;
			//300設定（max）で0表示(5)を行いたい
			//303(max)で3表示(5)を行いたい
			if(visualMaxNum >= 1) {
				// Wrapped values can repeat, for example 2 and 12 with visualMaxNum 10; rootTrans
				// then ends on the last matching item.
				num = num % visualMaxNum;
			}
			var numGo = (GameObject)Instantiate(m_OriginalItem);
			numGo.transform.SetParent(m_ListRoot, false);
			numGo.transform.SetSiblingIndex(count2);
			numGo.name = "Number" + num;
			numGo.TrySetActive(true);
			numGo.transform.localPosition = position;
			position = position + stepVec;
			var label = numGo.GetComponent<UILabel>();
			label.text = num.ToString();
			// Labels stay hidden until _PostSetup has centered the list.
			label.enabled = false;
			if(num == initNumber) {
				rootTrans = numGo.transform;
			}
		}

		// When no item shows initNumber, rootTrans stays null and nothing is centered, yet
		// m_CurrentValue still becomes initNumber.
		StartCoroutine(_PostSetup(rootTrans));
		m_CurrentValue = initNumber;
	}

	/// <summary>
	/// 止まった際に行うEventを登録
	/// </summary>
	/// <param name="onChangeValue">On change value.</param>
	public void AddListener(OnChangeValue onChangeValue) {
		m_OnChangeValue += onChangeValue;
	}

	/// <summary>
	/// 止まった際に行うEventを解除
	/// </summary>
	/// <param name="onChangeValue">On change value.</param>
	public void RemoveListener(OnChangeValue onChangeValue) {
		m_OnChangeValue -= onChangeValue;
	}

	/// <summary>
	/// 現在の数字を知りたい場合はこちら
	/// </summary>
	/// <returns>The current value.</returns>
	public int GetCurrentValue() {
		return m_CurrentValue;
	}

	/// <summary>
	/// 1フレーム後に初期位置へ移動
	/// 最初に表示される数字を中央に移動したい
	/// </summary>
	/// <returns>The setup.</returns>
	/// <param name="initTrans">Init trans.</param>
	private IEnumerator _PostSetup(Transform initTrans) {
		//初期位置へ移動
		yield return null;
		// Centering happens two frames after Setup.
		yield return null;

		//最初の数字を中央へ
		if(initTrans != null) {
			m_CenterOnChild.CenterOnImmediate(initTrans, false);
		}

		//描画開始をONにする　Wrap機能を邪魔しない
		for(int i = 0; i < m_ListRoot.childCount; i++) {
			var child = m_ListRoot.GetChild(i);
			var label = child.gameObject.GetComponent<UILabel>();
			label.enabled = true;
		}
	}

	/// <summary>
	/// ドラムロールが終了した際に最も中央にある＝完全に止まったと
	/// 扱う事ができる数字を取得する。
	/// </summary>
	/// <returns>The current value.</returns>
	public int PerseCurrentValue() {
		//最も中央にある数値の表記を取得
		string numberText = GetCurrentNumberText();
		//数値へ変換して返却
		return ParseNumber(numberText);
	}

	/// <summary>
	/// 最も中央にある数値の表記を取得
	/// </summary>
	/// <returns>The current number text.</returns>
	private string GetCurrentNumberText() {
		if(m_CenterOnChild.centeredObject == null) {
			return string.Empty;
		}

		var label = m_CenterOnChild.centeredObject.GetComponent<UILabel>();
		return label.text;

	}

	/// <summary>
	/// 数値の表示文字列から数値へパースする
	/// </summary>
	/// <returns>The number.</returns>
	/// <param name="numberText">Number text.</param>
	private int ParseNumber(string numberText) {
		int number;
		// Empty text from no centered object, or any non-numeric text, yields UNKOWN_VALUE (-1),
		// which listeners receive like any other changed value.
		if(int.TryParse(numberText, out number)) {
			return number;
		}

		return UNKOWN_VALUE;
	}

	/// <summary>
	/// 数値が変化した場合
	/// </summary>
	/// <param name="value">Value.</param>
	private void ChangeCurrentValue(int value) {
		var oldValue = m_CurrentValue;
		m_CurrentValue = value;
		// Listeners fire only on a real change, so a scroll end that lands on the value already
		// reported by a center update does not report it again.
		if(oldValue != m_CurrentValue && m_OnChangeValue != null) {
			//コールバック
			m_OnChangeValue(m_CurrentValue);
		}
	}

	/// <summary>
	/// スクロールが終了したとき
	/// </summary>
	private void OnEndScroll() {
		ChangeCurrentValue(PerseCurrentValue());
	}

	/// <summary>
	/// 中央のオブジェクトに変化が合った場合
	/// </summary>
	private void UpdateCenterObject(Transform item) {
		var label = item.gameObject.GetComponent<UILabel>();
		ChangeCurrentValue(ParseNumber(label.text));
	}
}
