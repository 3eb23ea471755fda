/*
 * Handles a fatal error screen. On open it closes menus and common UI, replaces the current world,
 * area, location and quest data with fresh instances, and clears notifications. After one second
 * it soft-resets the game, normally behind an alert dialog.
 */
using UnityEngine;

/// <summary>
/// UI_Fatal.
/// 
/// \description
///  致命的なエラーを検出した時に表示されるウインドウのスクリプト
/// </summary>
public class UI_Fatal : UIController
{
	//!< ダイアログ表示スキップフラグ
	public	static	bool	IsSkipShowDialog	= false;

	/// <summary>
    /// オープンした際のハンドラ
	/// </summary>
	public	override	void		Open( System.Action<bool> onComplete )
	{
		// メニュー削除
		if ( Singleton<OutGameManager>.I.Menu != null )
		{
						Singleton<OutGameManager>.I.Menu.CloseAll();
		}
		Singleton<UIManager>.I.CommonUI.CloseAll();

		// エリアモデル破棄
		Singleton<GlobalDataManager>.I.m_CurrentWorld			= new WorldModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentArea			= new AreaModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentLocation		= new LocationModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentQuest			= new QuestModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest	= new QuestGenerateModel.Param();

		// プッシュ解除
		if(Singleton<NotificationManager>.IsValid())
		{
			Singleton<NotificationManager>.I.Cleanup();
		}

		// The reset runs one second later, while onComplete is reported straight away below.
		Util.InvokeAfterSeconds(this, 1.0f, ExecuteSoftReset);

		// onComplete.Invoke が無いと OpenIdleImp から進まない
		if (onComplete != null)
			onComplete(true);
	}
	
	//!< リセットによって、タイトル画面に戻す
	void ExecuteSoftReset()
	{
		// シーン遷移でロックされているので解除
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
		// ダイアログ表示スキップ
		if (IsSkipShowDialog)
		{
			// The skip flag is cleared as it is used, so it affects only one reset.
			IsSkipShowDialog = false;
			Singleton<GlobalDataManager>.I.SoftReset(true);
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.Alert
			,	Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_FATAL_ERROR)
			,	sel =>
				{
					// Whichever way the alert is closed, the same soft reset follows.
					Singleton<GlobalDataManager>.I.SoftReset(true);
				}
			);
		}
	}
}
