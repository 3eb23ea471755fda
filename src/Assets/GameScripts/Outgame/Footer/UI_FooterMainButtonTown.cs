/// <summary>
/// Footer main button for the town category. It fixes its category and sprite names, and on Open it
/// takes the basement flags from the footer data. Those flags decide whether the basement
/// sub-button is greyed out and where the Town scene starts. Choosing the floor sub-button, or
/// pressing the main button during the tutorial, also sets the global basement type before
/// switching to the Town scene. During the town tutorial it asks for a pointing finger unless Town
/// is already the current scene.
/// </summary>
public class UI_FooterMainButtonTown : UI_FooterMainButton
{
    //サブボタン種類
    public enum SubCategory
    {
        FLOOR = 0,          // へやすみ
        BASEMENT,           // ちかしつ

        MAX,
    };

    private bool m_isEnableSubButtonTownBasement = false;
    private bool m_isBasementTutorialComplete = false;

    //-----------------------------------------------
    protected override UI_FooterMenu.FooterMainCategory GetMainCategory()
    {
        return UI_FooterMenu.FooterMainCategory.TOWN;
    }

    //-----------------------------------------------
    protected override string GetButtonSpriteName()
    {
        return "btn_bottom_town";
    }

    //-----------------------------------------------
    protected override string GetTitleSpriteName()
    {
        return "txt_town";
    }


    //-----------------------------------------------
    public override void Open(BaseModel.FooterData footerData)
    {
        // Both flags are stored before base.Open runs; SetupSubButton and OnSubButton later read
        // these stored copies rather than the footer data.
        m_isEnableSubButtonTownBasement = footerData.IsEnableBasementTownButton;
        m_isBasementTutorialComplete = footerData.IsBasementTutorialComplete;
        base.Open(footerData);
    }
    //-----------------------------------------------
    // ボタンが押せるかどうか
    protected override bool IsButtonEnable()
    {
        // 街チュートリアル中は押せない
        return Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown();
    }

    //-----------------------------------------------
    protected override void SetupSubButton(UI_FooterSubButton button, BaseModel.FooterData footerData)
    {
        SubCategory type = (SubCategory)button.Subcategory;
        switch (type)
        {
            // Only the basement sub-button depends on state here; the floor sub-button is left as
            // it is.
            case SubCategory.BASEMENT:
                // 地下室に入れるかどうか
                button.SetButtonEnable(m_isEnableSubButtonTownBasement);
                break;

        }
    }


    //-----------------------------------------------------------
    // Footerの指部分を作成するかどうか
    public override bool IsNeedTutorialFinger()
    {
        // All three must hold: the town tutorial is in progress, the town button is usable, and
        // the Town scene is not already open. This keeps the finger off the button for the screen
        // already in view.
        return Singleton<GlobalDataManager>.I.m_Tutorial.IsTownTutorial() &&
            Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() &&
            Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Town;
    }
    //-----------------------------------------------------------
    // チュートリアル中に街ボタンが押された時
    protected override void OnMainButtonInTutorial()
    {
        // After the base handling, the global basement type is reset to Unknown and the Town scene
        // is loaded, so the tutorial entry carries no floor or basement choice.
        base.OnMainButtonInTutorial();

        // 最初は部屋から
        Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Unknown;
        SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
    }

    //-----------------------------------------------
    // サブボタンが選択されたとき
    public override void OnSubButton(int subCategoryIndex)
    {
        base.OnSubButton(subCategoryIndex);

        SubCategory type = (SubCategory)subCategoryIndex;
        switch (type)
        {
            case SubCategory.FLOOR:
                // へやから入る
                Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Floor;
                SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
                break;

            case SubCategory.BASEMENT:
                // A locked basement only shows an OK dialog and keeps the current scene. An open
                // one picks BasementEntrance once the basement tutorial is complete and Basement
                // before that, then loads Town.
                if (m_isEnableSubButtonTownBasement)
                {
                    Singleton<GlobalDataManager>.I.m_CurrentBasementType = m_isBasementTutorialComplete ? TownModel.BasementType.BasementEntrance : TownModel.BasementType.Basement;
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Town);

                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BASEMENT_NOT_OPEN));
                }
                break;
        }
    }
}
