/*
 * Holds serialized references to a background sprite and three UI_AreaDifficultMenuButton
 * instances. It also holds an area parameter, a rank value and two height settings, and declares
 * no methods.
 */
using UnityEngine;

/// <summary>
/// [V2]難易度変更 ボタンのBGデザインが変わったクエスト一覧画面で使う
/// </summary>
public class UI_AreaDifficultMenu : MonoBehaviour
{
    [SerializeField]
    private UISprite m_SpriteBG = null;
    [SerializeField]
    private UI_AreaDifficultMenuButton m_ButtonNormal = null;
    [SerializeField]
    private UI_AreaDifficultMenuButton m_ButtonHard = null;
    [SerializeField]
    private UI_AreaDifficultMenuButton m_ButtonNightmare = null;

    private AreaModel.Param m_AreaParam;
    private int m_rankNightmareLock;

    [SerializeField]
    private int height2Difficulty;
    [SerializeField]
    private int height3Difficulty;
}
