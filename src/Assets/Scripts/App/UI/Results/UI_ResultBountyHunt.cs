/*
 * Shows a bounty-hunt result. GetPreloadPaths adds the monster thumbnail, three sound effects and
 * two effects so the caller can load them. Open writes the thumbnail, name and bounty from the
 * loaded assets, then plays the Show, Stamp and Coin clips one after another, and each step waits
 * until the Animation stops. ExecuteEvent creates the stamp or coin effect and plays its sound
 * when given the matching event name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultBountyHunt : MonoBehaviour
{
	private static readonly string SHOW_CLIP_NAME			= "UI_ResultBountyHunt@Show";
	private static readonly string STAMP_CLIP_NAME			= "UI_ResultBountyHunt@Stamp";
	private static readonly string COIN_CLIP_NAME			= "UI_ResultBountyHunt@Coin";

	private static readonly string SHOW_SE					= "dl_glove_large";
	private static readonly string STAMP_SE					= "dl_gacha_stamp_get";
	private static readonly string COIN_SE					= "dl_wanted_coin";

	private static readonly int    STAMP_EFFECT_ID			= 15270;
	private static readonly int    COIN_EFFECT_ID			= 15269;

	[SerializeField]
	private UITexture			m_monsterIcon				= null;

	[SerializeField]
	private UILabel				m_monsterName				= null;

	[SerializeField]
	private UILabel				m_bounty					= null;

	[SerializeField]
	private Animation			m_animation					= null;

	[SerializeField]
	private Transform			m_stampRoot					= null;

	[SerializeField]
	private Transform			m_cointEffectLocator		= null;

	/// <summary>
	/// Init looks up the thumbnail by the same path built here, so this list has to include it or
	/// that lookup fails.
	/// </summary>
	public static void GetPreloadPaths( ref List<string> paths, QuestCompleteModel.Param questComplete )
	{
		QuestCompleteModel.BountyHuntResult bountyHuntResult = questComplete.bountyHuntResult;
		paths.Add( AssetModel.Monster.GetThumbnailAssetPath( bountyHuntResult.monsterId ) );
		paths.Add( AssetModel.Sound.GetAssetPath( SHOW_SE ) );
		paths.Add( AssetModel.Sound.GetAssetPath( STAMP_SE ) );
		paths.Add( AssetModel.Sound.GetAssetPath( COIN_SE ) );
		paths.Add( AssetModel.Effect.GetAssetPath( STAMP_EFFECT_ID ) );
		paths.Add( AssetModel.Effect.GetAssetPath( COIN_EFFECT_ID ) );
	}

	public IEnumerator Open( QuestCompleteModel.Param questComplete, AssetsModel assets )
	{
		Init( questComplete, assets );

		yield return StartCoroutine( Show() );
		yield return StartCoroutine( Stamp() );
		yield return StartCoroutine( Coin() );
	}

	private void Init( QuestCompleteModel.Param questComplete, AssetsModel assets )
	{
		QuestCompleteModel.BountyHuntResult bountyHuntResult = questComplete.bountyHuntResult;
		// The `as Texture` cast yields null if the loaded asset isn't a Texture.
		m_monsterIcon.mainTexture	= assets.results[AssetModel.Monster.GetThumbnailAssetPath( bountyHuntResult.monsterId )].asset as Texture;
		m_monsterName.text			= bountyHuntResult.monsterName;
		// "#,0" groups thousands with the current culture's separator, for example 1234567 becomes
		// "1,234,567" in English.
		m_bounty.text				= string.Format( "{0:#,0}", bountyHuntResult.bounty );
	}

	private IEnumerator Show()
	{
		// Only Show plays its sound here; the stamp and coin sounds come from ExecuteEvent.
		Singleton<SoundManager>.I.PlaySplitSE( SHOW_SE );
		m_animation.Play( SHOW_CLIP_NAME );
		// Polls once per frame, so the next clip starts only after this one has stopped.
		while( m_animation.isPlaying )
		{
			yield return null;
		}
	}

	private IEnumerator Stamp()
	{
		m_animation.Play( STAMP_CLIP_NAME );
		while( m_animation.isPlaying )
		{
			yield return null;
		}
	}

	private IEnumerator Coin()
	{
		m_animation.Play( COIN_CLIP_NAME );
		while( m_animation.isPlaying )
		{
			yield return null;
		}
	}

	private void ExecuteEvent( string eventArg )
	{
		switch( eventArg )
		{
		case "ShowStampEffect":
		{
			EffectController stampEffect = Singleton<EffectManager>.I.Create( STAMP_EFFECT_ID );
			// isManaged is set false, and worldPositionStays false keeps the effect's local
			// transform relative to the stamp root.
			stampEffect.isManaged = false;
			stampEffect.transform.SetParent( m_stampRoot, worldPositionStays: false );
			Singleton<SoundManager>.I.PlaySplitSE( STAMP_SE );
			break;
		}
		case "ShowCoinEffect":
		{
			Singleton<SoundManager>.I.PlaySplitSE( COIN_SE );
			EffectController coinEffect = Singleton<EffectManager>.I.Create( COIN_EFFECT_ID );
			coinEffect.isManaged = false;
			coinEffect.transform.SetParent( m_cointEffectLocator, worldPositionStays: false );
			break;
		}
		}
	}

	private void CompleteAnim()
	{
	}
}
