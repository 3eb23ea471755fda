/*
 * Continue dialog that adds a Retry button to the Yes/No pair when quest retry is valid and no
 * user player is alive. SetupDialogState chooses between two anchor layouts, a taller one with
 * room for Retry, and applies them. SetupButtons enables Yes and No and shows Retry, which stays
 * disabled while the retry wait time runs. Update then enables Retry once the wait is over. Close
 * records the result, disables all three buttons and plays the close tween.
 */
using UnityEngine;

public class UI_ContinueDialog : UI_Dialog
{
    [SerializeField]
    private UIButton m_ButtonRetry = null;

    protected override void SetupDialogState()
    {
        var SpriteButtonNo = m_ButtonNo.GetComponent<UISprite>();
        var SpriteButtonYes = m_ButtonYes.GetComponent<UISprite>();

        // The same condition is checked in SetupButtons and Update, and the checks must stay
        // identical or the layout and the Retry button's visibility will disagree.
        if (InGameManager.I.IsValidQuestRetry() && Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count <= 0)
        {
            // The retry layout moves the background's bottom from -200 to -325 and its top from
            // 160 to 120. The title band moves down from 105-164 to 61-120, and both buttons from
            // 46-122 to 165-241.
            m_SpriteBG.leftAnchor.absolute = -50;
            m_SpriteBG.rightAnchor.absolute = 50;
            m_SpriteBG.bottomAnchor.absolute = -325;
            m_SpriteBG.topAnchor.absolute = 120;

            m_SpriteTitleBG.leftAnchor.absolute = -50;
            m_SpriteTitleBG.rightAnchor.absolute = 43;
            m_SpriteTitleBG.bottomAnchor.absolute = 61;
            m_SpriteTitleBG.topAnchor.absolute = 120;

            SpriteButtonNo.leftAnchor.absolute = 91;
            SpriteButtonNo.rightAnchor.absolute = -1;
            SpriteButtonNo.bottomAnchor.absolute = 165;
            SpriteButtonNo.topAnchor.absolute = 241;

            SpriteButtonYes.leftAnchor.absolute = 1;         
            SpriteButtonYes.rightAnchor.absolute = -91;
            SpriteButtonYes.bottomAnchor.absolute = 165;
            SpriteButtonYes.topAnchor.absolute = 241;
        }
        else
        {
            m_SpriteBG.leftAnchor.absolute = -50;
            m_SpriteBG.rightAnchor.absolute = 50;
            m_SpriteBG.bottomAnchor.absolute = -200;
            m_SpriteBG.topAnchor.absolute = 160;

            m_SpriteTitleBG.leftAnchor.absolute = -50;
            m_SpriteTitleBG.rightAnchor.absolute = 43;
            m_SpriteTitleBG.bottomAnchor.absolute = 105;
            m_SpriteTitleBG.topAnchor.absolute = 164;

            SpriteButtonNo.leftAnchor.absolute = 91;
            SpriteButtonNo.rightAnchor.absolute = -1;
            SpriteButtonNo.bottomAnchor.absolute = 46;
            SpriteButtonNo.topAnchor.absolute = 122;

            SpriteButtonYes.leftAnchor.absolute = 1;
            SpriteButtonYes.rightAnchor.absolute = -91;
            SpriteButtonYes.bottomAnchor.absolute = 46;
            SpriteButtonYes.topAnchor.absolute = 122;
        }

        // Reset then update makes the new absolute offsets take effect on each widget right away.
        m_SpriteBG.ResetAnchors();
        m_SpriteBG.UpdateAnchors();

        m_SpriteTitleBG.ResetAnchors();
        m_SpriteTitleBG.UpdateAnchors();
        

        SpriteButtonNo.ResetAnchors();
        SpriteButtonNo.UpdateAnchors();

        SpriteButtonYes.ResetAnchors();
        SpriteButtonYes.UpdateAnchors();
    }

    protected override void SetupButtons(Dialog.Type type)
    {
        m_ButtonYes.collider.enabled = m_ButtonYes.isEnabled = true;
        m_ButtonNo.collider.enabled = m_ButtonNo.isEnabled = true;

        m_ButtonYes.gameObject.SetActive(true);
        m_ButtonNo.gameObject.SetActive(true);

        if (InGameManager.I.IsValidQuestRetry() && Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count <= 0)
        {
            // Retry is shown but not clickable until the wait time has passed.
            m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = !InGameManager.I.InGameUI.IsWaitRetryTime();

            m_ButtonRetry.gameObject.SetActive(true);
        }
        else
        {
            m_ButtonRetry.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Only ever enables Retry; once enabled it is not disabled again here.
        if (InGameManager.I.IsValidQuestRetry() && Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count <= 0)
        {
            if ( ! InGameManager.I.InGameUI.IsWaitRetryTime() )
                m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = true;
        }
    }

    public override void Close(Dialog.Result result)
    {
        m_Result = result;

        // Disabling every button stops a second press from changing the result while the close
        // tween plays.
        m_ButtonYes.collider.enabled = m_ButtonYes.isEnabled = false;
        m_ButtonNo.collider.enabled = m_ButtonNo.isEnabled = false;
        m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = false;

        m_TweenClose.enabled = true;
        m_TweenClose.ResetToBeginning();
        m_TweenClose.PlayForward();
    }

    public virtual void OnButton(GameObject buttonObj)
    {
        // Each button name maps to one dialog result.
        switch (buttonObj.name)
        {
            case "Button Retry":
                Close(Dialog.Result.Retry);
                break;
            case "Button Yes":
                Close(Dialog.Result.Yes);
                break;

            case "Button No":
                Close(Dialog.Result.No);
                break;

            default: break;
        }
    }
}
