/*
 * Holds one event's difficulty, optional title asset name and progress percentage, and shows them
 * on a panel. Setup fills in the title and the progress text, and shows the crown only at exactly
 * 100 percent. When a title asset name is given, the title is a prefab loaded asynchronously.
 * Otherwise a fixed difficulty label and a background colour from bgColors are used. Subclasses
 * can override GetAssetPath to load titles from another folder.
 */
using UnityEngine;

/// <summary>
/// AreaListで持っているイベントの情報 (AreaListからコピーしたもの)
/// </summary>
public class EventDifficultyInfo {
    //エリアの持ちのイベント情報
    public int difficulty;                           // チャレンジのモード
    public string titleAssetName;                    // 外部PrefabのAssetName
    public int progressPercentage;                   // 進捗 (単位=%)

    public EventDifficultyInfo(int _difficulty, string _titleAssetName, int _progressPercentage) {
        difficulty = _difficulty;
        titleAssetName = _titleAssetName;
        progressPercentage = _progressPercentage;
    }

    public static string GetAssetPath(string name) {
        // For example, name "jet01" gives "OutGame/EventDifficulty/jet01.prefab".
        return "OutGame/EventDifficulty/" + name + ".prefab";
    }
}

public class UI_EventDifficultyInfo : MonoBehaviour {
    // 画面領域内に配置
    [SerializeField] protected Transform m_titleRoot;
    [SerializeField] protected GameObject m_titleObject;
    [SerializeField] protected UISprite m_titleBGSprite;
    [SerializeField] protected UILabel m_titleLabel;

    [SerializeField] protected UILabel m_progressLabel;
    // 王冠にSpriteをセットして使用
    [SerializeField] protected UISprite m_crownSprite;

    // 状態ごとの色 難易度, [通常, ハード, ナイトメア]
    [SerializeField]
    public Color[] bgColors = new Color[] {
        new Color(1f, 1f, 1f, 1f),
        new Color(1f, 1f, 1f, 1f),
        new Color(1f, 1f, 1f, 1f)
    };

    public void Setup(EventDifficultyInfo info) {
        SetupTitleObject(info.difficulty, info.titleAssetName);
        SetupProgress(info.progressPercentage);
        // The crown appears only at exactly 100, so 99 or a value above 100 hides it.
        m_crownSprite.gameObject.SetActive(info.progressPercentage == 100);
    }

    /// <summary>
    /// titleAssetNameの指定がなければ従来と同じ表示方法をする
    /// </summary>
    /// <param name="difficulty"></param>
    /// <param name="titleAssetName"></param>
    protected void SetupTitleObject(int difficulty, string titleAssetName) {
        // A non-empty asset name takes the asynchronous path and returns early, so the difficulty
        // switch below is skipped.
        if (!string.IsNullOrEmpty(titleAssetName)) {
            //titleAssetNameが指定されている場合
            m_titleLabel.text = string.Empty;
            m_titleBGSprite.color = Color.black; //jetの背景は黒色

            //シリーズイベントのジェットのtitleを外部から取ってくる
            Singleton<ResourceManager>.I.LoadAsyncRequest(
                GetAssetPath(titleAssetName), this,
                delegate(AssetModel ret) {
                    // Unity's overloaded == makes a destroyed component compare equal to null.
                    // This stops the callback when the panel was destroyed before loading
                    // finished.
                    if (this == null) {
                        //すでに別の画面に行っているので何もしない
                        return;
                    }
                    // The current title object is destroyed before it is replaced, so repeated
                    // Setup calls do not stack titles under the root.
                    Destroy(m_titleObject);
                    m_titleObject = (GameObject)Instantiate(ret.asset);
                    // After reparenting, local position and scale are reset so the title sits at
                    // the root's origin at unit size.
                    m_titleObject.transform.SetParent(m_titleRoot);
                    m_titleObject.transform.localPosition = Vector3.zero;
                    m_titleObject.transform.localScale = Vector3.one;
                },
                true, false, true
            );
            return;
        }
        
        // A difficulty outside these three cases leaves the label and colour unchanged. bgColors
        // needs at least three entries, indexed 0 to 2 in this order.
        switch ((AreaModel.Param.Difficulty) difficulty) {
        case AreaModel.Param.Difficulty.Normal:
            m_titleLabel.text = "NORMAL";
            m_titleBGSprite.color = bgColors[0];
            break;
        case AreaModel.Param.Difficulty.Hard:
            m_titleLabel.text = "HARD";
            m_titleBGSprite.color = bgColors[1];
            break;
        case AreaModel.Param.Difficulty.Nightmare:
            m_titleLabel.text = "NIGHTMARE";
            m_titleBGSprite.color = bgColors[2];
            break;
        }
    }

    protected void SetupProgress(int progressPercentage) {
        // The percentage fills argument 0 of the localized reward-percent template.
        m_progressLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JETTRAVEL_REWARD_PRECENT), progressPercentage);
    }

    protected virtual string GetAssetPath(string titleAssetName) {
        return EventDifficultyInfo.GetAssetPath(titleAssetName);
    }
}
