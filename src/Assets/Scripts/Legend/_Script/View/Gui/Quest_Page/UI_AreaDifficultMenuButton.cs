/*
 * Draws one difficulty button in one of four states through SetState. Each sprite and the button
 * are null-checked, so any of them can be left unassigned.
 */
using UnityEngine;

/// <summary>
/// [V2]難易度変更 ボタンのBGデザインが変わったクエスト一覧画面で使う
/// </summary>
public class UI_AreaDifficultMenuButton : MonoBehaviour
{
    public enum State
    {
        NONE,    // 何も表示しない
        LOCK,    // 鍵
        DEFAULT, // 通常状態
        SELECTED,// 選択状態
    }

    [SerializeField]
    private UISprite m_SpriteBase;
    [SerializeField]
    private UISprite m_SpriteFrame;
    [SerializeField]
    private UISprite m_SpriteCaption;
    [SerializeField]
    private UISprite m_SpriteLock;
    [SerializeField]
    private UIButton m_Button;

    public void SetState( State state )
    {
        Color COLOR_DEFAULT = Color.white;
        // Selected parts are darkened to 40 percent gray, and every other state uses white.
        Color COLOR_SELECTED = new Color( 0.4f, 0.4f, 0.4f );

        // 鍵
        if( m_SpriteLock != null )
        {
            // Only LOCK shows the lock sprite; in that state the base and caption still take the
            // default colour and the button stays active.
            m_SpriteLock.gameObject.SetActive( state == State.LOCK );
        }

        // ベースとキャプション
        if( m_SpriteBase != null )
        {
            switch( state )
            {
            case State.SELECTED:
                m_SpriteBase.color = COLOR_SELECTED;
                break;
            default:
                m_SpriteBase.color = COLOR_DEFAULT;
                break;
            }
        }
        if( m_SpriteCaption != null )
        {
            switch( state )
            {
            case State.SELECTED:
                m_SpriteCaption.color = COLOR_SELECTED;
                break;
            default:
                m_SpriteCaption.color = COLOR_DEFAULT;
                break;
            }
        }

        // ボタン
        if( m_Button != null )
        {
            // Only NONE deactivates the button object, so LOCK and DEFAULT differ solely by the
            // lock sprite.
            m_Button.gameObject.SetActive( state != State.NONE );
        }
    }
}
