/*
 * Shows the player's name, level, rank name, experience bar, gold, soul and crystal counts, a menu
 * badge count and a rotating indicator for active boosts in the top status bar. Refresh copies
 * these values from GlobalDataManager's player data when the object is enabled, while Update
 * drives the boost indicator every frame through UpdateBoostTimer. The indicator's state lives in
 * showBoostType and waitBoostTime: SearchBoostType picks an active boost, and SetupBoostIndicator
 * draws its remaining time and sprites. Every five seconds, or when the BoostStatus button is
 * pressed, the display fades over to the next active boost. StopBoostTimer hides the indicator and
 * resets the type to None, so the next frame searches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/** ページ上部のステータス情報 */
public class UI_TopMenu : MonoBehaviour
{
	/** 表示しているブーストタイプ */
	private enum BoostType
	{
		/** なし */ None,
		/** 経験値（１） */Type1_Exp, /** ゴールド（１） */Type1_Money, /** ソウル（１） */Type1_Soul, /** ルーン（１） */Type1_Rune, /** なかよし（１） */Type1_Love, /** イベント */Type1_EventMoney,
		/** 経験値（２） */Type2_Exp, /** ゴールド（２） */Type2_Mpney, /** ソウル（２） */Type2_Soul, /** ルーン（２） */Type2_Rune,
		/** 経験値（３） */Type3_Exp, /** ゴールド（３） */Type3_Money, /** ソウル（３） */Type3_Soul, /** ルーン（３） */Type3_Rune,
	}

	/** ブースト情報のフェードアウトタイム */
	private const float FHideBoostEaseTime = 0.2f;
	/** ブースト情報のフェードインタイム */
	private const float FShowBoostEaseTime = 0.2f;
	/** ブースト情報のフェードアウトのtween名 */
	private const string HideBooseEaseName = "tweenHideBoostInfo";
	/** ブースト情報のフェードインのtween名 */
	private const string ShowBoostEaseName = "tweenShowBoostInfo";
	
	/** メッセージ更新までの秒数 */
	private static float changeBoostTime = 5f;

	///	<summary>バッジ</summary>
	[SerializeField]
	private UIController.UIBadge m_BadgeMenu = null;
	/** ランク */
	[SerializeField]
	private UILabel m_LabelRankValue = null;
	/** 名前 */
	[SerializeField]
	private UILabel m_LabelName = null;
	/** ランク表記 */
	[SerializeField]
	private UILabel m_LabelRankName = null;
	/** 経験値進捗 */
	[SerializeField]
	private UISlider m_SliderExp = null;
	/** ゴールド */
	[SerializeField]
	private UILabel m_LabelGold = null;
	/** ソウル */
	[SerializeField]
	private UILabel m_LabelSoul = null;
	
	/** クリスタル */
	[SerializeField]
	private UILabel m_LabelCrystal = null;

	/** ブーストの親オブジェクト */
	[SerializeField]
	private GameObject m_ObjectBoost;
	/** ステータス背景用アイコン */
	[SerializeField]
	private UITexture m_TextureBoostIcon;
	/** ブーストのタイプ */
	[SerializeField]
	private UISprite m_SpriteBoostType = null;
	/** ブーストの倍率 */
	[SerializeField]
	private UISprite m_SpriteBoostRatio = null;
	/** ブースト完了までの時間 */
	[SerializeField]
	private UISlider m_SliderBoostTime = null;
	/** ブースト完了までの時間 */
	[SerializeField]
	private UILabel m_LabelBoostTime = null;
	
	/** 表示しているブーストタイプ */
	private BoostType showBoostType = BoostType.None;
	/** テキストを変更するまでの秒数 */
	private float waitBoostTime = 0;
	
	/** 更新通知 */
	void OnEnable()
	{
		// Apart from the boost indicator, player values are read only here and in
		// RefreshBrigadeLv, so changes made while the bar stays active need an explicit Refresh
		// call.
		this.Refresh();
	}

	void Update()
	{
		UpdateBoostTimer();
	}
	
	
	/// <summary>
	/// 情報リフレッシュ.
	/// </summary>
	public void	Refresh()
	{
		// ステータス更新
		m_LabelName.text = Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName
			? Singleton<GlobalDataManager>.I.m_Player.info.name
			: "???";
		
		// ランク名
		m_LabelRankName.text = Singleton<GlobalDataManager>.I.m_Player.status.bpName;

		// 経験値
		m_SliderExp.value = Singleton<GlobalDataManager>.I.m_Player.status.ExpProgress01;

		// ゴールド
		m_LabelGold.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");

		// ソウル
		m_LabelSoul.text = Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0");
		
		// クリスタル
		m_LabelCrystal.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");


		// NEWマーク数
		int badgeNum= (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			  ? Singleton<GlobalDataManager>.I.m_Player.status.presentNum + Singleton<GlobalDataManager>.I.m_Player.status.noReadNum
			  : 0;
		// The badge is the number of presents plus unread messages, e.g. 2 presents and 3 unread
		// give 5. It stays at 0 until the player has set a name, the same condition that shows ???
		// as the name.
		m_BadgeMenu.SetNum(badgeNum);
		
		// ブースト状態の更新
		UpdateBoostTimer();

		// ランクを更新
		this.RefreshBrigadeLv();
	}
	
	
	/// <summary>
	/// ランクを更新.
	/// </summary>
	public void	RefreshBrigadeLv()
	{
		int brigadeLv = Singleton<GlobalDataManager>.I.m_Player.status.level;
		m_LabelRankValue.text = brigadeLv.ToString();
	}
	
	
	/// <summary>
	/// ブーストの倍率テキスト変更の要求
	/// </summary>
	private void RequestChangeBoostType()
	{
		// Cancel the running fade coroutine and both named tweens first, so a fade already under
		// way cannot overwrite the alpha or shift the type a second time.
		StopCoroutine("ChangeBoostType");
		
		iTween.StopByName(m_SpriteBoostType.gameObject, ShowBoostEaseName);
		iTween.StopByName(m_SpriteBoostType.gameObject, HideBooseEaseName);
		
		// Advances one step past the current boost; if the boost data no longer validates, the
		// search inside ShiftBoostType leaves the type at None.
		ShiftBoostType();
		if( showBoostType == BoostType.None )
		{
			StopBoostTimer();
		}
		else
		{
			// Restore full opacity, because the stopped fade may have left the sprite partly
			// transparent.
			m_SpriteBoostType.alpha = 1;
			SearchBoostType();
			SetupBoostIndicator();
		}
	}
	
	
	/// <summary>
	/// ブースト倍率検索
	/// </summary>
	private void SearchBoostType()
	{
		// When the boost data as a whole is invalid, clear the type so callers hide the indicator.
		if( Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.ValidateWithDateTime() == false )
		{
			showBoostType = BoostType.None;
			return;
		}
		
		// タイマー再設定
		waitBoostTime = changeBoostTime;
		
		// ブースト表記の初期化
		if( showBoostType == BoostType.None )
			showBoostType = BoostType.Type1_Exp;
		
		// Starting from the current type (None counts as Exp), walk the six single boosts in
		// rotation until one whose own element validates. For example, from Money with only Love
		// active it steps Money, Soul, Rune, Love and stops on Love. The waitBoostTime reset above
		// gives the found boost a full five seconds on screen.
		while( true )
		{
			if( showBoostType == BoostType.Type1_Exp   && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp.ValidateWithDateTime()       ){	break;	}
			if( showBoostType == BoostType.Type1_Money && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.money.ValidateWithDateTime()     ){	break;	}
			if( showBoostType == BoostType.Type1_Soul  && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.soul.ValidateWithDateTime()      ){	break;	}
			if( showBoostType == BoostType.Type1_Rune  && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.rune.ValidateWithDateTime()      ){	break;	}
			if( showBoostType == BoostType.Type1_Love  && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.love.ValidateWithDateTime()      ){	break;	}
			if( showBoostType == BoostType.Type1_EventMoney  && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.eventMoney.ValidateWithDateTime() ){break;	} 
			showBoostType = GetNextBoostType(showBoostType);
		}
	}
	

	/// <summary>
	/// 次のブーストを取得する
	/// </summary>
	/// <returns>The next boost type.</returns>
	/// <param name="boostType">Boost type.</param>
	private BoostType GetNextBoostType(BoostType boostType)
	{
		// Only the six Type1 values have a successor, in the order Exp, Money, Soul, Rune, Love,
		// EventMoney and back to Exp; any other value maps to None.
		BoostType nextBoostType = BoostType.None;
		switch(boostType)
		{
		case BoostType.Type1_Exp:		nextBoostType = BoostType.Type1_Money;		break;	
		case BoostType.Type1_Money:		nextBoostType = BoostType.Type1_Soul;		break;	
		case BoostType.Type1_Soul:		nextBoostType = BoostType.Type1_Rune;		break;	
		case BoostType.Type1_Rune:		nextBoostType = BoostType.Type1_Love;		break;	
		case BoostType.Type1_Love:		nextBoostType = BoostType.Type1_EventMoney;	break;	
		case BoostType.Type1_EventMoney:nextBoostType = BoostType.Type1_Exp;	break;	
		}
		
		return nextBoostType;
	}

	
	/// <summary>
	/// ブーストのタイマーを止める
	/// </summary>
	private void StopBoostTimer()
	{
		// Stops the fade coroutine and hides the indicator; resetting the type to None makes the
		// next UpdateBoostTimer search from scratch.
		StopCoroutine("ChangeBoostType");
		m_ObjectBoost.SetActive(false);
		
		showBoostType = BoostType.None;
	}
	

	/// <summary>
	/// ブーストタイマーの状態を更新する
	/// </summary>
	private void UpdateBoostTimer()
	{
		// ブースト倍率を保有していない場合は終了
		if( Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted() == false )
		{
			// This runs every frame; with no boost at all the indicator is hidden and nothing else
			// runs.
			StopBoostTimer();
			return;
		}
		
		// ブーストタイプ未決定ならブーストタイプを決定する
		if( showBoostType == BoostType.None )
		{
			SearchBoostType();
			
			// 保有していない場合は終了
			if( showBoostType == BoostType.None )
			{
				StopBoostTimer();
				return;
			}
		}
		
		// ブーストテキストコントロール
		m_ObjectBoost.SetActive(true);
		// Redrawn every frame so the remaining-time slider and label keep counting down.
		SetupBoostIndicator();
		
		// メッセージ交互表示
		waitBoostTime -= Singleton<TimeManager>.I.DeltaTime3D;
		// The rotation counts down on TimeManager's DeltaTime3D, so with changeBoostTime at 5 the
		// display switches after about five seconds of that clock. The counter is reset here, and
		// again by SearchBoostType when the coroutine shifts.
		if( 0 >= waitBoostTime )
		{
			StartCoroutine("ChangeBoostType");
			waitBoostTime = changeBoostTime;
		}
	}


	/// <summary>
	/// ブースト時間の更新
	/// </summary>
	private void SetupBoostIndicator()
	{
		// ブーストテキスト情報取得
		UserStatusModel.BoostElement boostInfo;
		// Only the six single boosts have data here; any other type hides the indicator.
		switch( showBoostType )
		{
		case BoostType.Type1_Exp:		boostInfo = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp;		break;
		case BoostType.Type1_Love:		boostInfo = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.love;		break;
		case BoostType.Type1_Money:		boostInfo = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.money;		break;
		case BoostType.Type1_Rune:		boostInfo = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.rune;		break;
		case BoostType.Type1_Soul:		boostInfo = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.soul;		break;
		case BoostType.Type1_EventMoney:boostInfo = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.eventMoney;	break;
		default:	{	StopBoostTimer();	return;	}
		}
			
		// Remaining time is the end date minus the current UTC time in ticks, so BoostEndDate is
		// compared against UTC.
		TimeSpan remain = new TimeSpan(boostInfo.BoostEndDate.Ticks - DateTime.UtcNow.Ticks);
		
		// ブーストタイム終了チェック
		if( remain.Ticks <= 0 )
		{
			StopBoostTimer();
			return;
		}
		
		// ブースト残り時間の更新
		m_SliderBoostTime.value = Mathf.Clamp01((float)remain.TotalSeconds / 3600f);
		// The slider is full for an hour or more and shrinks over the last hour, e.g. 30 minutes
		// left gives 0.5. The label shows only the largest non-zero unit: 1 day 5 hours shows 1
		// with the day text, 2 hours 30 minutes shows 2 with the hour text, and 45 seconds shows
		// 45 with the second text.
		if( 0 < remain.Days )
			m_LabelBoostTime.text = remain.Days    + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY);
		else if( 0 < remain.Hours )
			m_LabelBoostTime.text = remain.Hours   + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR);
		else if( 0 < remain.Minutes )
			m_LabelBoostTime.text = remain.Minutes + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE);
		else
			m_LabelBoostTime.text = remain.Seconds + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
		
		// ブーストテキストの更新
		m_SpriteBoostType.spriteName  = GetBoostTypeSpriteName(showBoostType);
		// The ratio sprite name is built from the integer ratio, e.g. 2 gives txt_boost_mul_2.
		m_SpriteBoostRatio.spriteName = GetBoostRatioSpriteName(boostInfo.boostRatio);
	}
	

	/// <summary>
	/// Maps a single boost to its label sprite, e.g. Type1_Money gives txt_boost_gold; types
	/// outside the six leave the suffix empty.
	/// </summary>
	private string GetBoostTypeSpriteName(BoostType boostType)
	{
		string spriteName = string.Empty;
		switch( boostType )
		{
		case BoostType.Type1_Exp:		spriteName = "exp";			break;
		case BoostType.Type1_Love:		spriteName = "love";		break;
		case BoostType.Type1_Money:		spriteName = "gold";		break;
		case BoostType.Type1_Rune:		spriteName = "rune";		break;
		case BoostType.Type1_Soul:		spriteName = "soul";		break;
		case BoostType.Type1_EventMoney:spriteName = "event_money";	break;
		}
		
		return string.Format("txt_boost_{0}", spriteName);
	}
	

	/// <summary>
	/// ブーストテキストの倍率更新
	/// </summary>
	/// <returns>The boost ratio sprite.</returns>
	/// <param name="ratio">Ratio.</param>
	private string GetBoostRatioSpriteName(int ratio)
	{
		return string.Format("txt_boost_mul_{0}", ratio);
	}
	

	/// <summary>
	/// ブースト表記の表示非表示をスイッチします
	/// </summary>
	/// <returns>The boost type.</returns>
	protected IEnumerator ChangeBoostType()
	{
		// Fade the type sprite out over FHideBoostEaseTime; the tween is named so
		// RequestChangeBoostType can stop it.
		iTween.ValueTo(m_SpriteBoostType.gameObject, iTween.Hash(
			"name", HideBooseEaseName,
			"from", 1.0f, 
			"to", 0.0f, 
			"time", FHideBoostEaseTime,
			"onupdate", (Action<float>)((float v)=>{
				m_SpriteBoostType.alpha = v;
			})));
		
		// Wait for the fade-out to finish before switching, so the new boost is swapped in while
		// the sprite is invisible.
		yield return new WaitForSeconds(FHideBoostEaseTime);
		ShiftBoostType();
		
		// Fade back in over FShowBoostEaseTime; the coroutine ends as soon as this tween is
		// started.
		iTween.ValueTo(m_SpriteBoostType.gameObject, iTween.Hash(
			"name", ShowBoostEaseName,
			"from", 0.0f, 
			"to", 1.0f, 
			"time", FShowBoostEaseTime,
			"onupdate", (Action<float>)((float v)=>{
				m_SpriteBoostType.alpha = v;
			})));
	}
	

	/// <summary>
	/// Advances to the next boost, then searches forward from it for an active one and redraws the
	/// indicator. The advance is needed because SearchBoostType accepts the current type if it is
	/// still active.
	/// </summary>
	private void ShiftBoostType()
	{
		BoostType nextBoostType = GetNextBoostType(showBoostType);
		showBoostType = nextBoostType;
		SearchBoostType();
		SetupBoostIndicator();
	}
	

	/// <summary>
	/// Maps both the Type1 and Type2 kinds to the ...2 sprite name and the Type3 kinds to ...3;
	/// Love, EventMoney and None give an empty string.
	/// </summary>
	private string GetBoostTextSpriteName(BoostType type)
	{
		string boostText = string.Empty;
		switch( type )
		{
		case BoostType.Type1_Exp:
		case BoostType.Type2_Exp:		boostText = "txt_Boost_exp2";		break;
		case BoostType.Type3_Exp:		boostText = "txt_Boost_exp3";		break;
		case BoostType.Type1_Money:
		case BoostType.Type2_Mpney:		boostText = "txt_Boost_gold2";		break;
		case BoostType.Type3_Money:		boostText = "txt_Boost_gold3";		break;
		case BoostType.Type1_Soul:
		case BoostType.Type2_Soul:		boostText = "txt_Boost_soul2";		break;
		case BoostType.Type3_Soul:		boostText = "txt_Boost_soul3";		break;
		case BoostType.Type1_Rune:
		case BoostType.Type2_Rune:		boostText = "txt_Boost_rune2";		break;
		case BoostType.Type3_Rune:		boostText = "txt_Boost_rune3";		break;
		}
		
		return boostText;
	}
	
	/// <summary>
	/// Button callback dispatched on the clicked object's name; only BoostStatus is handled, and it
	/// switches to the next boost at once.
	/// </summary>
	public void	OnButton(GameObject obj)
	{
		switch( obj.name )
		{
		case "BoostStatus":	RequestChangeBoostType( );	break;
		}
	}
}
