/*
 * Plays the bid game result screen: it lists the assets it will need, fills in the challenge name,
 * reward and rate, then runs the show, win-or-lose and coin stages in turn before waiting for the
 * close button. GetPreloadPaths lists the same sound, icon, effect and logo paths that Init and
 * ExecuteEvent use later, and picks the win or lose set from the result's isWin. Open is the
 * single coroutine that drives the sequence. Each animated stage waits for m_animation to stop,
 * and the last stage loops until OnButton clears m_waitClose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_ResultBidGame : MonoBehaviour
{
	[SerializeField] private UILabel m_challengeName;
	[SerializeField] private UILabel m_rewardRate;
	[SerializeField] private UILabel m_reward;
	[SerializeField] private UIButton m_closeButton;
	[SerializeField] private UITexture m_iconTexture;
	[SerializeField] private Animation m_animation;
	[SerializeField] private Transform m_logoLocator;
	[SerializeField] private Transform m_cointEffectLocator;

	public Color winColor;
	public Color loseColor;

	/// <summary>
	/// WaitClose sets this and OnButton clears it; while it is true, the coroutine started by Open
	/// stays suspended.
	/// </summary>
	private bool m_waitClose;

	private static readonly string SHOW_CLIP_NAME = "UI_ResultBidGame@Show";
	private static readonly string WIN_CLIP_NAME = "UI_ResultBidGame@Win";
	private static readonly string LOSE_CLIP_NAME = "UI_ResultBidGame@Lose";
	private static readonly string COIN_CLIP_NAME = "UI_ResultBidGame@Coin";

	private static readonly string SHOW_SE = "dl_glove_large";
	private static readonly string COIN_SE = "dl_wanted_coin";
	private static readonly string LOSE_SE = "dl_gambling_lose";
	private static readonly string WIN_SE = "dl_gambling_win";

	private static readonly string WIN_LOGO_NAME = "Quest/BidGame/logo_text_gambling_Win";
	private static readonly string LOSE_LOGO_NAME = "Quest/BidGame/logo_text_gambling_Lose";

	private static readonly string ICON_NAME = "gambling_item_gold";

	private static readonly int COIN_EFFECT_ID = 17749;

	/// <summary>
	/// Appends to the caller's list rather than replacing it: a win adds six paths and a loss adds
	/// four, matching what the matching branch of ExecuteEvent and CreateLogo will load.
	/// </summary>
	public static void GetPreloadPaths(ref List<string> paths, QuestCompleteModel.Param questComplete)
    {
		paths.Add( AssetModel.Sound.GetAssetPath( SHOW_SE ) );
		paths.Add( BidGameHelper.GetImageAssetPath( ICON_NAME, ".png" ) );

		if( questComplete.gambleResult.isWin )
		{
			paths.Add( AssetModel.Sound.GetAssetPath( COIN_SE ) );
			paths.Add( AssetModel.Sound.GetAssetPath( WIN_SE ) );
			paths.Add( AssetModel.Effect.GetAssetPath( COIN_EFFECT_ID ) );
			paths.Add( AssetModel.Quest.GetLogoAssetPath( WIN_LOGO_NAME ) );
		}
		else
		{
			paths.Add( AssetModel.Sound.GetAssetPath( LOSE_SE ) );
			paths.Add( AssetModel.Quest.GetLogoAssetPath( LOSE_LOGO_NAME ) );
		}
    }

	/// <summary>
	/// Each step finishes before the next one starts, so the close button only appears after the
	/// coin count-up and its one-second pause. The caller must run this as a coroutine and pass
	/// assets that already hold the icon path.
	/// </summary>
	public IEnumerator Open( QuestCompleteModel.Param questComplete, AssetsModel assets )
	{
		Init( questComplete, assets );
		yield return StartCoroutine( Show() );
		yield return StartCoroutine( this.Logo( questComplete.gambleResult ) );
		yield return StartCoroutine( Coin( questComplete.gambleResult ) );
		yield return StartCoroutine( WaitClose() );
	}

	private void Init( QuestCompleteModel.Param questComplete, AssetsModel assets )
	{
		AssetModel results = null;

		var result = questComplete.gambleResult;

		m_challengeName.text = result.challengeName;
		m_reward.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BIDGAME_REWARD, result.beforeReward );
		m_closeButton.gameObject.SetActive( false );

		// With one challenge the rate label keeps its authored text; from the second challenge on
		// it shows the rate, coloured by the outcome.
		if( result.challengeCount > 1 )
		{
			m_rewardRate.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BIDGAME_REWARD_RATE, result.rewardRate );
			m_rewardRate.color = result.isWin ? winColor : loseColor;
		}

		// The lookup uses the same path GetPreloadPaths added; if it is missing the texture is
		// left unchanged, and if the asset is not a Texture it becomes null.
		if( assets.results.TryGetValue( BidGameHelper.GetImageAssetPath( ICON_NAME, ".png" ), out results ) )
		{
			m_iconTexture.mainTexture = results.asset as Texture;
		}
	}

	private IEnumerator Show()
	{
		Singleton<SoundManager>.I.PlaySplitSE( UI_ResultBidGame.SHOW_SE );
		m_animation.Play( UI_ResultBidGame.SHOW_CLIP_NAME );
		while( m_animation.isPlaying )
		{
			yield return null;
        }
	}

	private IEnumerator Logo( GambleQuestModel.Complete result )
	{
		var animName = result.isWin ? UI_ResultBidGame.WIN_CLIP_NAME : UI_ResultBidGame.LOSE_CLIP_NAME;

		m_animation.Play( animName );
		while( m_animation.isPlaying )
		{
			yield return null;
        }
	}

	private IEnumerator Coin( GambleQuestModel.Complete result )
	{
		var color = result.isWin ? winColor : loseColor;

		// Only a win starts the coin clip; on a loss no clip is started here.
		if( result.isWin )
		{
			m_animation.Play( UI_ResultBidGame.COIN_CLIP_NAME );
		}

		if( result.beforeReward != result.afterReward )
		{
			var time     = 0f;
			var duration = 1.5f;

			// Counts the label from beforeReward to afterReward over 1.5 seconds. For 100 to 400,
			// at time 0.75 the fraction is 0.5 and the label reads 250. The int cast truncates,
			// and the loop exits before the fraction reaches 1.
			while( time < duration )
			{
				var reward = (int)Mathf.Lerp( result.beforeReward, result.afterReward, time / duration );
				m_reward.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BIDGAME_REWARD, reward );

                time += Time.deltaTime;

				yield return null;
            }
		}

		// Writes the exact final amount, because the loop above stops short of it and is skipped
		// entirely when the amount is unchanged.
		m_reward.text  = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BIDGAME_REWARD, result.afterReward );
		m_reward.color = color;

		yield return new WaitForSeconds( 1f );

		while( m_animation.isPlaying )
		{
			yield return null;
        }
	}

	/// <summary>
	/// Shows the close button that Init hid, then polls once per frame until OnButton clears the
	/// flag.
	/// </summary>
	private IEnumerator WaitClose()
	{
		m_waitClose = true;
		m_closeButton.gameObject.SetActive( true );
		while( m_waitClose )
		{
			yield return null;
		}
	}

	/// <summary>
	/// Dispatches by event name, and unknown names do nothing; no method in this class calls it.
	/// The coin effect and the logos are parented with worldPositionStays false, so they take the
	/// locator's local placement.
	/// </summary>
	private void ExecuteEvent( string eventArg )
	{
		EffectController effect;

		switch( eventArg )
		{
		case "ShowCoinEffect":
			Singleton<SoundManager>.I.PlaySplitSE( UI_ResultBidGame.COIN_SE );
			effect = Singleton<EffectManager>.I.Create( UI_ResultBidGame.COIN_EFFECT_ID );
			effect.isManaged = false;
			effect.transform.SetParent( m_cointEffectLocator, false );
			break;

		case "ShowWinLogo":
			Singleton<SoundManager>.I.PlaySplitSE( UI_ResultBidGame.WIN_SE );
			CreateLogo( WIN_LOGO_NAME );
			break;

		case "ShowLoseLogo":
			Singleton<SoundManager>.I.PlaySplitSE( UI_ResultBidGame.LOSE_SE );
			CreateLogo( LOSE_LOGO_NAME );
			break;
		}
	}

	/// <summary>
	/// A failed load, or an asset that is not a GameObject, leaves the screen without a logo
	/// instead of throwing.
	/// </summary>
	private void CreateLogo( string logoName )
	{
		var original = Singleton<ResourceManager>.I.Load( AssetModel.Quest.GetLogoAssetPath( logoName ) );

		if( original == null )
			return ;

		var go = Instantiate( original ) as GameObject;

		if( go == null )
			return ;

		go.transform.SetParent( m_logoLocator, false );
    }

	private void CompleteAnim()
	{

	}

	/// <summary>
	/// Clears the flag that WaitClose polls, so Open's coroutine finishes on the next frame.
	/// </summary>
	private void OnButton()
	{
		m_waitClose = false;
    }
}
