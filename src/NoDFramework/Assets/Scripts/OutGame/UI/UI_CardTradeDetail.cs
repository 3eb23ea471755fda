/*
 * Shows a card trade's prize and its sacrificed materials, and asks for confirmation. Open first
 * totals the exceed counts of the card materials, then shows the prize with that total as its
 * exceed count, then fills the material slots. OK and OK Disable both lead to OnDecide, which
 * opens a Yes/No warning when the total passes the fixed limit of 4 and reports true only on Yes;
 * Back reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// カードトレード詳細
public class UI_CardTradeDetail : MonoBehaviour {
	
	// 景品の表示
	[SerializeField] ElementInfo m_PrizeUnit;

	// 生贄リストの表示
	[SerializeField] List<ElementInfo> m_Materials;

	// OKボタン
	[SerializeField] UIButton m_ButtonOK = null;
    [SerializeField] UIButton m_ButtonOKDisable = null;

	// 戻るボタン
	[SerializeField] UIButton m_ButtonBack = null;

	// ボタンのリスナ
	// bool=isOk OK押してたらtrue、Cancelの時false
	public Action<UI_CardTradeDetail,bool> m_OnButton = null;

	// 限凸に関する変数群
	private bool m_IsExceedFlow;			// 経験値制限突破(限凸)が行われる
	private int m_CardExceedMax;			// 限凸回数の上限
	private int m_CardExceedCount;			// 獲得希石数

	// UIに反映するのに使うラベルのリファレンス
	[SerializeField] UILabel m_LabelExceedCount;
	[SerializeField] UILabel m_LabelExceedMax;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	// 初期化＆リストの表示
	public void Open(CardModel.Param prizeCard, List<CardTradeMaterial> materials) {
		// Order matters: SetupPrize uses the total that SetupExceeds computes.
		SetupExceeds (prizeCard, materials);
		SetupPrize(prizeCard);
		SetupMaterials(materials);
	}

	// 景品表示。
	void SetupPrize(CardModel.Param prizeCard) {
		if (m_PrizeUnit != null) {
			// The prize is shown with the summed material exceed count in place of its own.
			prizeCard.exceedCnt = (XorInt)m_CardExceedCount;
			m_PrizeUnit.Setup (prizeCard);
		}
	}

	// 生贄を表示
	void SetupMaterials(List<CardTradeMaterial> materials) {
		// Slot i shows material i and slots past the material count are hidden; materials past the
		// slot count are not shown.
		foreach (var v in m_Materials.Select( (v,i) => new { v, i })) {
			if (v.i < materials.Count) {
				var mat = materials[v.i];
				v.v.Setup(mat);
				
			} else {
				v.v.SetShow(false);
			}
		}
	}

	// 限凸一時計算
	void SetupExceeds(CardModel.Param prizeCard, List<CardTradeMaterial> materials) {
		// 上限取得
		int max = 4;
		m_CardExceedMax = max;

		// 獲得希石を集計する
		int total = 0;
		// Only card materials with a unit add their exceed count. For example, cards with 2 and 3
		// give 5, which is over the limit of 4, so the flow is flagged and the count label turns
		// red.
		foreach(var mat in materials)
		{
			if(mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit != null)
			{
				total += (int)mat.Unit.Card.exceedCnt;
			}
		}
        
		m_CardExceedCount = total;
		m_IsExceedFlow = total > m_CardExceedMax;


		// ラベル反映。上限値は固定
		if (m_LabelExceedMax != null) {
			m_LabelExceedMax.text = m_CardExceedMax.ToString();
		}

		// 獲得希石数を反映
		if (m_LabelExceedCount != null) {
			m_LabelExceedCount.text = total.ToString();
			m_LabelExceedCount.color = m_IsExceedFlow ? UnityEngine.Color.red : UnityEngine.Color.white;
		}
	}

	// OK
	void OnDecide()
	{
		// When flagged, the warning is formatted with the limit and m_OnButton gets true only on
		// Yes; choosing No sends nothing.
		if (m_IsExceedFlow)
		{
			string msg = string.Format(
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_EXCEED),
				m_CardExceedMax
			);
			
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, sel =>
			{
				if (sel == Dialog.Result.Yes)
				{
					if (m_OnButton != null) m_OnButton(this,true);
				}
			},false);
		}
		else
		{
			if (m_OnButton != null) m_OnButton(this,true);
		}
	}


	// ボタンコールバック
	void OnButton(GameObject buttonObj)
	{
		// Dispatches on the button GameObject's name, so these strings must match the scene
		// objects; other names are ignored.
		switch(buttonObj.name)
		{
		case "Button OK Disable":
		case "Button OK": OnDecide(); break;
		case "Button Back":{
			if (m_OnButton != null) m_OnButton(this,false);
			break;
		}
		}
	}
	

	[Serializable]
	public class ElementInfo {
		[SerializeField] UI_UnitListItem item;
		[SerializeField] UILabel name;
		
		public List<RainbowStarIcon> m_Rainbows;
		public UILabel m_SpriteNoRainbow;

		/// <summary>
		/// Rainbow i is shown and started when exceedCnt &gt; i, so exceedCnt 2 lights the first
		/// two; the no-rainbow label shows only at exactly 0.
		/// </summary>
		public void SetRainbow(int exceedCnt)
		{
			if ( m_Rainbows != null) {
				foreach (var v in m_Rainbows.Select( (v,i) => new { v, i })) {
					if (exceedCnt > v.i) {
						v.v.gameObject.SetActive(true);
						v.v.StartRainbow();
					} else {
						v.v.gameObject.SetActive(false);
					}
				}
			}
			if (m_SpriteNoRainbow != null) {
				m_SpriteNoRainbow.gameObject.SetActive (exceedCnt == 0);
			}
		}

		public void Setup(CardModel.Param card) {
			SetShow();
			if (item != null) {
				item.Open(card, UI_UnitListItem.ParamShowType.None, false, 0);
			}
			if (name != null) {
				name.text = card.name;
			}
		}

		public void Setup(ItemModel.Param _item){
			SetShow();
			if (this.item != null) {
				item.Open(_item, UI_UnitListItem.ParamShowType.None);
			}
			if (name != null) {
				name.text = _item.name;
			}
		}

		/// <summary>
		/// Cards show their unit's card and items their item data; any other material leaves the
		/// slot as it was.
		/// </summary>
		public void Setup(CardTradeMaterial mat) {
			if (mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit != null) {
				Setup (mat.Unit.Card);
			} else if (mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item != null) {
				Setup (mat.Item);
			}
		}

		public void SetShow(bool isActive = true) {
			if (item != null) item.gameObject.SetActive (isActive);
			if (name != null) name.gameObject.SetActive (isActive);
		}
	}
}
