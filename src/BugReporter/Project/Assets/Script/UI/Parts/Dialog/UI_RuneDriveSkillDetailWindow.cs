using UnityEngine;
using System;

public class UI_RuneDriveSkillDetailWindow : MonoBehaviour
{
    /// <summary>
    /// 親オブジェクト(スロットの親)のオブジェクト.
    /// </summary>
    [SerializeField]
    private GameObject m_slotRoot;

    /// <summary>
    /// 閉じたときの挙動.
    /// </summary>
    private Action m_onClose;

    /// <summary>
    /// ウィンドウを閉じる.
    /// </summary>
    private void Close()
    {
        // Closing only runs the callback; this component does not hide or destroy the window
        // itself.
        Util.SafeInvoke(m_onClose);
    }

    /// <summary>
    /// 開いている場合は強制終了.
    /// </summary>
    public void ForceClose()
    {
        Close();
    }

    /// <summary>
    /// ウィンドウを開く.
    /// </summary>
    /// <param name="detail">UI RuneDriveSkillDetail.</param>
    /// <param name="card">カード情報.</param>
    /// <param name="onComplete">完了時の処理.</param>
    public void Open(UI_RuneDriveSkillDetail detail, CardModel.Param card, Action onComplete = null)
    {
        if (m_slotRoot == null)
        {
            return;
        }

        // The callback is replaced only when the slot root exists. If this method returns early, a
        // later Close still runs the previous callback.
        m_onClose = onComplete;

        detail.SetupPrefab(card, new UI_RuneDriveSkillDetail.Param
        {
            root = m_slotRoot,
            setupIcon = true,
            setupLabel = true,
        });
    }

    /// ボタンのコールバックで受け取りたい関数.
    public void OnButton( GameObject buttonObj )
    {
        this.Close();
    } // OnButton.
}
