/*
 * Shows a floor's summon lineup as a row of icons plus a leader icon. Open stores the floor data
 * and requests thumbnail textures for the ids that IsMonster accepts. When the load finishes,
 * SetupMonsterIcons places one icon per id along a horizontal row under the monster root. An id
 * that matches card data gets a card-unit icon; any other id gets its loaded thumbnail. The leader
 * icon comes from GetSummonerCardData. If the load fails, a Yes/No dialog either retries the whole
 * load or moves to the fatal scene. Every icon created is kept in m_ItemList so that OnDestroy can
 * remove it and release the resources this component requested.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_SummonBattleFloorInfoTab : MonoBehaviour
{
	/// <summary>
	/// Row layout: slot i sits at x = START_X + i * SPACE_OFFSET, so slots 0, 1 and 2 land at -135,
	/// 0 and 135.
	/// </summary>
	private const float START_X = -135f;
	private const float SPACE_OFFSET = 135f;

	[SerializeField] private GameObject m_LeaderIconRoot = null;
	[SerializeField] private GameObject m_MonsterIconRoot = null;

	/// <summary>
	/// Set by Open and read by both the loader and the setup, so Open must run before either of
	/// them.
	/// </summary>
	private InfiniteTopModel.Param m_CurrentData = null;
	/// <summary>
	/// Holds every icon GameObject built here, including the leader icon, so OnDestroy can destroy
	/// them.
	/// </summary>
	private List<GameObject> m_ItemList = new List<GameObject>();

	public void Open (InfiniteTopModel.Param param)
	{
		m_CurrentData = param;
		LoadMonsterIconsAsync();
	}

	private void LoadMonsterIconsAsync()
	{
		var paths = new List<string>();

		var arr = m_CurrentData.tradingCardSummonMonsterIds;
		// With no id list the monster row is hidden and SetupMonsterIcons never runs, so no leader
		// icon is built either.
		if (arr == null) {
			m_MonsterIconRoot.TrySetActive(false);
			return;
		}

		m_MonsterIconRoot.TrySetActive(true);

		for (int i = 0, max = arr.Count; i < max; ++i) {
			// Ids rejected by IsMonster get no texture request.
			if (m_CurrentData.IsMonster(arr[i]) == false) { continue; }
			paths.Add(GetMonsterIconPath(arr[i])); 
		}

		// When there is nothing to load, setup runs at once with no dictionary and no request is
		// made.
		if (0 == paths.Count) {
			this.SetupMonsterIcons(null);
			return;
		}

		// Passing this as the owner ties the request to this component, which is what OnDestroy's
		// Unload(this) releases.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, asset =>
			{
				// Unity's overloaded == treats a destroyed component as null, so a callback that
				// arrives after the tab is gone does nothing.
				if (this == null) { return; }

				// A null or empty result set counts as a failure and shows the dialog with
				// asset.Error.
				if (asset.results != null && 0 < asset.results.Count)
				{
					this.SetupMonsterIcons(asset.results);
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error,
						(sel) => {
							if (sel == Dialog.Result.Yes)
							{
								// Yes rebuilds the path list and sends a fresh request; the dialog
								// can repeat on each failure.
								this.LoadMonsterIconsAsync();
							}
							else
							{
								// No clears the frontal collider and then leaves for the fatal
								// scene.
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
				}
		}, cache:true, persistent:false, bNextFrame:true);
	}

	private void SetupMonsterIcons (Dictionary<string, AssetModel> assetDic)
	{
		if (this == null) { return; }

		var monsterList = m_CurrentData.tradingCardSummonMonsterIds;
		// The slot position uses the index in the full id list, not a count of icons made, so a
		// skipped id leaves a gap: for ids [a, b, c] with b's texture missing, icons sit at -135
		// and 135.
		for (int i = 0, max = monsterList.Count; i < max; ++i)
		{
			var monsterId = monsterList[i];
			{
				// An id with an entry in tradingCardSummonCardData (matched by monsterId) is drawn
				// as a card unit; any other id uses the loaded thumbnail.
				var cardData = m_CurrentData.tradingCardSummonCardData.Find(it => it.monsterId == monsterId);
				if (cardData == null)
				{
					// The path must be built by the same GetMonsterIconPath used for the request,
					// because it is the dictionary key.
					var assetPath = this.GetMonsterIconPath(monsterId);
					AssetModel model = null;
					assetDic.TryGetValue(assetPath, out model);
					// If the texture is missing, no icon is made and that slot stays empty.
					if (model == null) { continue; }

					var monsterIconItem = this.CreateMonsterIcon(m_MonsterIconRoot.transform);
					monsterIconItem.transform.localPosition = new Vector3(START_X + i * SPACE_OFFSET, 0f, 0f);
					monsterIconItem.Open(model.asset);
					m_ItemList.Add(monsterIconItem.gameObject);
				}
				else
				{
					var unitIconItem = this.CreateUnitIcon(m_MonsterIconRoot.transform);
					unitIconItem.transform.localPosition = new Vector3(START_X + i * SPACE_OFFSET, 0f, 0f);
					unitIconItem.Open(CreateUnitModel(cardData), UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null);
					m_ItemList.Add(unitIconItem.gameObject);
				}
			}
		}

		// The leader icon is always added last, at the origin of the leader root.
		var leaderIconItem = this.CreateUnitIcon(m_LeaderIconRoot.transform);
		var cardInfoData = m_CurrentData.GetSummonerCardData();
		leaderIconItem.Open(CreateUnitModel(cardInfoData), UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null);
		m_ItemList.Add(leaderIconItem.gameObject);
	}

	private UnitModel.Param CreateUnitModel(InfiniteTopModel.TradingCardSummonCardData summonCardData)
	{
		// Builds a minimal unit: only cId, element type and weapon class are copied onto a new
		// card model.
		var uModel = new UnitModel.Param();
		var cardModel = new CardModel.Param();
		cardModel.cId = summonCardData.cId;            // カードのcIdを設定
		cardModel.elementType = summonCardData.elementType;
		cardModel.weaponClass = summonCardData.weaponClass;
		uModel.Card = cardModel;
		uModel.Weapon = new WeaponModel.Param(); // カードに表示のリーダースキルを表示するために作成
		return uModel;
	}

	private UI_UnitListItem CreateUnitIcon (Transform parent)
	{
		var prefab = Instantiate( Resources.Load("UI/Prefabs/UI_UnitListItem") ) as GameObject;
		prefab.transform.parent = parent;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		var item = prefab.GetComponent<UI_UnitListItem>();
		item.SetRareDiable();
		return item;
	}

	private UI_InfiniteMonsterItem CreateMonsterIcon (Transform parent)
	{
		var prefab = Instantiate( Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteMonsterItem") ) as GameObject;
		prefab.transform.parent = parent;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		return prefab.GetComponent<UI_InfiniteMonsterItem>();
	}

	private string GetMonsterIconPath (int modelId)
	{
		// D8 pads the id to eight digits, so 123 becomes ".../mns_00000123.png".
		return "TexturesDL/Monster/ThumbnailTextures/mns_" + modelId.ToString("D8") + ".png";
	}

	/// <summary>
	/// アイコン削除
	/// </summary>
	public void OnDestroy()
	{
		// Entries can already be null if they were destroyed along with their parent, hence the
		// check.
		for( int i = 0; i < m_ItemList.Count; i ++ ) {
			if( m_ItemList[i] != null ) Destroy( m_ItemList[i] );
		}
		m_ItemList.Clear();

		// ダンジョンで呼んだときClose()が呼ばれないので
		if ( Singleton<ResourceManager>.IsValid() ) { Singleton<ResourceManager>.I.Unload(this); }
	}
}
