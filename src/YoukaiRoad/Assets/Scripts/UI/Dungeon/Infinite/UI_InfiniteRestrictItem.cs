/*
 * Drives the restriction badge for one unit in the infinite dungeon: a restriction overlay, a
 * two-heart stamina gauge, an icon, and an optional best-condition effect. Setup parents the badge
 * under a root and loads the two effect prefabs. UpdateUnitData supplies the unit, and SwitchMode
 * then shows or hides the parts for a mode. Setup and UpdateUnitData must come before
 * BEST_CONDITION, because CreateBestCondition reads m_Unit.Card and the loaded assets. SetStamina
 * maps stamina to visible hearts, and RequestHeartReduceTween animates one heart away before
 * calling back. LateUpdate keeps the effect's render queue in step with the background sprite.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// インフィニット制限アイテム.
/// </summary>
public class UI_InfiniteRestrictItem : MonoBehaviour
{
	/// <summary>
	/// モード定義.
	/// </summary>
	public enum Mode
	{
		NONE,
		DEFAULT_LIMIT,	//デフォルト制限.ハート減る.
		GUILD_OFFER,	//ギルドオファー.
		STAMINA_LIMIT,	//スタミナ制限.
		BEST_CONDITION,	//ベストコンディション.ハート減る.
		MAX
	};

	private const string GuildOfferSpriteName = "Icon_guildoffer";
	private const string LimitSpriteName = "Icon_stamina";

	// セットアップ.
	[SerializeField]
	private GameObject		m_Restrict;
	[SerializeField]
	private UISprite		m_IconSprite;
	[SerializeField]
	private GameObject		m_HeartRoot;
	[SerializeField]
	private UISprite[]		m_HeartSprits;
	[SerializeField]
	private Color			m_ToColor;
	[SerializeField]
	private Color			m_FromColor;
	[SerializeField]
	private TweenColor		m_TweenColor;

	/// <summary>
	/// Parent for the spawned best-condition effect, set in Setup.
	/// </summary>
	private Transform m_Root = null;
	private UISprite  m_BGSprite = null;			// BGスプライト.
	private GameObject m_BestCondition = null;		// ベストコンディション.
	/// <summary>
	/// Both assets are loaded in Setup. CreateBestCondition uses the attribute variant when the
	/// unit's card has a non-zero elementType.
	/// </summary>
	private UnityEngine.Object m_BestConditionAsset = null;	// ベストコンディション.
	private UnityEngine.Object m_BestConditionAttrAsset = null;	// ベストコンディション 属性.
	[SerializeField]
	private Vector3[] m_BestConditionOffset;		// ベストコンディションのオフセット.

	private UnitModel.Param m_Unit = null;
	private Mode m_CurrentMode = Mode.NONE;

	[SerializeField]
	private GameObject		m_objRentalMark = null;	/// 借りレアなら描画されるやつ

	// ゲージ.
	[Range(0, 1)]
	public float m_CurrentRatio = 1;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		return;
	}

	/// <summary>
	/// Last render queue given to the effect. It starts at 3000 and is used for an effect created
	/// before LateUpdate has read the background.
	/// </summary>
	int m_RendererQueue = 3000;
	public void LateUpdate()
	{
		// The effect tree is walked again only when the background sprite's front queue changes,
		// not every frame.
		if (m_BestCondition != null && m_BGSprite) {
			int tempQueue = Util.GetFrontRendererQueue(m_BGSprite);
			if(tempQueue != m_RendererQueue){
				m_RendererQueue = tempQueue;
				SetEffectRendererQueue(m_BestCondition.gameObject.transform, m_RendererQueue);
			}
		}
	}
	/// <summary>
	/// Setup this instance.
	/// </summary>
	public void Setup(Transform root, UISprite bgSprite)
	{
		// Places the badge at the root's origin at unit scale, then keeps root and background for
		// the effect and render-queue logic.
		transform.parent = root;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;

		m_Root = root;
		m_BGSprite = bgSprite;

		// ベストコンディション.
		{
			m_BestConditionAsset     = Singleton<ResourceManager>.I.Load("OutGame/Dungeon/best_condition_effect.prefab");
			m_BestConditionAttrAsset = Singleton<ResourceManager>.I.Load("OutGame/Dungeon/best_condition_attr_effect.prefab");
		}

		return;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public void OnDestroy()
	{
		DestroyBestCondition();

		return;
	}

	/// <summary>
	/// Creates the best condition.
	/// </summary>
	private void CreateBestCondition()
	{
		// Only one effect exists at a time, so any earlier one is destroyed before a new one is
		// spawned.
		if (m_BestCondition != null) {
			DestroyBestCondition();
		}

		UnityEngine.Object asset = m_BestConditionAsset;

		//属性キャラかどうか.
		if( m_Unit.Card.elementType != 0 )
		{
			asset = m_BestConditionAttrAsset;
		}

		if (asset != null) {
			m_BestCondition = (GameObject)Instantiate(asset);
			m_BestCondition.transform.parent = m_Root;
			m_BestCondition.transform.localScale = Vector3.one;
			// GetBestConditionPosition depends on m_Unit as well, so the unit must already be set.
			m_BestCondition.transform.localPosition = GetBestConditionPosition();
			// The layer is set on every child so the whole effect renders with the UI camera
			// layer.
			Util.SetLayerInChildren(m_BestCondition.transform, "WCAT_UI");
			SetEffectRendererQueue(m_BestCondition.transform, m_RendererQueue);
		}

		return;
	}

	/// <summary>
	/// get best condition position.
	/// </summary>
	Vector3 GetBestConditionPosition()
	{
		var offset = Vector3.zero;

		if( m_BestConditionOffset != null )
		{
			var crest_level = m_Unit.Card.advancedJobInfo.level;
			// The offset applies only when Util.Within accepts the job level as an index into the
			// array. Otherwise the effect sits at the root's origin.
			if( Util.Within(m_BestConditionOffset, crest_level) )
			{
				offset = m_BestConditionOffset[crest_level];
			}
		}

		return offset;
	}		

	/// <summary>
	/// ベストコンディションを破棄.
	/// </summary>
	private void DestroyBestCondition()
	{
		if (m_BestCondition != null) {
			Destroy(m_BestCondition);
			m_BestCondition = null;
		}

		return;
	}

	/// <summary>
	/// SetEffectRendererQueue.
	/// </summary>
	private void SetEffectRendererQueue(Transform effectTrans, int value)
	{
		// Recurses depth-first and sets renderQueue on each renderer's material. In Unity, reading
		// .material gives that renderer its own material instance.
		if(effectTrans.renderer != null)
			effectTrans.renderer.material.renderQueue = value;
		if(effectTrans.childCount != 0){
			foreach(Transform obj in effectTrans){
				SetEffectRendererQueue(obj, value);
			}
		}
	}

	/// <summary>
	/// ユニットデータをアップデート.
	/// </summary>
	public void UpdateUnitData(UnitModel.Param unit)
	{
		m_Unit = unit;

		// The rental mark is updated only when both the mark and the unit exist. A null unit
		// leaves the mark as it was.
		if ( m_objRentalMark != null && m_Unit != null)
		{
			m_objRentalMark.SetActive(m_Unit.IsRentalCard);
		}
	}

	/// <summary>
	/// モードのスイッチ.
	/// </summary>
	public void SwitchMode(Mode mode, bool isStaminaFree)
	{
		m_CurrentMode = mode;

		// Modes that show hearts also refresh them from the unit's stamina. GUILD_OFFER and
		// STAMINA_LIMIT show an icon instead. STAMINA_LIMIT keeps the heart root active but hides
		// both hearts. Every mode except BEST_CONDITION removes the effect.
		switch (mode) {
		case Mode.DEFAULT_LIMIT:
			m_Restrict.SetActive(true);
			m_HeartRoot.gameObject.SetActive(true);
			m_IconSprite.gameObject.SetActive(false);
			if (m_Unit != null) {
				SetStamina(m_Unit.Stamina);
			}
			DestroyBestCondition();
			break;
		case Mode.BEST_CONDITION:
			m_Restrict.SetActive(false);
			m_HeartRoot.gameObject.SetActive(true);
			m_IconSprite.gameObject.SetActive(false);
			CreateBestCondition();
			if (m_Unit != null) {
				SetStamina(m_Unit.Stamina);
			}
			break;
		case Mode.GUILD_OFFER:
			m_Restrict.SetActive(true);
			m_HeartRoot.gameObject.SetActive(false);
			m_IconSprite.gameObject.SetActive(true);
			DestroyBestCondition();
			m_IconSprite.spriteName = GuildOfferSpriteName;
			break;
		case Mode.STAMINA_LIMIT:
			m_Restrict.SetActive(true);
			m_HeartRoot.gameObject.SetActive(true);
			foreach (UISprite sprite in m_HeartSprits) {
				sprite.gameObject.SetActive(false);	
			}
			m_IconSprite.gameObject.SetActive(true);
			DestroyBestCondition();
			m_IconSprite.spriteName = LimitSpriteName;
			break;
		default:
			m_Restrict.SetActive(false);
			m_HeartRoot.gameObject.SetActive(true);
			m_IconSprite.gameObject.SetActive(false);
			DestroyBestCondition();
			if (m_Unit != null) {
				SetStamina(m_Unit.Stamina);
			}
			break;
		}

		// Runs after the switch, so a stamina-free unit hides the heart root whatever the mode.
		if (isStaminaFree) {
			if (m_HeartRoot.gameObject.activeSelf) {
				m_HeartRoot.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// ゲージの表示をON・OFF.
	/// </summary>
	public void SetGuageActive(bool active)
	{
		foreach (UISprite sprite in m_HeartSprits) {
			sprite.gameObject.SetActive(active);	
		}
	}

	/// <summary>
	/// スタミナをセットする.
	/// </summary>
	public void SetStamina(int value)
	{
		// Removes any iTween left on a heart by an interrupted reduce animation and resets its
		// scale, so the hearts start from a known state.
		for (int i=0; i<m_HeartSprits.Length; i++) {
			iTween mIT = m_HeartSprits[i].gameObject.GetComponent<iTween>();
			if (mIT != null) {
				Destroy(mIT);
			}
			m_HeartSprits[i].transform.localScale = Vector3.one;
		}

		// 100 or more shows both hearts, 50 to 99 shows only heart 0, and below 50 shows none. For
		// example, 70 shows heart 0 and hides heart 1.
		if (value >= 100) {
			m_HeartSprits[0].gameObject.transform.localScale = Vector3.one;
			m_HeartSprits[0].gameObject.SetActive(true);
			m_HeartSprits[1].gameObject.transform.localScale = Vector3.one;
			m_HeartSprits[1].gameObject.SetActive(true);
		} else if (value >= 50) {
			m_HeartSprits[0].gameObject.transform.localScale = Vector3.one;
			m_HeartSprits[0].gameObject.SetActive(true);
			m_HeartSprits[1].gameObject.SetActive(false);
		} else {
			m_HeartSprits[0].gameObject.SetActive(false);
			m_HeartSprits[1].gameObject.transform.localScale = Vector3.one;
			m_HeartSprits[1].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ハート減少演出リクエスト.
	/// </summary>
	public void RequestHeartReduceTween(int fromValue, Action complete)
	{
		// In DEFAULT_LIMIT no sound or animation plays, and the caller continues at once.
		if (m_CurrentMode == Mode.DEFAULT_LIMIT) {
			complete();
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_pie_reduce, false);

		GameObject target = null;
		// At 100 or more, heart 1 is animated away. At 50 to 99, heart 0 is animated and heart 1
		// is hidden at once. Below 50 there is no heart to remove, so complete runs immediately.
		if (fromValue >= 100) {
			target = m_HeartSprits[1].gameObject;
		} else if (fromValue >= 50) {
			target = m_HeartSprits[0].gameObject;
			m_HeartSprits[1].gameObject.SetActive(false);
		}
		if (target != null) {
			StartCoroutine(HeartReduceInnner(target, complete));
		} else {
			complete();
		}
	}

	/// <summary>
	/// ハート減少演出.
	/// </summary>
	public IEnumerator HeartReduceInnner(GameObject target, Action complete)
	{
		if (target == null) {
			yield break;
		}

		// Timeline: wait 0.6 s, grow to 2.5x over 0.4 s, then hold until the 0.6 s wait ends.
		// Shrink to 0 over 0.6 s, then hide the heart, which takes about 1.8 s in total.
		yield return new WaitForSeconds(0.6f);
		UISprite sprite = target.GetComponent<UISprite>();
		if(sprite != null){
			// Raising the render queue by 10 makes the enlarged heart draw after its neighbours.
			// The same amount is taken back once the heart has shrunk.
			sprite.material.renderQueue += 10;
		}
		iTween.ScaleTo(target,
		               iTween.Hash("x", 2.5f,
		                           "y", 2.5f,
		                           "z", 2.5f,
		                           "islocal", true,
		                           "easetype", iTween.EaseType.linear,
		               			   "time", 0.4f));

		yield return new WaitForSeconds(0.6f);

		iTween.ScaleTo(target, iTween.Hash("x", 0.0f,
		                                   "y", 0.0f,
		                                   "z", 0.0f,
		                                   "islocal", true,
		                                   "easetype", iTween.EaseType.linear,
		                                   "time", 0.6f));

		yield return new WaitForSeconds(0.6f);

		if(sprite != null){
			sprite.material.renderQueue -= 10;
		}
		target.SetActive(false);
		// The scale is reset to 1 so the heart appears at normal size the next time it is shown.
		target.transform.localScale = Vector3.one;
		complete();

		yield break;
	}
}
