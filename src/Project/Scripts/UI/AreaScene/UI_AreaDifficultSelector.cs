/*
 * Shows which quest difficulty is stored in the common save data and lets buttons change it.
 * SetupButton hides the three background sprites and reveals the one matching LastQuestDifficulty.
 * OnButton maps button names to opening or closing the difficulty menu, or to ChangeDifficult.
 * Choosing a different value writes it back to the save data and switches to the Area out-game
 * scene, while choosing the current value only closes the menu.
 */
using System;

using UnityEngine;

/// <summary>
/// Area難易度セレクタ.
/// </summary>
public class UI_AreaDifficultSelector : MonoBehaviour
{
    [SerializeField]
    private UISprite normalBG;
    [SerializeField]
    private UISprite normalLabel;
    [SerializeField]
    private UISprite hardBG;
    [SerializeField]
    private UISprite hardLabel;
    [SerializeField]
    private UISprite nightmareBG;

    /// <summary>
    /// Optional hooks around the menu: the first runs just before it is shown, the second just
    /// after it is hidden; either may be null.
    /// </summary>
    private System.Action PreaOpenAction;
    private System.Action PostCloseAction;

    [SerializeField]
    GameObject          m_MenuRoot;             // Menuのルート

    [SerializeField]
    UI_AreaDifficultMenu    m_DifficultMenu;    // 難易度Menu

    /// <summary>
    /// ボタンステータス.
    /// </summary>
    private enum ButtonState
    {
        None,
        Lock,
        Selected,
        Selectable,
    }

    /// <summary>
    /// クリーンアップ.
    /// </summary>
    public void CleanUp()
    {

    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup()
    {
        // ボタン
        SetupButton();
        
        // メニューパネル
        SetupMenu();
    }

    /// <summary>
    /// セットアップボタン.
    /// </summary>
    public void SetupButton()
    {
        // 現在の難易度取得
        AreaModel.Param.Difficulty diff = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

        // スプライトを消すよ
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);

        // A difficulty outside these three cases leaves every background hidden.
        switch (diff)
        {
            case AreaModel.Param.Difficulty.Normal:
                normalBG.gameObject.SetActive(true);
                break;
            
            case AreaModel.Param.Difficulty.Hard:
                hardBG.gameObject.SetActive(true);
                break;
            
            case AreaModel.Param.Difficulty.Nightmare:
                nightmareBG.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// メニューのセットアップ.
    /// </summary>
    public void SetupMenu()
    {
        if( m_DifficultMenu != null )
        {
        }
    }

    /// <summary>
    /// ボタンが押された.
    /// </summary>
    /// <param name="btn"></param>
    private void OnButton(GameObject btn)
    {
        // Dispatch is by GameObject name, so renaming a button in the scene breaks its action;
        // names not listed here are ignored.
        switch( btn.name )
        {
            case "Button Selector":
                OpenMenu();
                break;

            case "Button Close":
                CloseMenu();
                break;

            case "Button Normal":
                ChangeDifficult(AreaModel.Param.Difficulty.Normal);
                break;
            
            case "Button Hard":
                ChangeDifficult(AreaModel.Param.Difficulty.Hard);
                break;
            
            case "Button Nightmare":
                break;
        }
    }
    
    /// <summary>
    /// セットアップナイトメア.
    /// </summary>
    public void SetupNightmare()
    {

    }

    /// <summary>
    /// メニューOpen.
    /// </summary>
    public void OpenMenu()
    {
        // Open前イベント
        if( PreaOpenAction != null )
        {
            // Called before the menu GameObject is activated; CloseMenu mirrors this by hiding the
            // menu first and calling its hook afterwards.
            PreaOpenAction();
        }

        if( m_DifficultMenu != null )
        {
            m_DifficultMenu.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// メニューClose.
    /// </summary>
    public void CloseMenu()
    {
        if( m_DifficultMenu != null )
        {
            m_DifficultMenu.gameObject.SetActive( false );
        }

        // Close後イベント
        if( PostCloseAction != null )
        {
            PostCloseAction();
        }
    }
 
    /// <summary>
    /// 難易度を変更する.
    /// </summary>
    /// <param name="newDifficult">変更する難易度</param>
    private void ChangeDifficult(AreaModel.Param.Difficulty newDifficult)
    {
        // 現在の難易度
        AreaModel.Param.Difficulty diff = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

        // Choosing the difficulty already stored writes nothing and triggers no scene change; it
        // only closes the menu. Otherwise the new value is stored in the save data before the
        // scene change is requested.
        if (diff == newDifficult ) 
        {
            CloseMenu();
            return;
        }

        // 共通セーブデータに設定
        Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = newDifficult;

        // 再ロード
        SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
    }
}
