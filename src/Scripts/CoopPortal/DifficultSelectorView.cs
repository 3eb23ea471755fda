/*
 * Base screen listing a location's difficulties: Show takes a LocationModel, titles the screen
 * with its name, builds one list item per difficulty and one button per additional event entry,
 * and Hide hides those parts and destroys the items and buttons. Selecting an item, pressing back
 * or pressing an additional button only sends a view event through m_Manager to all controllers.
 * m_ExtraViewRoot and the protected helpers are what the event subclass builds on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
	public class DifficultSelectorView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/DifficultSelectorView";
		/// <summary>
		/// Loaded from Resources once per list item in CreateListItem.
		/// </summary>
		private const string DifficultListItemAssetPath = "UI/Prefabs/UI_PortalDifficultListItem";		// ローカル値

		[SerializeField]
		Transform m_ListRoot;

		[SerializeField]
		GameObject m_TitleRoot;

		/// <summary>
		/// Local Y of the first list item; each further item is placed 190 units lower.
		/// </summary>
		[SerializeField]
		float m_ItemBaseHeight;

		[SerializeField]
		UILabel m_TitleLabel;

		[SerializeField]
		UIButton m_BackButton;

		[SerializeField]
		GameObject m_ScrollColider;

		[SerializeField]
		protected GameObject m_ExtraViewRoot;	// 継承先からアクセス可

		/// <summary>
		/// Location from the last Show; OnButtonCancel reads its Parent, so it relies on a Show
		/// that received a LocationModel.
		/// </summary>
		LocationModel m_location;
		List<UI_PortalDifficultListItem> m_ItemList = new List<UI_PortalDifficultListItem>();

		// 以下イベント用
		List<UI_AreaEventUIButton> m_AdditionalEventButtons = new List<UI_AreaEventUIButton>();

		// ==============================================
		// DifficultSelectorViewAssetInterface
		// ==============================================
		public override IEnumerator Show(object param)
		{
			// A param that is not a LocationModel stops Show before any part is activated;
			// m_location is set to null in that case.
			m_location = param as LocationModel;
			if (m_location == null)
			{
				yield break;
			}
			// 全削除しておく
			ClearListItem();
			
			
			m_TitleRoot.SetActive(true);
			m_TitleLabel.text = m_location.Name;
			m_BackButton.gameObject.SetActive(true);
			m_ListRoot.gameObject.SetActive(true);
			m_ScrollColider.SetActive(true);
			m_ExtraViewRoot.SetActive(true);
			 
			// Old items are cleared above so repeated Show calls do not stack duplicates;
			// additional event buttons are cleared inside SetupAdditionalEventButton.
			CreateListItem (m_location);
			SetupAdditionalEventButton(m_location.EventButtonInfo);
			yield break;
		}
		
		public override IEnumerator Hide()
		{
			m_TitleRoot.SetActive(false);
			m_BackButton.gameObject.SetActive(false);
			m_ListRoot.gameObject.SetActive(false);
			m_ScrollColider.SetActive(false);
			m_ExtraViewRoot.SetActive(false);
			
			ClearListItem();

			ClearAdditionalEventButton();

			yield break;
		}

		/// <summary>
		/// Lays items downward from m_ItemBaseHeight in 190-unit steps: with a base height of 300
		/// and three difficulties, items sit at Y 300, 110 and -80. Each item gets a campaign icon
		/// only when the difficulty names one, then Setup with Difficulty, GetStatus(),
		/// IncludeLockQuestCount and ClearQuestCount, and OnSelectDifficulty as its click handler.
		/// </summary>
		protected virtual void CreateListItem (LocationModel location)
		{
			//トップが0, 下に方向に行く
			//トップにitemをもってくると, リストの分トップから離す.
			float initialHeight = m_ItemBaseHeight;
			
			foreach( DifficultModel difficult in  location.DifficultList ) {
				GameObject itemInstance = Instantiate(Resources.Load (DifficultListItemAssetPath)) as GameObject;
				// The parent is set through transform.parent, then local position and scale are
				// written explicitly.
				itemInstance.transform.parent = m_ListRoot.transform;
				itemInstance.transform.localPosition = Vector3.up * initialHeight;
				itemInstance.transform.localScale = Vector3.one;
				
				UI_PortalDifficultListItem listItem = itemInstance.GetComponent<UI_PortalDifficultListItem> ();
				// キャンペーン系のアイコンが必要なら
				string iconName = difficult.GetCampaignIconName();
				if (string.IsNullOrEmpty(iconName) == false)
				{
					listItem.SetCampaignIconName(iconName);
				}
				listItem.Setup (difficult.Difficulty, difficult.GetStatus(), difficult.IncludeLockQuestCount , difficult.ClearQuestCount);
				listItem.m_OnButton = OnSelectDifficulty;
				
				m_ItemList.Add (listItem);

				//下に行くほど, マイナスの値になるので,引く
				initialHeight -= 190;
			}

			// Once all items exist, the list panel's scroll is reset through Util.ClearPanelScroll
			// with Vector3.zero.
			Util.ClearPanelScroll (m_ListRoot.GetComponent<UIPanel>(), Vector3.zero);
		}

		/// <summary>
		/// DestroyImmediate removes each item within the same call, so a following CreateListItem
		/// in the same frame builds into an empty list root.
		/// </summary>
		protected virtual void ClearListItem()
		{
			//今あるlistを全部消す
			for( int i = 0 ; i < m_ItemList.Count ; ++i ) {
				UI_PortalDifficultListItem itemListItem = m_ItemList [i];
				DestroyImmediate (itemListItem.gameObject);
			}
			m_ItemList.Clear ();
		}

		// ==============================================
		// Event Handler
		// ==============================================
		void OnSelectDifficulty(UI_PortalDifficultListItem listItem)
		{
			// 難易度を伝えてルームを見に行く
			int difficult = listItem.Difficulty;
			// 難易度情報付きでView作成
			m_Manager.SendViewEvent(new SelectDifficultViewEvent(difficult), ControllerFilter.All);
		}

		/// <summary>
		/// Back sends SelectLocationViewEvent with the parent location's id, or -1 when the
		/// location has no parent; the GameObject argument is unused.
		/// </summary>
		void OnButtonCancel(GameObject obj)
		{
			// イベントがらみ
			int parentId = -1;
			if (m_location.Parent != null) {
				parentId = m_location.Parent.LocationData.locationId;
			}
			
			// ロケーション選択へ
			m_Manager.SendViewEvent(new SelectLocationViewEvent(parentId), ControllerFilter.All);
		}

		// ==============================================
		// Utility
		// ==============================================
		// イベント系用
		protected void ShowTitleRoot()
		{
			m_TitleRoot.SetActive (true);
		}
		
		protected void HideTitleRoot()
		{
			m_TitleRoot.SetActive (false);
		}
		
		/// <summary>
		/// Turns the back button's UIKeyBinding on or off when one is attached; without the
		/// component nothing changes.
		/// </summary>
		protected void SetBackButtonKeuBindingEnable(bool bEnable)
		{
			// バックボタンのキーバインドを一時無効にする
			UIKeyBinding key = m_BackButton.GetComponent<UIKeyBinding>();
			if (key != null)
			{
				key.enabled = bEnable;
			}
		}



		// ==============================================
		// AdditionalButtonPart
		// ==============================================
		protected void ClearAdditionalEventButton()
		{
			// Entries already destroyed elsewhere compare equal to null in Unity and are skipped;
			// the list is emptied either way.
			for (int i = 0; i < m_AdditionalEventButtons.Count; ++i)
			{
				if (m_AdditionalEventButtons [i] != null) {
					UnityEngine.Object.Destroy (m_AdditionalEventButtons [i].gameObject);
				}
			}
			m_AdditionalEventButtons.Clear ();
		}

		/// <summary>
		/// Rebuilds the buttons from scratch, and a null list leaves none. Each button is created
		/// under m_ExtraViewRoot, its click sends AdditionalEventButtonViewEvent with that button's
		/// info to all controllers, and its depth is set to UI_AreaEventUIButton.LocationDepth.
		/// </summary>
		protected void SetupAdditionalEventButton (List <AdditionalEventButtonInfo> list)
		{
			// 一旦クリアしておく
			ClearAdditionalEventButton ();
			if (list == null) {
				return;
			}

			for (int i = 0; i < list.Count; ++i) {
				UI_AreaEventUIButton button = UI_AreaEventUIButton.Create (m_ExtraViewRoot, list [i], null , (AdditionalEventButtonInfo info) => {
					m_Manager.SendViewEvent(new AdditionalEventButtonViewEvent(info), ControllerFilter.All);
				});
				// 深度をそこそこ手前に持っていく
				button.SetDepth (UI_AreaEventUIButton.LocationDepth, false);
				m_AdditionalEventButtons.Add (button);
			}
		}
		
	}

}
