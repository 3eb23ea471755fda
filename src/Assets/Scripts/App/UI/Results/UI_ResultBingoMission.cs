/*
 * Plays the bingo-mission result sequence. Open stores the sheet list and close callback,
 * subscribes to short taps, and starts OpenImpl. OpenImpl preloads the assets, builds one sheet UI
 * from the first entry, then plays every entry in order on that same sheet object. A sheet with no
 * new clear closes on a timer. Otherwise it animates the cleared missions, the bingo or complete
 * logos, the reward popup, the advanced job item dialog and any dialog texts, then waits for a
 * tap. After the last sheet the callback fires and the tap handler is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network = App.Network;

public class UI_ResultBingoMission : MonoBehaviour
{
	[SerializeField]
	private Transform m_sheetRoot;
	
	private System.Action							m_onClose;
	private UI_BingoMissionSheet					m_bingoSheet;	
	private AssetsModel								m_assets;
	private List<BingoInfoModel.SheetInfo>			m_bingoInfo = null;
	/// <summary>
	/// Set by OnShortTap; PlaySheet resets it just before each tap wait, so taps made during
	/// animations don't count.
	/// </summary>
	private bool									m_isClose = false;

	public void Open( List<BingoInfoModel.SheetInfo> bingoInfo, System.Action onClose )
	{
		m_bingoInfo = bingoInfo;
		m_onClose  = onClose;
		m_isClose  = false;

		// Subscribed before the sequence starts and removed only at the end of OpenImpl.
		Gesture.onShortTapE += OnShortTap;
		StartCoroutine( OpenImpl() );
	}

	private IEnumerator OpenImpl()
	{
		yield return StartCoroutine( LoadAssets() );

		CreateSheet();

		//最初の準備用に一度空のフレームを挿入
		yield return null;

		//シートごとに演出再生
		for( int i = 0; i < m_bingoInfo.Count; i++ )
		{
			yield return StartCoroutine( PlaySheet( m_bingoInfo[i] ) );
		}

		// The callback is cleared after the call so it cannot fire a second time.
		Util.SafeInvoke( m_onClose );
		m_onClose = null;

		Gesture.onShortTapE -= OnShortTap;
	}

	private IEnumerator LoadAssets()
	{
		List<string> paths = new List<string>();
		UI_BingoUtil.GetResultPreloadPaths( m_bingoInfo, ref paths );

		// The delegate stores the loaded assets in m_assets, which CreateSheet reads, so loading
		// must finish before the sheet is built.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, this, 
			delegate( AssetsModel assets ) { m_assets = assets; }, true, false, true, false ) );
	}

	private void CreateSheet()
	{
		// The first entry sets up the sheet, so an empty list throws here.
		BingoInfoModel.SheetInfo sheetInfo = m_bingoInfo[0];
		m_bingoSheet = UI_Util.CreateUI<UI_BingoMissionSheet>( transform );

		Util.SetLayerInChildren( m_bingoSheet.transform, gameObject.layer );

		// Buttons are turned off; here the sheet only plays its animations.
		m_bingoSheet.SetButtonEnabled( false );
		m_bingoSheet.SetAssets( m_assets, sheetInfo, useAnimator: true );
	}

	private IEnumerator PlaySheet( BingoInfoModel.SheetInfo sheetInfo )
	{
		// The same sheet object is reused, and Apply switches it to this entry's data.
		m_bingoSheet.Apply( sheetInfo );
		m_bingoSheet.PlayOpen();

		yield return new WaitForSeconds( 0.75f );

		//変更がない場合はスキップ
		if( sheetInfo.IsCurrentClear() == false )
		{
			//変更なしのときはウェイトが少し長め。
			yield return new WaitForSeconds( 0.25f );
			// An unchanged sheet closes without waiting for a tap: 0.75 + 0.25 + 0.5 = 1.5 s in
			// all.
			m_bingoSheet.PlayClose();

			yield return new WaitForSeconds( 0.5f );
			yield break;
		}

		//変更のあるミッションを切り替え
		yield return StartCoroutine( m_bingoSheet.PlayClearMission( sheetInfo ) );

		//ビンゴ演出中か判定
		if( sheetInfo.IsPlayBingoEffect() && sheetInfo.IsComplete() )
		{
			//フラグ演出
			yield return StartCoroutine( m_bingoSheet.PlayLogoEffect( BingoEffectType.Bingo, true, 1.5f ) );

			// Used when bingo and complete both hold: the Bingo logo plays, then this pause, then
			// the Complete logo.
			yield return new WaitForSeconds( 0.25f );

			//コンプリート演出
			yield return StartCoroutine( m_bingoSheet.PlayLogoEffect( BingoEffectType.Complete, false, 0.0f ) );
		}
		else if( sheetInfo.IsPlayBingoEffect() )
		{
			// Bingo without completion plays only the Bingo logo.
			yield return StartCoroutine( m_bingoSheet.PlayLogoEffect( BingoEffectType.Bingo, false, 0.0f ) );
		}
		else
		{
			// With no logo to play, a short pause keeps the pacing before the rewards.
			yield return new WaitForSeconds( 0.25f );
		}

		// ShowReward doesn't return until the reward popup has closed.
		yield return StartCoroutine( ShowReward( sheetInfo.bingoRewards ) );

		//進化アイテムのチェック
		QuestCompleteModel.ResultAdvancedJobItem advancedJobItemResult = sheetInfo.advancedJobItemRewards;
		// A null or empty result skips the dialog.
		if( advancedJobItemResult != null && ! advancedJobItemResult.IsEmpty )
		{
			UI_ResultAdvancedJobItemDialog.PlayParam param = UI_ResultAdvancedJobItemDialog.PlayParam.Convert( advancedJobItemResult );
			bool isAdvancedJobDialogClose = false;
			UI_ResultAdvancedJobItemDialog.Play( param, () => { isAdvancedJobDialogClose = true; } );

			// Polls once per frame until the dialog's close callback sets the flag.
			while (!isAdvancedJobDialogClose)
			{
				yield return null;
			}
		}

		//不正報酬防止されたメッセージ用
		foreach( string dialogText in sheetInfo.dialogText)
		{
			// Each text gets its own OK dialog, and the next one opens only after the previous one
			// has closed.
			bool isOpenDialog = true;
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, dialogText, ret => { isOpenDialog = false; }, isFrontalCollider:false );
			
			while( isOpenDialog )
			{
				yield return null;
			}
		}

		//タップ待ち
		m_isClose = false;
		while( m_isClose == false )
		{
			yield return null;
		}

		// Runs only after a tap during the wait above.
		m_bingoSheet.PlayClose();

		//Logoの演出が必要
		if( sheetInfo.IsComplete() && ! sheetInfo.IsLastSheet() )
		{
			// The Next logo plays only for a completed sheet that isn't the last one, and
			// DestroyItem runs before the loop applies the next entry.
			yield return StartCoroutine( m_bingoSheet.PlayLogoEffect( BingoEffectType.Next, true, 0.0f ) );
			m_bingoSheet.DestroyItem();
		
			yield return null;
		}
		else
		{
			//送りの必要がないときは少し長くする。
			yield return new WaitForSeconds( 0.5f );
			yield break;
		}
	}

	private IEnumerator ShowReward( QuestCompleteModel.RewardInfo rewards )
	{
		bool isClose = false;
		// The popup destroys its own GameObject in its close callback, and that same callback ends
		// the wait.
		UI_BingoMisstionAchieveReward ui = UI_Util.CreateUI<UI_BingoMisstionAchieveReward>( transform );

		ui.Open( rewards, () =>
		{
			GameObject.Destroy( ui.gameObject );
			isClose = true;
		} );

		while( isClose == false )
		{
			yield return null;
		}
	}
	#region Public Method

	/// <summary>
	/// ビンゴミッション又はビンゴミッションが達成判定かに。
	/// </summary>
	public bool IsCurrentClearMissiton()
	{
		// Returns false before Open has supplied a list.
		if( m_bingoInfo == null )
		{
			return false;
		}

		foreach( BingoInfoModel.SheetInfo sheetInfo in m_bingoInfo )
		{
			if( sheetInfo.isPlayBingoEffect )
			{
				return true;
			}
			
			foreach( BingoInfoModel.SquareInfo squareInfo in sheetInfo.squareInfo )
			{
				// A mission counts as newly cleared when it is cleared but not yet achieved.
				if( squareInfo.mission.IsAchieved == false && squareInfo.mission.IsCleared )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// ビンゴ演出があるかに。
	/// </summary>
	public bool IsPlayBingoEffect()
	{
		if( m_bingoInfo == null )
		{
			return false;
		}

		foreach( BingoInfoModel.SheetInfo sheetInfo in m_bingoInfo )
		{
			if( sheetInfo.isPlayBingoEffect )
			{
				return true;
			}
		}

		return false;
	}

	#endregion	// Public Method

	#region Private Event

	private void OnShortTap( Vector2 screen_pos )
	{
		// A short tap anywhere sets the flag, but PlaySheet reads it only during its tap wait.
		m_isClose = true;
	}
	#endregion	// Private Event

}
