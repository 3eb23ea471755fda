/*
 * Runs a scripted conversation screen: Open loads the text file "Event/<name>.txt", turns each
 * non-empty comma-separated line into an instance of the nested Command_ class named by its first
 * field, preloads every asset those commands report, and then steps through the list with Next. A
 * command's Play returns true when the next command may run at once, or false when a tween,
 * coroutine, dialog or outside receiver must call Next later. Commands pass state to one another
 * through the shared Controller (names, pending emotions, talk types, shake modes, forced focus
 * and voice flags); TALK and WAIT read that state and then reset it. Taps reach RequestNextCommand
 * through OnButton, and that method asks the current command's OnPress whether to advance. The
 * skip and exit buttons walk the remaining commands, and Close runs the completion callbacks,
 * restores the saved BGM and unloads the preloaded assets.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// 会話UI
public class UI_Talk : MonoBehaviour, UI_TalkListItem.IHandler
{

// モード種類
public enum TalkUIMode
{
    /// <summary>
    /// GetTalkMode returns only FullScreen, MiddleSize or Normal; None is never produced by the
    /// shown code.
    /// </summary>
    None,
    Normal,
    FullScreen,
    MiddleSize
}
/// <summary>
/// GetTalkMode looks for these two substrings in event names. The full-screen one is tested first,
/// so a name that contains both gives FullScreen.
/// </summary>
private const string FULL_SCREEN_KEYWORD = "_fullsc";
private const string MIDDLE_SCREEN_KEYWARD = "_v2";
/// <summary>
/// The auto-process countdown in Update starts from this many seconds. VOICE overwrites the
/// countdown with clip length plus 0.5, and ResetAutoProcessTime puts it back to this value. Once
/// the countdown reaches zero it stays there, so later lines advance on the next frame until
/// something resets it.
/// </summary>
public const float AUTO_PROCESS_TIME = 3f;
/// <summary>
/// Shared tween name for moving talk list items. The MoveDown helpers stop tweens by this name
/// before starting a new one, and SkipMoveDown completes them by it.
/// </summary>
private const string m_TweenNameMoveDown = "MoveDownTalkItem";
/// <summary>
/// Ease settings for MoveDownTalkItems and the one-argument MoveDownAlignPos. TALK uses the
/// overload that takes the ease from the list item instead.
/// </summary>
[SerializeField] public iTween.EaseType EaseTypeTalkDown;
[SerializeField] public float EaseTimeTalkDown;
// 演出用BG
[SerializeField] private UITexture m_TextureBG = null;
/// <summary>
/// A colour overlay whose alpha is driven by FADE IN_BACK and OUT_BACK. InitExec resets it to
/// transparent white.
/// </summary>
[SerializeField] private UITexture m_TextureFadeBG = null;
[SerializeField] private UITexture m_TextureWall = null;
/// <summary>
/// InitExec starts an endless linear z rotation on this item whenever it is assigned.
/// </summary>
[SerializeField] private UITexture m_TextureWallItem = null;
// キャラ画像
[SerializeField] protected UITexture m_TextureL = null;
/// <summary>
/// The three character widgets are selected by Target L, C and R. InitExec resets their alpha,
/// pivot, scale, position and rotation before each conversation.
/// </summary>
[SerializeField] protected UITexture m_TextureC = null;
[SerializeField] protected UITexture m_TextureR = null;
// キャラテクスチャ調整用
[SerializeField] protected GameObject m_AdjustTextureL = null;
[SerializeField] protected GameObject m_AdjustTextureC = null;
[SerializeField] protected GameObject m_AdjustTextureR = null;
// 演出エフェクト
[SerializeField] protected UI_TalkEmoItem m_EmoItemL = null;
[SerializeField] protected UI_TalkEmoItem m_EmoItemC = null;
[SerializeField] protected UI_TalkEmoItem m_EmoItemR = null;
[SerializeField] protected UI_TalkEmoItem m_EmoItemB = null;
// 画面揺れ
[SerializeField] private UI_TalkShake m_ShakeCharaL = null;
[SerializeField] private UI_TalkShake m_ShakeCharaC = null;
[SerializeField] private UI_TalkShake m_ShakeCharaR = null;
[SerializeField] private UI_TalkShake m_ShakeBG = null;
// スキップ
[SerializeField] protected GameObject m_SkipButton = null;
// オート表示ラベル
[SerializeField] protected GameObject m_AutoLabel;
// カットイン表示用ルート(一番後ろ)
[SerializeField] protected GameObject m_CutinRootBottom = null;
// 退出ボタン
[SerializeField] protected GameObject m_ExitButton = null;

// メインの会話リスト
private UI_TalkListItem m_TalkHead;
/// <summary>
/// Talk items ordered oldest first, so the last element is the newest line. InitExec creates or
/// clears the list, and alignment and masking walk it backwards from the end.
/// </summary>
protected List<UI_TalkListItem> m_TalkListItems;
/// <summary>
/// New talk items are parented to this panel. WatchTalkListScroll reads its clip offset to decide
/// when to remove the dimming masks.
/// </summary>
[SerializeField] protected UIPanel m_TalkList = null;
// 親オブジェクト
private GameObject m_Owner = null;
// 元のBGM名
private string m_OriginalBGMName;

/// 会話終了コールバック
public Action m_OnComplete;
/// <summary>
/// Receives m_HasTalkSkiped. Open and Close call each callback once and then null it, so it never
/// fires twice for one conversation.
/// </summary>
public Action<bool> m_OnCompleteSkipCheck; // スキップチェック付きのコールバック
// 退出ボタン等で内部から退出した場合のリターンコールバック
protected Action<bool> m_OnCompleteExitCheck;
/// <summary>
/// CreateRenderTexture replaces this texture, and InstantiateLocationObject points the location
/// camera and m_TextureBG at it.
/// </summary>
public RenderTexture bgRenderTexture = null;
/// <summary>
/// While true, RequestNextCommand ignores taps and Update pauses the auto-process countdown.
/// _AutoExec sets it from its input-lock argument, and StopAutoExec clears it.
/// </summary>
protected bool m_IsAuto = false;
/// <summary>
/// _AutoExec sets this at start, clears it once its wait ends, and uses it for the label state when
/// it finishes.
/// </summary>
private bool m_IsPreAutoLabelActive = false;
/// <summary>
/// Handle to the running _AutoExec. StopAutoExec needs it to stop the coroutine, and it is null
/// when no auto run is active.
/// </summary>
private Coroutine m_AutoCoroutine = null;
// BGズーム用
private Vector3 m_ZoomStartPos;
/// <summary>
/// ZoomBg fills these fields, and OnUpdateZoomBG and OnCompleteZoomBG read them. Each zoom starts
/// from the background's current scale and position.
/// </summary>
private Vector2 m_ZoomStartSize;
private Vector3 m_ZoomAdditivePos;
private Vector2 m_ZoomAdditiveSize;
/// <summary>
/// IN and OUT slide the character adjust objects between the out and in x offsets. With 250 and
/// 200, L moves between x -250 and -200, C between -50 and 0, and R between 250 and 200.
/// </summary>
public float m_TestCharaOutX = 250f;
public float m_TestCharaInX = 200f;
/// <summary>
/// Duration in seconds of every IN and OUT tween. ACTFADEIN and ACTFADEOUT take their time from the
/// command instead and use only these eases.
/// </summary>
public float m_TestCharaTime = 0.5f;
public iTween.EaseType m_TestCharaOutEase = iTween.EaseType.easeOutQuart;
public iTween.EaseType m_TestCharaInEase = iTween.EaseType.easeOutQuart;
// イベントファイル名
[SerializeField] private string m_EventFileName = "sample";
// メッセージ速度
[SerializeField] private float m_MessageSpeed = 30f;
// カットイン演出
private Dictionary<string, GameObject> m_CutinDictionary = new Dictionary<string, GameObject>();   // ロードキャッシュ
/// <summary>
/// Live cutin and cutin-emotion objects. The coroutines remove and destroy their own object when it
/// finishes, and ClearCutinList destroys whatever remains.
/// </summary>
protected List<GameObject> m_CutinList = new List<GameObject>();    // 張り付けオブジェクトキャッシュ
// オートスキップ用カウンター
public bool m_IsAutoProcess = false;
/// <summary>
/// Seconds left before Update presses the current TALK line in auto-process mode.
/// </summary>
public float m_AutoProcessDelta = AUTO_PROCESS_TIME;
/// <summary>
/// Folder name under "UI/Prefabs/Talk/" used to pick talk item prefabs. CHANGEUI changes it, and
/// Open resets it to "Normal".
/// </summary>
public string m_TalkItemType = "Normal";

// エフェクト格納リスト（会話終了時に削除する）
protected List<GameObject> m_EffectList = new List<GameObject>(0);
/// <summary>
/// The single instantiated background location. InstantiateLocationObject destroys the previous one
/// before creating another.
/// </summary>
private GameObject locationPrefabObject;
/// <summary>
/// Focus compares against this value so the bounce in FocusFirst plays only when the speaking
/// target changes.
/// </summary>
private Target lastTarget = Target.NONE; // 最後にフォーカスするキャラターゲット
// ロード済みリソース
private Dictionary<string, AssetModel> m_Resource = new Dictionary<string, AssetModel>();
#region CommandControl

/// <summary>
/// 各種ターゲット
/// </summary>
public enum Target
{
    /// <summary>
    /// The numeric values are indexes into every Controller list, and Max sizes those lists.
    /// Combined targets such as LR and ALL are expanded by the methods that use them.
    /// </summary>
    L = 0,
    C = 1,
    R = 2,
    LR = 3,
    ALL = 4,
    NONE = 5,
    FRONT = 6,
    BOTTOM = 7,
    Max = 8,
}

/// <summary>
/// パーツ統合ハンドラ
/// </summary>
public class Controller
{
    /// <summary>
    /// Every list has Target.Max entries, one for each Target value. A command writes a per-target
    /// value here, and TALK or WAIT reads it and resets it.
    /// </summary>
    public List<string> m_Name = null;                         // 名前
    public List<EmoType> m_EmotionEffects = null;              // 演出
    public List<TalkType> m_TalkTypes = null;                  // 会話タイプ
    public List<UI_TalkShake.Mode> m_ShakeTalkEffects = null;  // 揺れ演出
    /// <summary>
    /// VOICE sets this so the next talk item is created with its talk SE suppressed and its voice
    /// icon shown. CreateTalkItem and WAIT clear it again.
    /// </summary>
    public bool m_DoesSupressNextTalkSE = false;               // 次の会話SEを抑制する
    /// <summary>
    /// TALKEAR sets this flag, and each new talk item copies it. It keeps its value until another
    /// TALKEAR or Init runs.
    /// </summary>
    public bool m_EnableTalkEar = true;                        // 会話聞き耳態勢
    public List<bool> m_ForceFocuses = null;                   // 強制フォーカスフラグ
    /// <summary>
    /// VOICE stores its clip path here. The next talk item copies it into mTalkVoice, which Update
    /// checks to count down auto-advance.
    /// </summary>
    public string m_CurrentTalkVoice = string.Empty;           // ボイス再生用。現在の会話で使用するボイスのパス

    /// <summary>
    /// The constructor runs Init, so the lists exist before any command indexes them.
    /// </summary>
    public Controller()
    {
        Init();
    }

    /// <summary>
    /// InitExec also calls this before each conversation, which replaces all lists and drops
    /// whatever the previous event left behind.
    /// </summary>
    public void Init()
    {
        // Names start as null entries. TALK reads them with ?? string.Empty, and an empty name
        // turns a NORMAL line into a MONOLOGUE.
        m_Name = new List<string>(new string[(int)Target.Max]);
        m_EmotionEffects = new List<EmoType>(new EmoType[(int)Target.Max]);
        m_EmotionEffects.ForEach(x => x = EmoType.NONE);
        m_TalkTypes = new List<TalkType>(new TalkType[(int)Target.Max]);
        m_TalkTypes.ForEach(x => x = TalkType.NORMAL);
        m_ShakeTalkEffects = new List<UI_TalkShake.Mode>(new UI_TalkShake.Mode[(int)Target.Max]);
        m_ShakeTalkEffects.ForEach(x => x = UI_TalkShake.Mode.NONE);
        m_ForceFocuses = new List<bool>(new bool[(int)Target.Max]);
        m_ForceFocuses.ForEach(x => x = false);
        m_EnableTalkEar = true;
    }
}
#endregion

#region Event
/// <summary>
/// 会話演出エフェクト種類
/// </summary>
public enum EmoType
{
    /// <summary>
    /// Command_EMO parses these names from script text, and an unknown name falls back to NONE.
    /// </summary>
    NONE,
    SURPRISE,
    ATTENTION,
    IMPACT,
    ANGRY,
    SAD,
    JOY,
    LOVE,
    SWEAT,
    QUESTION,

    MAX
}

/// <summary>
/// 会話末尾種類
/// </summary>
public enum TalkType
{
    /// <summary>
    /// CreateTalkItem appends any value other than NORMAL to the prefab name, so SHOUT loads
    /// "UI_TalkListItemSHOUT".
    /// </summary>
    NORMAL,
    MONOLOGUE,
    STRONG,
    SHOUT,
    WHISPER,
    PROLOGUE,

    MAX
}

/// <summary>
/// 会話表示キャラ種類
/// </summary>
public enum TalkCharaType
{
    /// <summary>
    /// Command_IMG chooses CATORA for paths that match its regex and NORMAL otherwise, then hands
    /// the value to the emotion items for placement.
    /// </summary>
    NORMAL,
    CATORA,
    HIGH,
    SMALL,
    DEFAULT,

    MAX
}

/// <summary>
/// ステート種類
/// </summary>
public enum State
{
    /// <summary>
    /// Open and InitExec set Exec, and Close moves to Exit. Close does nothing unless the state is
    /// Exec, and Open treats Exec as a request to end the running conversation.
    /// </summary>
    Init,
    Exec,
    Exit,
}

/// <summary>
/// オープンCutScene用リクエスト
/// </summary>
public class OpenCutSceneRequest
{
    /// <summary>
    /// Passed as the argument of SendMessage("OpenCutScene") to the owner object, so the receiver
    /// gets the whole request in one parameter.
    /// </summary>
    public UI_Talk talk;
    public string pathCutScene;
    public SoundManager.BGM bgmIndex;
    public string seName;
    public bool isSpitSE;
    public string actionFile = string.Empty;
}

/// <summary>
/// オープン報酬キャラ用リクエスト
/// </summary>
public class OpenRewardCharaRequest
{
    /// <summary>
    /// Built by OpenRewardChara and sent to the owner through SendMessage("OpenRewardChara"). The
    /// int fields keep -1 unless they are set.
    /// </summary>
    public UI_Talk talk;
    public CardModel.Param card;
    public string message;

    public int cardId = -1;
    public int weaponClass = -1;
    public int weaponSubId = -1;
    public int motionType = -1;
    public int motionSubType = -1;
}

/// <summary>
/// コマンド基底
/// </summary>
public class CommandBase
{
    /// <summary>
    /// ParseEventData lets a script run despite invalid lines if any command sets this flag. Only
    /// EVENT sets it in the shown code.
    /// </summary>
    protected bool bImportantCommand = false;   // 重要なコマンドかどうか
    /// <summary>
    /// Setup clears this when parsing fails, and ParseEventData then leaves the command out of the
    /// list and marks the script as having an invalid line.
    /// </summary>
    protected bool bValidCommand = true;        // 有効なコマンドかどうか

    
    /// <summary>
    /// ParseEventData assigns this before it calls Setup, so Setup may already read owner fields
    /// such as m_OriginalBGMName or the texture targets.
    /// </summary>
    public UI_Talk owner { get; set; }

    public bool IsImportant { get { return bImportantCommand; } }
    public bool IsValid { get { return bValidCommand; } }
    /// <summary>
    /// CheckBGM counts commands that return true here and appear before the first BGM command. At
    /// least one such command makes it play the original BGM at start.
    /// </summary>
    public virtual bool IsCheckBGM { get { return false; } }

    /// <summary>
    /// After its timed press, _AutoExec waits for a command that returns true here. Only TALK does.
    /// </summary>
    public virtual bool IsAuto { get { return false; } }

    /// <summary>
    /// Null, empty or unknown names give NONE. Enum.Parse also accepts numeric text and is
    /// case-sensitive, so "2" gives R and "l" gives NONE.
    /// </summary>
    public static Target ParseTarget(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return Target.NONE;
        }
        try
        {
            return (Target)Enum.Parse(typeof(Target), str);
        }
        catch (Exception)
        {
            return Target.NONE;
        }
    }

    /// <summary>
    /// ON/OFF 文字列から設定フラグを取得
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool ParseBool(string str)
    {
        // Comparison is made after Trim and ToUpper. "", "0", "NO", "OFF" and "FALSE" give false;
        // any other text, such as "1" or "yes", gives true.
        var result = true;
        switch (str.Trim().ToUpper())
        {
            case "":
            case "0":
            case "NO":
            case "OFF":
            case "FALSE":
                result = false;
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// args[0] is the command name and the parameters follow from args[1]. Fields are not trimmed
    /// unless a command trims them itself.
    /// </summary>
    public virtual void Setup(List<string> args)
    {
    }

    /// <summary>
    /// RequestNextCommand advances only when this returns true. The base returns false, so taps are
    /// ignored while such a command is current.
    /// </summary>
    public virtual bool OnPress()
    {
        return false;
    }

    /// <summary>
    /// True lets Next run the following command immediately. False means the command itself,
    /// through a callback or coroutine, or something outside it, must call owner.Next.
    /// </summary>
    public virtual bool Play()
    {
        return true;
    }

    /// <summary>
    /// OnButtonSkip calls this for each remaining command except BGM. Returning false stops the
    /// skip loop and clears the skip flag.
    /// </summary>
    public virtual bool Skip()
    {
        return true;
    }

    /// <summary>
    /// LoadAsync gathers these paths before playback. Null or an empty list adds nothing, and Load
    /// later returns null for any path that was not gathered.
    /// </summary>
    public virtual List<string> GetAssetPaths()
    {
        return null;
    }
}


/// <summary>
/// 常時フォーカス有効化・無効化
/// </summary>
public class Command_ALWAYSFOCUS : CommandBase
{
    private Target m_Target;
    private bool m_Focus;

    /// <summary>
    /// Only the exact text "ON" enables focus. This is case-sensitive and stricter than ParseBool.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        var status = args[2] == "ON";
        m_Focus = status;
    }

    public override bool Play()
    {
        // Focus brightens every target flagged here on every call, until ResetForceFocus clears
        // the flags on an OUT or ACTFADEOUT.
        owner.m_Controller.m_ForceFocuses[(int)m_Target] = m_Focus;
        return true;
    }
}

/// <summary>
/// 会話ウェイト
/// </summary>
public class Command_WAIT : CommandBase
{
    private Target m_Target;
    private float m_Time;

    private string m_TweenName = "commandwait";

    public override bool IsCheckBGM { get { return true; } }

    public override void Setup(List<string> args)
    {
        // args[1] is the target to focus and args[2] the wait in seconds. float.Parse throws on
        // bad text, and ParseEventData's catch then stops parsing.
        m_Target = ParseTarget(args[1]);
        m_Time = float.Parse(args[2]);
    }

    /// <summary>
    /// Applies and then clears the pending emotions for C, R, L and BOTTOM in that order, so an EMO
    /// before a WAIT shows when the wait starts.
    /// </summary>
    private void AttatchEmotion()
    {
        Action<Target> procedure = tgt =>
        {
            var emotion = owner.m_Controller.m_EmotionEffects[(int)tgt];
            owner.ApplyEmotion(tgt, emotion);
            owner.m_Controller.m_EmotionEffects[(int)tgt] = EmoType.NONE;
        };

        procedure(Target.C);
        procedure(Target.R);
        procedure(Target.L);
        procedure(Target.BOTTOM);
    }

    /// <summary>
    /// The tween from 1 to 0 only acts as a timer; its update does nothing. Play returns false, and
    /// Next runs from the tween's oncomplete after m_Time seconds.
    /// </summary>
    public override bool Play()
    {
        owner.m_Controller.m_DoesSupressNextTalkSE = false;
        owner.Focus(m_Target);
        AttatchEmotion();

        Action<float> callbackUpdate = val => { };
        Action callbackComplete = () =>
        {
            owner.Next();
        };

        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", m_TweenName,
            "time", m_Time,
            "from", 1,
            "to", 0,
            "onupdate", callbackUpdate,
            "oncomplete", callbackComplete));
        return false;
    }

    /// <summary>
    /// Stopping the named tween keeps its oncomplete from calling Next after the skip loop has
    /// already moved the index past this command.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, m_TweenName);
        return true;
    }
}

/// <summary>
/// 演出エフェクトコマンド。頭についても機能
/// </summary>
public class Command_EMO : CommandBase
{
    private Target m_Target;
    private EmoType m_Emotion;
    private Vector3 m_Pos;

    /// <summary>
    /// An unknown name is caught and yields NONE. A null string is also caught, since Enum.Parse
    /// throws on it.
    /// </summary>
    public static EmoType ParseEmoType(string str)
    {
        EmoType emoType = EmoType.NONE;
        try
        {
            emoType = (EmoType)Enum.Parse(typeof(EmoType), str);
        }
        catch (Exception)
        {

        }
        return emoType;
    }

    /// <summary>
    /// The optional args[3] and args[4] give the emotion offset. A missing or empty value counts as
    /// 0, so "EMO,L,JOY" places the marker at offset (0,0).
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Emotion = ParseEmoType(args[2]);
        float x = 0f, y = 0f;
        if (3 < args.Count && !string.IsNullOrEmpty(args[3]))
        {
            x = float.Parse(args[3]);
        }
        if (4 < args.Count && !string.IsNullOrEmpty(args[4]))
        {
            y = float.Parse(args[4]);
        }
        m_Pos = new Vector3(x, y, 0f);
    }

    /// <summary>
    /// The offset takes effect at once, but the emotion is only stored. It shows when the next TALK
    /// or WAIT applies the pending emotions.
    /// </summary>
    public override bool Play()
    {
        owner.SetCharacterEmotionOffset(m_Target, m_Pos);
        owner.m_Controller.m_EmotionEffects[(int)m_Target] = m_Emotion;

        return true;
    }
}

/// <summary>
/// 会話タイプコマンド
/// </summary>
public class Command_TALKTYPE : CommandBase
{
    private Target m_Target;
    private TalkType m_TalkType;

    /// <summary>
    /// Unknown names fall back to NORMAL.
    /// </summary>
    public static TalkType ParseTalkType(string str)
    {
        TalkType type = TalkType.NORMAL;
        try
        {
            type = (TalkType)Enum.Parse(typeof(TalkType), str);
        }
        catch (Exception)
        {

        }
        return type;
    }

    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_TalkType = ParseTalkType(args[2]);
    }

    /// <summary>
    /// This one-shot value is consumed by the next TALK for the same target, which resets it to
    /// NORMAL after reading it.
    /// </summary>
    public override bool Play()
    {
        owner.m_Controller.m_TalkTypes[(int)m_Target] = m_TalkType;
        return true;
    }
    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// 聞き耳コマンド切り替え
/// </summary>
public class Command_TALKEAR : CommandBase
{
    private bool m_EnableTalkEar = true;

    public override void Setup(List<string> args)
    {
        // ParseBool rules apply, so "OFF", "0" or an empty field disables listening and anything
        // else enables it.
        m_EnableTalkEar = ParseBool(args[1]);
    }
    public override bool Play()
    {
        owner.m_Controller.m_EnableTalkEar = m_EnableTalkEar;
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// 背景3D表示
/// </summary>
public class Command_BG3D : CommandBase
{
    private string m_Path = string.Empty;

    /// <summary>
    /// Paths containing "Location/Prefab/" are rewritten to "Location/Prefabv2/" before
    /// GetAssetPaths reports them, so the rewritten path is the one preloaded and loaded.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Path = args[1];
        // バトル会話で背景3Dの指定が「location/prefab/」になっている箇所は「location/prefabv2」用のUIを使うように書き換える
        string oldKeyword = "Location/Prefab/";
        string nextKeyword = "Location/Prefabv2/";
        if (m_Path.Contains(oldKeyword))
        {
            m_Path = m_Path.Replace(oldKeyword, nextKeyword);
        }
    }

    /// <summary>
    /// An empty path, or an asset that is missing or not a GameObject, hides the background widget.
    /// Otherwise the prefab is instantiated and its camera output drawn into the widget.
    /// </summary>
    public override bool Play()
    {
        Func<GameObject, bool> procedure = (obj) =>
        {
            owner.m_TextureBG.gameObject.SetActive(obj != null);
            if (obj != null)
            {
                owner.InstantiateLocationObject(obj);
            }
            return true;
        };

        if (string.IsNullOrEmpty(m_Path))
        {
            return procedure(null);
        }
        var obj = owner.Load(m_Path);
        return procedure(obj as GameObject);
    }

    public override bool Skip()
    {
        return Play();
    }

    /// <summary>
    /// Nothing is requested for an empty path. Otherwise the single rewritten path is reported.
    /// </summary>
    public override List<string> GetAssetPaths()
    {
        if (string.IsNullOrEmpty(m_Path))
        {
            return null;
        }
        List<string> assets = new List<string>();
        assets.Add(m_Path);
        return assets;
    }
}

/// <summary>
/// 背景3D表示移動
/// </summary>
public class Command_BGMOVE : CommandBase
{
    private Vector3 startPos;
    private Vector3 endPos;
    private float duration;
    private iTween.EaseType easeType;

    /// <summary>
    /// args[1] and args[2] are "x:y:z" positions such as "0:-40:0". args[3] is the duration and
    /// args[4] an iTween EaseType name; any bad field throws out of Setup.
    /// </summary>
    public override void Setup(List<string> args)
    {
        {
            var vals = args[1].Split(':');
            startPos = new Vector3(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2]));
        }
        {
            var vals = args[2].Split(':');
            endPos = new Vector3(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2]));
        }
        duration = float.Parse(args[3]);
        easeType = (iTween.EaseType)Enum.Parse(typeof(iTween.EaseType), args[4]);
    }

    /// <summary>
    /// Returns true even when tweening, so the background keeps moving while later commands run. A
    /// duration of 0 or less snaps straight to the end position.
    /// </summary>
    public override bool Play()
    {
        if(duration <= 0f)
        {
            owner.m_TextureBG.transform.localPosition = endPos;
            return true;
        }

        Action<float> update = (val) =>
        {
            owner.m_TextureBG.transform.localPosition = Vector3.Lerp(startPos, endPos, val);
        };
        Action complete = () =>
        {
            owner.m_TextureBG.transform.localPosition = endPos;
        };

        iTween.ValueTo(owner.gameObject, iTween.Hash(
            "name", "Command_BGMOVE",
            "from", 0,
            "to", 1,
            "time", duration,
            "easetype", easeType,
            "onupdate", update,
            "oncomplete", complete));
        return true;
    }

    /// <summary>
    /// Stops the move by its name and snaps to the end position, so skipped scripts leave the
    /// background where the move would have ended.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, "Command_BGMOVE");
        owner.m_TextureBG.transform.localPosition = endPos;
        return true;
    }
}

/// <summary>
/// 背景テクスチャ
/// </summary>
public class Command_BG : CommandBase
{
    private string m_Path = string.Empty;

    public override void Setup(List<string> args)
    {
        m_Path = args[1];
    }

    /// <summary>
    /// Same flow as BG3D, but the preloaded asset is used directly as the widget's texture. A null
    /// or non-texture asset hides the widget.
    /// </summary>
    public override bool Play()
    {
        Func<Texture2D, bool> procedure = (tex) =>
        {
            owner.m_TextureBG.gameObject.SetActive(tex != null);
            if (tex != null)
            {
                owner.m_TextureBG.mainTexture = tex;
            }
            return true;
        };

        if (string.IsNullOrEmpty(m_Path))
        {
            return procedure(null);
        }
        var tex = owner.Load(m_Path);
        return procedure(tex as Texture2D);
    }

    public override bool Skip()
    {
        return Play();
    }

    public override List<string> GetAssetPaths()
    {
        if (string.IsNullOrEmpty(m_Path))
        {
            return null;
        }
        List<string> assets = new List<string>();
        assets.Add(m_Path);
        return assets;
    }
}

/// <summary>
/// キャラ画像
/// </summary>
public class Command_IMG : CommandBase
{
    private Target m_Target;
    private string m_Path = string.Empty;
    private bool m_IsSlide = true;

    /// <summary>
    /// The optional args[3] enables sliding only for the exact text "ON". With three fields the
    /// default of true stays.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Path = args[2];
        if (4 <= args.Count)
        {
            m_IsSlide = args[3] == "ON";
        }
    }

    /// <summary>
    /// Paths under Card/Talk/ that match the regex switch the emotion placement to CATORA. Every
    /// other image uses NORMAL.
    /// </summary>
    public override bool Play()
    {
        string path = GetImgPath();
        var tex = owner.Load(path);
        TalkCharaType changeType = TalkCharaType.NORMAL;

        if (System.Text.RegularExpressions.Regex.IsMatch(path, @"^Card\/Talk\/(catora|skytanuki)(.+)\.png$"))
        {
            changeType = TalkCharaType.CATORA;
        }

        owner.SetCharacterTexture(m_Target, changeType, tex as Texture, m_IsSlide);
        return true;
    }

	/// <summary>
	/// Uses the same GetImgPath as Play, so the preloaded key and the key Load looks up always
	/// match.
	/// </summary>
	public override List<string> GetAssetPaths() {
		List<string> ret = new List<string>();
		ret.Add(GetImgPath());
		return ret;
	}

	/// <summary>
	/// A numeric field such as "1024" is treated as a card id and converted to that card's bust
	/// image path with sub-index 0. Any other text is used as the asset path unchanged.
	/// </summary>
	private string GetImgPath()
	{
		string path = string.Empty;

		// リソースへのパスを引く前に、CharaIDが入っているかのチェック。
		int cInt = 0;
		if(int.TryParse(m_Path, out cInt) == false)
		{
			path = m_Path;
		}else
		{
			path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, cInt, 0);
		}

		return path;
	}

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// 名前変更
/// </summary>
public class Command_NAME : CommandBase
{
    private Target m_Target;
    private string m_Name = string.Empty;

    /// <summary>
    /// The name is trimmed, and &lt;HERO_NAME&gt; is replaced with the player's sanitized name when
    /// the line is parsed, not when it plays.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Name = args[2].Trim();
        // プレイヤーネームのみの特殊なタグ置き換え(プレイヤーNo付きのプレイヤーネームとして表示される
        m_Name = m_Name.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());
    }

    /// <summary>
    /// Stored per target and read by every later TALK for that target until another NAME replaces
    /// it.
    /// </summary>
    public override bool Play()
    {
        owner.m_Controller.m_Name[(int)m_Target] = m_Name;
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// ウィンドウオープン
/// </summary>
public class Command_OPEN : CommandBase
{
    /// <summary>
    /// OPEN and CLOSE replay the same way during skip, since their Skip simply calls Play.
    /// </summary>
    public override bool Play()
    {
        owner.OpenWindow();
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// ウィンドウクローズ
/// </summary>
public class Command_CLOSE : CommandBase
{
    /// <summary>
    /// CloseWindow clears emotions and shakes only. The talk items stay in place.
    /// </summary>
    public override bool Play()
    {
        owner.CloseWindow();
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// キャラクタが会話を開始
/// </summary>
public class Command_IN : CommandBase
{
    private Target m_Target;
	
    /// <summary>
    /// Only the target is read. Timing and eases come from the owner's m_TestChara fields.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
    }

    /// <summary>
    /// With out x 250, in x 200 and v 0.25: length 50, additive 37.5, so L goes to -237.5, C to
    /// -37.5 and R to 237.5, with alpha 0.25. y is 0 in full-screen mode and 20 otherwise.
    /// </summary>
    private void UpdateParam(GameObject obj, UITexture tex, float v, Target target)
    {
        var length = owner.m_TestCharaOutX - owner.m_TestCharaInX;
        var additiveX = length * (1f - v);
        var posX = target == Target.L ? -(owner.m_TestCharaInX +
                additiveX) :
            (target == Target.C ? -(0f + additiveX) : owner.m_TestCharaInX + additiveX);

        var pos = obj.transform.localPosition;
        pos.x = posX;
        pos.y = owner.IsFullScreen() ? 0f : 20f;
        obj.transform.localPosition = pos;

        Color color = tex.color;
        color.a = v;
        tex.color = color;
    }

    /// <summary>
    /// One tween starts for each slot the target covers (L, C, R, ALL or LR), and each completion
    /// decrements count. The last completion calls Next. When the target covers no slot, count
    /// stays 0 and Play returns true so the script continues.
    /// </summary>
    public override bool Play()
    {
        // FocusColor handles only single slots, so for LR or ALL this call changes no colour.
        owner.FocusColor(m_Target, false);
        var count = 0;
        Action procedure = () =>
        {
            if (--count <= 0) owner.Next();
        };

        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            owner.m_TextureL.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureL.gameObject.SetActive(true);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, val, Target.L);
            // Called once with 0 before the tween starts, so the character appears at the out
            // position with alpha 0 rather than where it was left.
            action(0f);
            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "in",
                "from", 0,
                "to", 1,
                "time", owner.m_TestCharaTime,
                "easetype", owner.m_TestCharaInEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            ++count;
            owner.m_TextureC.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureC.gameObject.SetActive(true);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, val, Target.C);
            action(0f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "in",
                "from", 0,
                "to", 1,
                "time", owner.m_TestCharaTime,
                "easetype", owner.m_TestCharaInEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            owner.m_TextureR.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureR.gameObject.SetActive(true);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, val, Target.R);
            action(0f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "in",
                "from", 0,
                "to", 1,
                "time", owner.m_TestCharaTime,
                "easetype", owner.m_TestCharaInEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        // The hook runs as soon as the tweens start, not when they finish.
        owner.OnCharacterIn();
        return count <= 0;
    }

    /// <summary>
    /// Stops every tween named "in" and jumps each covered slot to its final in-position with alpha
    /// 1.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, "in");
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureL.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureL.gameObject.SetActive(true);
            UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, 1f, Target.L);
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_TextureC.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureC.gameObject.SetActive(true);
            UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, 1f, Target.C);
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureR.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureR.gameObject.SetActive(true);
            UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, 1f, Target.R);
        }
        return true;
    }
}

/// <summary>
/// キャラクタが会話を終了
/// </summary>
public class Command_OUT : CommandBase
{
    private Target m_Target;
    private bool m_IsFixedPostion = true;

    /// <summary>
    /// The optional args[2] keeps the position fixed only for the exact text "ON". It matters only
    /// in middle-screen mode, where a value other than "ON" keeps the shake offsets and forced
    /// focus.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        if (3 <= args.Count)
        {
            m_IsFixedPostion = args[2] == "ON";
        }
    }

    /// <summary>
    /// Same slide formula as IN, but y is left alone, so the character leaves at whatever height it
    /// had.
    /// </summary>
    private void UpdateParam(GameObject obj, UITexture tex, float v, Target target)
    {
        var length = owner.m_TestCharaOutX - owner.m_TestCharaInX;
        var additiveX = length * (1f - v);
        var posX = target == Target.L ? -(owner.m_TestCharaInX + additiveX) :
             (target == Target.C ? -(0f + additiveX) : owner.m_TestCharaInX + additiveX);

        var pos = obj.transform.localPosition;
        pos.x = posX;
        obj.transform.localPosition = pos;

        Color color = tex.color;
        color.a = v;
        tex.color = color;
    }

    /// <summary>
    /// The tweens run from 1 to 0: characters slide outward while fading. Each completion calls
    /// OnCharaOut with the whole target, and the last one calls Next.
    /// </summary>
    public override bool Play()
    {
        owner.FocusColor(m_Target, false);
        var count = 0;
        Action procedure = () =>
        {
            owner.OnCharaOut(m_Target);
            if (--count <= 0) owner.Next();
        };

        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            owner.m_TextureL.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureL.gameObject.SetActive(true);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, val, Target.L);
            action(1f);
            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "out",
                "from", 1,
                "to", 0,
                "time", owner.m_TestCharaTime,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            ++count;
            owner.m_TextureC.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureC.gameObject.SetActive(true);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, val, Target.C);
            action(1f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "out",
                "from", 1,
                "to", 0,
                "time", owner.m_TestCharaTime,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            owner.m_TextureR.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureR.gameObject.SetActive(true);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, val, Target.R);
            action(1f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "out",
                "from", 1,
                "to", 0,
                "time", owner.m_TestCharaTime,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }

        // Emotions, shake reset, forced-focus reset and list clearing all happen right away, while
        // the slide is still running.
        owner.ApplyEmotion(m_Target, UI_Talk.EmoType.NONE);

        // NOTICE: 中会話はフィールド変えカメラを引いたままの演出が多いため
        // 揺れによるポジション調整などが入っているとスッキリショットで壊れやすいためリセットしない
        // ガチャの中会話とホームの中会話は大丈夫。
        if (!owner.IsMiddleScreen() || m_IsFixedPostion)
        {
            owner.ApplyShakeChara(m_Target, UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
            owner.ResetForceFocus();
        }

        // クリアできるのは全画面会話の中会話の時間だけ
        if (owner.IsFullScreen()) owner.ClearTalkList();
        return count <= 0;
    }

    /// <summary>
    /// Instead of tweening, skipping just hides the adjust objects of the covered slots.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, "out");
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureL.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureL.gameObject.SetActive(false);
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_TextureC.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureC.gameObject.SetActive(false);
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureR.pivot = UIWidget.Pivot.Bottom;
            owner.m_AdjustTextureR.gameObject.SetActive(false);
        }

        return true;
    }
}

/// <summary>
/// 会話コマンド
/// </summary>
public class Command_TALK : CommandBase
{
    private Target m_Target;
    private string m_Message = string.Empty;
    private UI_TalkListItem m_TalkListItem;

    private float messageSpeed = 30.0f;
    private bool isChangeMessageSpeed = false;
    private bool isSuppressSE = false;

    public override bool IsCheckBGM { get { return true; } }

    public override bool IsAuto
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Commas split fields, so a message cannot contain one. The two characters \n become a line
    /// break, args[3] optionally sets the typing speed, and args[4] equal to "1" suppresses the
    /// SEs.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Message = args[2].Trim().Replace("\\n", "\n");
        if (4 <= args.Count)
        {
            // isChangeMessageSpeed is true only if the field parses, so an empty or bad speed
            // keeps the item's own speed.
            isChangeMessageSpeed = float.TryParse(args[3].Trim(), out messageSpeed);
        }
        if (5 <= args.Count)
        {
            int result = 0;
            if (int.TryParse(args[4].Trim(), out result))
            {
                isSuppressSE = result == 1;
            }
        }
    }

    /// <summary>
    /// Reads and then resets the one-shot talk type and shake for this target, so TALKTYPE and
    /// SHAKETALK affect just one line. An empty name with NORMAL type becomes MONOLOGUE.
    /// </summary>
    private void CreateTalkItem()
    {
        string name = owner.m_Controller.m_Name[(int)m_Target] ?? string.Empty;
        Target target = m_Target;
        var type = owner.m_Controller.m_TalkTypes[(int)m_Target];
        owner.m_Controller.m_TalkTypes[(int)m_Target] = TalkType.NORMAL;
        var shake = owner.m_Controller.m_ShakeTalkEffects[(int)m_Target];
        owner.m_Controller.m_ShakeTalkEffects[(int)m_Target] = UI_TalkShake.Mode.NONE;

        if (string.IsNullOrEmpty(name) && type == TalkType.NORMAL)
        {
            type = TalkType.MONOLOGUE;
        }

        // For example, item type "Normal" with SHOUT loads
        // "UI/Prefabs/Talk/Normal/UI_TalkListItemSHOUT". If the prefab does not exist, no item is
        // created.
        string dirTalk = "Talk/" + owner.m_TalkItemType + "/";
        GameObject reqTalkItem = null;
        switch (type)
        {
            case TalkType.NORMAL:
                reqTalkItem = Instantiate(Resources.Load("UI/Prefabs/" + dirTalk + "UI_TalkListItem")) as GameObject;
                break;
            default:
                reqTalkItem = Instantiate(Resources.Load("UI/Prefabs/" + dirTalk + "UI_TalkListItem" + type)) as GameObject;
                break;
        }

        if (reqTalkItem != null)
        {
            var talkListItem = reqTalkItem.GetComponent<UI_TalkListItem>();
            talkListItem.owner = owner;
            talkListItem.ShakeMode = shake;
            // The talk SE is suppressed when a VOICE came just before or when the line asks for
            // it. The voice icon follows only the VOICE flag.
            talkListItem.m_DoesSupressTalkSE = owner.m_Controller.m_DoesSupressNextTalkSE || isSuppressSE;
            talkListItem.IsActiveVoiceIcon = owner.m_Controller.m_DoesSupressNextTalkSE;
            talkListItem.mTalkVoice = owner.m_Controller.m_CurrentTalkVoice;
            talkListItem.IsSuppressOpenSE = isSuppressSE;

            talkListItem.EnableTalkEar = owner.m_Controller.m_EnableTalkEar;

            // The voice flags are consumed here, so only the first TALK after a VOICE inherits its
            // voice.
            owner.m_Controller.m_DoesSupressNextTalkSE = false;
            owner.m_Controller.m_CurrentTalkVoice = string.Empty;
            m_TalkListItem = talkListItem;
            // Unlike NAME, which substitutes at parse time, the hero name in the message is
            // replaced when the line plays.
            m_Message = m_Message.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());
            if (isChangeMessageSpeed)
            {
                talkListItem.SetMessageSpeed(messageSpeed);
            }
            talkListItem.Setup(name, target, m_Message);
            owner.OnAddTalkListItem(talkListItem);
        }
    }

    /// <summary>
    /// Same as WAIT's helper without BOTTOM, so a pending BOTTOM emotion waits for a later WAIT.
    /// </summary>
    private void AttatchEmotion()
    {
        Action<Target> procedure = tgt =>
        {
            var emotion = owner.m_Controller.m_EmotionEffects[(int)tgt];
            owner.ApplyEmotion(tgt, emotion);
            owner.m_Controller.m_EmotionEffects[(int)tgt] = EmoType.NONE;
        };

        procedure(Target.C);
        procedure(Target.R);
        procedure(Target.L);
    }

    /// <summary>
    /// Returns false, and the command never calls Next itself. The line advances only when OnPress
    /// returns true, through a tap, _AutoExec or the auto-process countdown.
    /// </summary>
    public override bool Play()
    {
        CreateTalkItem();
        owner.Focus(m_Target);

        // The StartTalk callback realigns the whole list around the new item, dims older items and
        // then eases them into their aligned positions.
        m_TalkListItem.Activate();
        m_TalkListItem.StartTalk(() =>
            {
                // アライメント
                owner.UpdateTalkItemsAlignPos();
                // マスク
                owner.UpdateTalkItemsMask();
                // 下に下げる
                owner.MoveDownAlignPos(m_TalkListItem.mEaseDownType, m_TalkListItem.mEaseDownTime, () => {});
            });
        AttatchEmotion();

        return false;
    }

    /// <summary>
    /// Hands the tap to FinishTalk and returns its answer, so RequestNextCommand advances only when
    /// the item reports it is done. Its callback snaps all items to their aligned positions.
    /// </summary>
    public override bool OnPress()
    {
        bool result = m_TalkListItem.FinishTalk(() =>
            {
                // アライメント
                owner.UpdateTalkItemsAlignPos();
                // 結果を受け取ってから実行する
                owner.SkipMoveDown();
            });
        return result;
    }
}

/// <summary>
/// イベントコマンド。外部メソッド呼び出しにしか使わないこと!
/// </summary>
public class Command_EVENT : CommandBase
{
    private string m_MethodName = string.Empty;

    /// <summary>
    /// Marking EVENT as important lets ParseEventData run the script even when other lines failed
    /// to parse.
    /// </summary>
    public override void Setup(List<string> args)
    {
        bImportantCommand = true;
        m_MethodName = args[1];
    }

    /// <summary>
    /// Returns false without calling Next, so the conversation waits on this command until
    /// something else calls Next. With DebugEventCommandSkip the event is not sent and the script
    /// continues.
    /// </summary>
    public override bool Play()
    {
        if (owner.DebugEventCommandSkip) return true;
        owner.SendEvent(m_MethodName);
        return false;
    }

    /// <summary>
    /// Skipping still sends the event. Because Play returns false here, OnButtonSkip stops its loop
    /// at this command and clears the skip flag.
    /// </summary>
    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// ボイスコマンド
/// </summary>
public class Command_VOICE : CommandBase
{
    public string m_Path;

    /// <summary>
    /// A single field, or a non-numeric args[1], is used as the asset path. Otherwise args[1] is an
    /// id and args[2] a 1-based voice type, so "VOICE,100,2" asks SoundManager for type value 1.
    /// </summary>
    public override void Setup(List<string> args)
    {
        int id;
        if (args.Count == 2 || !int.TryParse(args[1], out id))
        {
            m_Path = args[1];
        }
        else
        {
            m_Path = SoundManager.GetAssetVoicePath(id, (SoundManager.VoiceType)int.Parse(args[2]) - 1);
        }
    }

    /// <summary>
    /// Stops any playing voice, starts the clip and sets the auto-process delay to its length plus
    /// 0.5 seconds; a 2.3 second clip gives 2.8. It then flags the next TALK to carry this voice.
    /// </summary>
    public override bool Play()
    {
        SoundManager.I.StopVoice();

        var clip = ResourceManager.I.Load(m_Path) as AudioClip;

        // オートスキップ用カウンターにクリップ再生時間を設定する。
        owner.m_AutoProcessDelta = clip.length + 0.5f;

        // ボイス再生
        SoundManager.I.PlayVoice(clip);
        owner.m_Controller.m_DoesSupressNextTalkSE = true;
        owner.m_Controller.m_CurrentTalkVoice = m_Path;

        return true;
    }

    /// <summary>
    /// The path is reported as it stands. SE2 inherits this method, so its path is preloaded the
    /// same way.
    /// </summary>
    public override List<string> GetAssetPaths()
    {
        var assets = new List<string>();
        assets.Add(m_Path);
        return assets;
    }
}

/// <summary>
/// SEコマンド
/// </summary>
public class Command_SE : CommandBase
{
    private SoundManager.SE m_Index;
    private string m_Path = string.Empty;        // dl_系登録用パス
    private bool bSplitSe = false;

    /// <summary>
    /// Names that match SoundManager's exclusion regex are stored as split-SE paths. Other names
    /// must parse as a SoundManager.SE member, or the command is marked invalid and dropped.
    /// </summary>
    public override void Setup(List<string> args)
    {
        try
        {
			GlobalDataManager dataMng = GlobalDataManager.I;
			if( dataMng != null && SoundManager.I.GetExclusionRegex.IsMatch(args[1]) ){
				m_Path = args[1];
				bSplitSe = true;
			}
			else{
				m_Index = (SoundManager.SE)Enum.Parse(typeof(SoundManager.SE), args[1]);
			}
        }
        catch (Exception)
        {
            bValidCommand = false;
        }
    }

    /// <summary>
    /// An invalid command plays nothing. Play returns true either way, so sound never blocks the
    /// script.
    /// </summary>
    public override bool Play()
    {
        if (bValidCommand)
        {
            if (bSplitSe)
            {
                SoundManager.I.PlaySplitSE(m_Path);
            }
            else
            {
                SoundManager.I.Play(m_Index);
            }
        }
        return true;
    }

    /// <summary>
    /// Only split SEs need a preloaded bundle. Built-in SE indexes report nothing.
    /// </summary>
    public override List<string> GetAssetPaths()
    {
        List<string> assets = null ;
        
        if (bSplitSe)
        {
            assets = new List<string>();
            assets.Add(AssetModel.Sound.GetAssetPath(m_Path) );
        }
        
        return assets;
    }
}

/// <summary>
/// SE 再生コマンド
/// </summary>
public class Command_SE2 : Command_VOICE
{
    /// <summary>
    /// The path is used as given, with no regex check.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Path = args[1];
    }

    public override bool Play()
    {
        SoundManager.I.PlaySplitSE(m_Path);
        return true;
    }
}

/// <summary>
/// ジングルコマンド
/// </summary>
public class Command_JINGLE : CommandBase
{
    private SoundManager.JINGLE m_Index;

    /// <summary>
    /// An unknown jingle name marks the command invalid, so ParseEventData drops it and records an
    /// invalid line.
    /// </summary>
    public override void Setup(List<string> args)
    {
        try
        {
            m_Index = (SoundManager.JINGLE)Enum.Parse(typeof(SoundManager.JINGLE), args[1]);
        }
        catch (Exception)
        {
            bValidCommand = false;
        }
    }

    public override bool Play()
    {
        if (bValidCommand)
        {
            SoundManager.I.Play(m_Index);
        }

        return true;
    }
}

/// <summary>
/// BGMコマンド
/// </summary>
public class Command_BGM : CommandBase
{
    private SoundManager.BGM m_Index;

    public override void Setup(List<string> args)
    {
        // "Original" reads the BGM name InitExec saved. A saved name that is not a BGM member
        // throws out of Setup, and ParseEventData's catch ends parsing there.
        if (args[1].Equals("Original"))
        {
            m_Index = (null != owner) ? (SoundManager.BGM)Enum.Parse(typeof(SoundManager.BGM), owner.m_OriginalBGMName) : SoundManager.BGM.None;
        }
        else
        {
            try
            {
                m_Index = (SoundManager.BGM)Enum.Parse(typeof(SoundManager.BGM), args[1]);
            }
            catch (Exception)
            {
                bValidCommand = false;
            }
        }
    }

    /// <summary>
    /// Indexes above None and below 835 are played on a loop. Any other valid index, including
    /// None, stops the BGM.
    /// </summary>
    public override bool Play()
    {
        if (bValidCommand)
        {
            if (m_Index > SoundManager.BGM.None && (int)m_Index < 835)
            {
                SoundManager.I.Play(m_Index, true);
            }
            else
            {
                SoundManager.I.StopBGM();
            }
        }
        return true;
    }

    /// <summary>
    /// OnButtonSkip never calls this method. It keeps the last BGM it passes and calls Play on it
    /// after the loop.
    /// </summary>
    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// ポジションコマンド
/// </summary>
public class Command_POS : CommandBase
{
    private Target m_Target;
    private Vector3 m_Position;

    /// <summary>
    /// Missing args throw, but unparsable numbers become 0. The position goes on the textures, not
    /// the adjust objects that IN and OUT slide.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        var posX = 0f;
        var posY = 0f;
        var posZ = 0f;
        float.TryParse(args[2], out posX);
        float.TryParse(args[3], out posY);
        float.TryParse(args[4], out posZ);
        m_Position = new Vector3(posX, posY, posZ);
    }

    public override bool Play()
    {
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureL.transform.localPosition = m_Position;
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_TextureC.transform.localPosition = m_Position;
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureR.transform.localPosition = m_Position;
        }
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// 大きさコマンド
/// </summary>
public class Command_SCALE : CommandBase
{
    private Target m_Target;
    private Vector3 m_Scale;

    /// <summary>
    /// Unparsable components become 0, which collapses the character on that axis.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        var scaleX = 0f;
        var scaleY = 0f;
        var scaleZ = 0f;
        float.TryParse(args[2], out scaleX);
        float.TryParse(args[3], out scaleY);
        float.TryParse(args[4], out scaleZ);
        m_Scale = new Vector3(scaleX, scaleY, scaleZ);
    }

    public override bool Play()
    {
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureL.transform.localScale = m_Scale;
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_TextureC.transform.localScale = m_Scale;
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureR.transform.localScale = m_Scale;
        }
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// フェードコマンド。ブラック＆ホワイトフェード
/// </summary>
public class Command_FADE : CommandBase
{
    private string m_Type;
    private float m_Time;
    private Color m_Color;
    private bool m_Complete = false;

    /// <summary>
    /// args[1] is IN, IN_FRONT, OUT, OUT_FRONT, IN_BACK or OUT_BACK; args[2] is seconds. args[3] is
    /// BLACK, WHITE or a red value, with args[4] and args[5] giving green and blue in Unity's 0 to
    /// 1 range.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Type = args[1];
        float.TryParse(args[2], out m_Time);
        switch (args[3])
        {
            case "BLACK":
                m_Color = Color.black;
                break;
            case "WHITE":
                m_Color = Color.white;
                break;
            default:
                {
                    float.TryParse(args[3], out m_Color.r);
                    float.TryParse(args[4], out m_Color.g);
                    float.TryParse(args[5], out m_Color.b);
                    m_Color.a = 1f;
                }
                break;
        }
    }

    /// <summary>
    /// IN and OUT variants run a screen transition through TransitionManager. The BACK variants
    /// tween only the overlay alpha, IN_BACK from 1 to 0 and OUT_BACK from 0 to 1. Each calls Next
    /// when done, and an unknown type returns true right away.
    /// </summary>
    public override bool Play()
    {
        switch (m_Type)
        {
            case "IN":
            case "IN_FRONT":
                {
                    var info = new TransitionManager.TransitionInfo();
                    info.color = m_Color;
                    info.time = m_Time;
                    info.onComplete = () => { owner.Next(); };
                    TransitionManager.I.ColorIn(info);
                }
                break;
            case "OUT":
            case "OUT_FRONT":
                {
                    var info = new TransitionManager.TransitionInfo();
                    info.color = m_Color;
                    info.time = m_Time;
                    info.onComplete = () => { owner.Next(); };
                    TransitionManager.I.ColorOut(info);
                }
                break;
            case "IN_BACK":
                {
                    Action<float> callbackUpdate = (val) => { owner.m_TextureFadeBG.color = new Color(m_Color.r, m_Color.g, m_Color.b, val); };
                    Action callbackComplete = () => { owner.Next(); };
                    iTween.ValueTo(owner.gameObject, iTween.Hash(
                        "from", 1,
                        "to", 0,
                        "time", m_Time,
                        "onupdate", callbackUpdate,
                        "oncomplete", callbackComplete));
                }
                break;
            case "OUT_BACK":
                {
                    Action<float> callbackUpdate = (val) => { owner.m_TextureFadeBG.color = new Color(m_Color.r, m_Color.g, m_Color.b, val); };
                    Action callbackComplete = () => { owner.Next(); };
                    iTween.ValueTo(owner.gameObject, iTween.Hash(
                        "from", 0,
                        "to", 1,
                        "time", m_Time,
                        "onupdate", callbackUpdate,
                        "oncomplete", callbackComplete));
                }
                break;
            default:
                return true;
        }
        return false;
    }

    /// <summary>
    /// While skipping, screen transitions still run and return false, which ends the skip loop. The
    /// BACK variants and unknown types return true and leave the overlay alone.
    /// </summary>
    public override bool Skip()
    {
        switch (m_Type)
        {
            case "IN":
            case "IN_FRONT":
                {
                    var info = new TransitionManager.TransitionInfo();
                    info.color = m_Color;
                    info.time = m_Time;
                    info.onComplete = () => { owner.Next(); };
                    TransitionManager.I.ColorIn(info);
                }
                break;
            case "OUT":
            case "OUT_FRONT":
                {
                    var info = new TransitionManager.TransitionInfo();
                    info.color = m_Color;
                    info.time = m_Time;
                    info.onComplete = () => { owner.Next(); };
                    TransitionManager.I.ColorOut(info);
                }
                break;
            default:
                return true;
        }
        return false;
    }
}

/// <summary>
/// 画面揺れコマンドベース
/// </summary>
public class Command_SHAKEBase : CommandBase
{
    /// <summary>
    /// Unknown or null names fall back to NONE.
    /// </summary>
    public static UI_TalkShake.Mode ParseShakeMode(string str)
    {
        var mode = UI_TalkShake.Mode.NONE;
        try
        {
            mode = (UI_TalkShake.Mode)Enum.Parse(typeof(UI_TalkShake.Mode), str);
        }
        catch (Exception)
        {

        }
        return mode;
    }

    /// <summary>
    /// An empty string or an unknown name gives ZERO.
    /// </summary>
    public static UI_TalkShake.ResetMode ParseResetMode(string str)
    {
        var mode = UI_TalkShake.ResetMode.ZERO;
        if (string.IsNullOrEmpty(str)) return mode;
        try
        {
            mode = (UI_TalkShake.ResetMode)Enum.Parse(typeof(UI_TalkShake.ResetMode), str);
        }
        catch (Exception)
        {

        }
        return mode;
    }
}

/// <summary>
/// 画面全体揺れコマンド
/// </summary>
public class Command_SHAKEBG : Command_SHAKEBase
{
    private UI_TalkShake.Mode m_ShakeMode;
    private UI_TalkShake.ResetMode m_ResetMode = UI_TalkShake.ResetMode.ZERO;

    /// <summary>
    /// args[1] is the shake mode and the optional args[2] the reset mode, which defaults to ZERO.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_ShakeMode = ParseShakeMode(args[1]);
        if (2 < args.Count)
        {
            m_ResetMode = ParseResetMode(args[2]);
        }
    }
    /// <summary>
    /// Applied straight to the background shake, which keeps running until another SHAKEBG,
    /// CloseWindow, InitExec or Destroy sets NONE.
    /// </summary>
    public override bool Play()
    {
        owner.m_ShakeBG.SetShakeMode(m_ShakeMode, m_ResetMode);
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// キャラ揺れコマンド
/// </summary>
public class Command_SHAKECHARA : Command_SHAKEBase
{
    private Target m_Target;
    private UI_TalkShake.Mode m_ShakeMode;
    private UI_TalkShake.ResetMode m_ResetMode = UI_TalkShake.ResetMode.ZERO;

    /// <summary>
    /// Same layout as SHAKEBG with the target first. BOTTOM, FRONT and NONE reach no shake driver
    /// in ApplyShakeChara.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_ShakeMode = ParseShakeMode(args[2]);
        if (3 < args.Count)
        {
            m_ResetMode = ParseResetMode(args[3]);
        }
    }
    public override bool Play()
    {
        owner.ApplyShakeChara(m_Target, m_ShakeMode, m_ResetMode);
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// 会話主演出揺れ
/// </summary>
public class Command_SHAKETALK : Command_SHAKEBase
{
    private Target m_Target;
    private UI_TalkShake.Mode m_ShakeMode;

    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_ShakeMode = ParseShakeMode(args[2]);
    }
    /// <summary>
    /// Only stored; the next TALK for this target hands it to its talk item and resets it to NONE.
    /// </summary>
    public override bool Play()
    {
        owner.m_Controller.m_ShakeTalkEffects[(int)m_Target] = m_ShakeMode;
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// カットシーン呼び出し
/// </summary>
public class Command_CUTSCENE : CommandBase
{
    private SoundManager.BGM m_IndexBGM;
    private string m_seName;

    private string m_pathCutscene;
    private string m_nameBGM;

    private bool m_IsSplitSE = false;

    private string m_actionFile = string.Empty;

    /// <summary>
    /// args[1] is a cutscene name turned into a path, args[2] an optional BGM or "Original",
    /// args[3] an SE where a "dl_" prefix means a split SE, and the optional args[4] an action
    /// file. An unknown BGM or SE name invalidates the command.
    /// </summary>
    public override void Setup(List<string> args)
    {
        // cutscene path
        m_pathCutscene = AssetModel.CutScene.GetCutScenePath(args[1]);

        // BGM
        m_IndexBGM = SoundManager.BGM.None;
        if (!string.IsNullOrEmpty(args[2]))
        {
            m_nameBGM = args[2];
            if (m_nameBGM.Equals("Original"))
            {
                m_IndexBGM = (null != owner) ? (SoundManager.BGM)Enum.Parse(typeof(SoundManager.BGM), owner.m_OriginalBGMName) : SoundManager.BGM.None;
            }
            else
            {
                try
                {
                    m_IndexBGM = (SoundManager.BGM)Enum.Parse(typeof(SoundManager.BGM), m_nameBGM);
                }
                catch (Exception)
                {
                    bValidCommand = false;
                }
            }
        }

        // SE
        m_seName = args[3];
        m_IsSplitSE = m_seName.StartsWith("dl_");
        if (!m_IsSplitSE &&
            !string.IsNullOrEmpty(m_seName))
        {
            try
            {
                Enum.Parse(typeof(SoundManager.SE), m_seName);
            }
            catch (Exception)
            {
                bValidCommand = false;
            }
        }

        // アクション
        if (5 <= args.Count)
        {
            m_actionFile = args[4];
        }
    }

    /// <summary>
    /// Returns false, so the cutscene's receiver decides when the conversation continues. Skip
    /// calls Play, so skipping also opens the cutscene and stops the skip loop here.
    /// </summary>
    public override bool Play()
    {
        if (owner.DebugEventCommandSkip) return true;
        owner.OpenCutScene(m_pathCutscene, m_IndexBGM, m_seName, m_IsSplitSE, m_actionFile);
        return false;
    }

    public override bool Skip()
    {
        return Play();
    }

    /// <summary>
    /// Also loads the action table at this point to preload its effect bundles (duplicate ids
    /// removed first) and any SE that matches the exclusion regex.
    /// </summary>
    public override List<string> GetAssetPaths()
    {
        if (string.IsNullOrEmpty(m_pathCutscene))
        {
            return null;
        }

        List<string> assets = new List<string>();

        // Cutscene
        assets.Add(m_pathCutscene);


        // SE
        if (m_IsSplitSE)
        {
            assets.Add(AssetModel.Sound.GetAssetPath(m_seName));
        }


        // Action
        if (!string.IsNullOrEmpty(m_actionFile))
        {
            List<int> effIds = new List<int>();
            List<string> seList = new List<string>();

            ActionObjectTable table = CharacterManager.I.LoadAction(m_actionFile) as ActionObjectTable;
            if (null != table)
            {
                effIds.AddRange(table.GetEffectIds());
                table.GetSeNameList(seList);
            }

            // Change EffIds to Bundles
            int[] effIdArray = effIds.Distinct().ToArray<int>();
            string[] effBundles = EffectManager.EffectIdsToBundles( effIdArray );
            assets.AddRange( effBundles );

            // SE
            int cntSe = seList.Count;
            for ( int i = 0; i < cntSe; i++ ){
                if( SoundManager.I.IsMatchExclusionRegex(seList[i]) ){
                    string bundle = AssetModel.Sound.GetAssetPath(seList[i]);
                    assets.Add( bundle );
                }
            }
        }


        return assets;
    }
}

/// <summary>
/// 報酬キャラ表示
/// </summary>
public class Command_REWARDCHARA : CommandBase
{
    protected int m_modelId;
    protected string m_message;

    protected bool m_IsSkipOK = false;

    /// <summary>
    /// args[1] is a model id, with 0 if it does not parse, and args[2] a message that gets the hero
    /// name substituted.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_modelId = 0;
        int.TryParse(args[1], out m_modelId);
        m_message = args[2];
        ReplaceMessageHeroName();
    }

    /// <summary>
    /// m_IsSkipOK is true only when no card was found. In that case OpenRewardChara has already
    /// called Next itself, unless a skip is running.
    /// </summary>
    public override bool Play()
    {
        if (owner.DebugEventCommandSkip) {
            m_IsSkipOK = true;
            return true;
        }
        m_IsSkipOK = !owner.OpenRewardChara(m_modelId, m_message);
        return false;
    }

    /// <summary>
    /// The flag keeps OpenRewardChara from calling Next while the skip loop moves the index. A
    /// found card makes Skip return false and halts skipping.
    /// </summary>
    public override bool Skip()
    {
        owner.m_IsRewardSkipping = true;
        Play();
        owner.m_IsRewardSkipping = false;
        return m_IsSkipOK;
    }

    /// <summary>
    /// Leaves empty or null messages untouched.
    /// </summary>
    protected void ReplaceMessageHeroName()
    {
        if (!string.IsNullOrEmpty(m_message))
        {
            m_message = m_message.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());
        }
    }
}

/// <summary>
/// 報酬キャラ表示2
/// </summary>
public class Command_REWARDCHARA2 : Command_REWARDCHARA
{
    protected int m_cardId;
    protected int m_weaponSubId;
    protected int m_motionType;
    protected int m_motionSubType;

    protected int m_weaponClass = 1;

    /// <summary>
    /// Field order is card id, model id, weapon class, weapon sub id, motion type, motion sub type,
    /// then message. Each id defaults to -1 when it does not parse.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_cardId = -1;
        int.TryParse(args[1], out m_cardId);
        m_modelId = -1;
        int.TryParse(args[2], out m_modelId);
        m_weaponClass = -1;
        int.TryParse(args[3], out m_weaponClass);
        m_weaponSubId = -1;
        int.TryParse(args[4], out m_weaponSubId);
        m_motionType = -1;
        int.TryParse(args[5], out m_motionType);
        m_motionSubType = -1;
        int.TryParse(args[6], out m_motionSubType);
        m_message = args[7];
        ReplaceMessageHeroName();
    }

    /// <summary>
    /// Passes every id, so OpenRewardChara can build a card when the player does not own the model,
    /// but only if all ids are at least 0.
    /// </summary>
    public override bool Play()
    {
        if (owner.DebugEventCommandSkip) {
            m_IsSkipOK = true;
            return true;
        }
        m_IsSkipOK = !owner.OpenRewardChara(m_modelId, m_message, m_cardId, m_weaponClass, m_weaponSubId, m_motionType, m_motionSubType);
        return false;
    }
}

/// <summary>
/// 元の会話へ戻るまで自動送りするコマンド
/// </summary>
public class Command_NEXTAUTO : CommandBase
{
    private float waitTime;
    private bool isLock;
    /// <summary>
    /// args[1] is the wait in seconds after the next command starts, and args[2] equal to "1" locks
    /// out taps during that wait.
    /// </summary>
    public override void Setup(List<string> args)
    {
        float.TryParse(args[1], out waitTime);
        var result = 0;
        int.TryParse(args[2], out result);
        isLock = result == 1;
    }

    /// <summary>
    /// Returns true, so Next runs straight away. _AutoExec has already recorded this command's
    /// index and sees it change on its next frame.
    /// </summary>
    public override bool Play()
    {
        owner.StartAutoExec(waitTime, isLock);
        return true;
    }

    public override bool Skip()
    {
        return true;
    }
}

/// <summary>
/// スキップボタンのアクティブ状態変更
/// </summary>
public class Command_SETSKIPACTIVE : CommandBase
{
    private bool isActive;

    /// <summary>
    /// Only the value 1 shows the skip button. Any other value or bad text hides it.
    /// </summary>
    public override void Setup(List<string> args)
    {
        int result = 0;
        int.TryParse(args[1].Trim(), out result);
        isActive = result == 1;
    }

    public override bool Play()
    {
        owner.SetActiveSkip(isActive);
        return true;
    }

    public override bool Skip()
    {
        return true;
    }
}

/// <summary>
/// カットイン演出コマンド
/// </summary>
public class Command_CUTINEMO : CommandBase
{
    private GameObject m_EmotionObject;
    private string m_PathCutin;
    private string m_PathEmo;
    private Vector3 m_Pos;
    private float m_Delay;
    private float m_TotalDelta = 0.0f;

    /// <summary>
    /// args[1] is the cutin prefab path, args[2] the name of the animation child to keep, args[3]
    /// and args[4] the local x and y, and args[5] the delay before Next. Bad numbers throw.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_PathCutin = args[1];
        m_PathEmo = args[2];
        m_Pos = new Vector3(float.Parse(args[3]), float.Parse(args[4]));
        m_Delay = float.Parse(args[5]);
    }

    /// <summary>
    /// Clears the talk item texts first, then the coroutine shows the effect and calls Next after
    /// the delay.
    /// </summary>
    public override bool Play()
    {
        owner.HideTalkItems();
        owner.StartCoroutine(EmotionRoutine());

        return false;
    }

    public override bool Skip()
    {
        return true;
    }

    public override List<string> GetAssetPaths()
    {
        if (string.IsNullOrEmpty(m_PathCutin))
        {
            return null;
        }

        List<string> assets = new List<string>();
        if (!string.IsNullOrEmpty(m_PathCutin))
        {
            assets.Add(m_PathCutin);
        }
        return assets;
    }

    /// <summary>
    /// The cached base instance holds a child named "Emotion". Its clone keeps active only the
    /// animation object whose name equals args[2].
    /// </summary>
    private void CreateEmotion()
    {
        var cutin = owner.GetCutinBase(m_PathCutin);

        // 各カットイン
        m_EmotionObject = Instantiate(cutin.transform.FindChild("Emotion").gameObject) as GameObject;

        // 演出を管理
        Animation[] objectAnimation = m_EmotionObject.GetComponentsInChildren<Animation>(true);
        foreach (var anim in objectAnimation)
        {
            anim.gameObject.SetActive(anim.gameObject.name == m_PathEmo);
        }
        owner.AddCutinList(m_EmotionObject);
    }

    /// <summary>
    /// Render queue 4100 draws the effect above the effects that Command_EFFECT puts at 4000. After
    /// the delay Next runs, and the object is destroyed once its root Animation stops.
    /// </summary>
    private IEnumerator EmotionRoutine()
    {
        CreateEmotion();

        // 表示
        m_EmotionObject.transform.parent = owner.transform;
        m_EmotionObject.transform.localPosition = m_Pos;
        m_EmotionObject.transform.localScale = Vector3.one;
        Animation objAnime = m_EmotionObject.GetComponent<Animation>();
        Util.SetEffectRendererQueue(m_EmotionObject.transform, 4100);

        if (m_EmotionObject != null)
        {
            m_EmotionObject.SetActive(true);
        }

        while (m_TotalDelta < m_Delay)
        {
            m_TotalDelta += Time.deltaTime;
            yield return 0;
        }

        owner.Next();

        while ((objAnime != null) && objAnime.isPlaying)
        {
            yield return 0;
        }

        owner.RemoveCutinList(m_EmotionObject);
        Destroy(m_EmotionObject);
    }
}
/// <summary>
/// カットイン演出コマンド
/// </summary>
public class Command_CUTIN : CommandBase
{
    private GameObject m_CutinObject;
    private Target m_Target;
    private string m_PathCutin;
    private string m_PathCharaTexture;
    private float m_PosY;
    private float m_Delay;
    private bool m_WaitPress;
    private float m_TotalDelta = 0.0f;
    private string[] m_LabelMessages = { };

    /// <summary>
    /// args[1] picks the L, R, C or BOTTOM child and args[4] the y position. The optional args[6]
    /// holds label texts split by '|', and args[7] is read by bool.Parse, so it must be "true" or
    /// "false" in any case.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_PathCutin = args[2];
        m_PathCharaTexture = args[3];
        m_PosY = float.Parse(args[4]);
        m_Delay = float.Parse(args[5]);
        if (6 < args.Count)
        {
            m_LabelMessages = args[6].Split('|');
        }
        if (7 < args.Count)
        {
            m_WaitPress = bool.Parse(args[7]);
        }
    }

    /// <summary>
    /// A BOTTOM cutin leaves the talk items visible because it is drawn behind them under
    /// m_CutinRootBottom.
    /// </summary>
    public override bool Play()
    {
        if (m_Target != Target.BOTTOM)
        {
            owner.HideTalkItems();
        }
        owner.StartCoroutine(CutinRoutine());

        return false;
    }

    public override bool Skip()
    {
        return true;
    }

    public override List<string> GetAssetPaths()
    {
        if (string.IsNullOrEmpty(m_PathCutin) &&
            string.IsNullOrEmpty(m_PathCharaTexture))
        {
            return null;
        }

        List<string> assets = new List<string>();
        if (!string.IsNullOrEmpty(m_PathCutin))
        {
            assets.Add(m_PathCutin);
        }
        if (!string.IsNullOrEmpty(m_PathCharaTexture))
        {
            assets.Add(m_PathCharaTexture);
        }
        return assets;
    }

    /// <summary>
    /// Other targets leave m_CutinObject null, and the coroutine then throws when it sets the
    /// parent.
    /// </summary>
    private void CreateCutin()
    {
        var cutin = owner.GetCutinBase(m_PathCutin);

        // 各カットイン
        switch (m_Target)
        {
            case Target.L:
                m_CutinObject = Instantiate(cutin.transform.FindChild("L").gameObject) as GameObject;
                break;
            case Target.R:
                m_CutinObject = Instantiate(cutin.transform.FindChild("R").gameObject) as GameObject;
                break;
            case Target.C:
                m_CutinObject = Instantiate(cutin.transform.FindChild("C").gameObject) as GameObject;
                break;
            case Target.BOTTOM:
                m_CutinObject = Instantiate(cutin.transform.FindChild("BOTTOM").gameObject) as GameObject;
                break;
        }

        owner.AddCutinList(m_CutinObject);
    }

    /// <summary>
    /// Every mesh renderer whose name contains "chara", active or not, gets the preloaded character
    /// texture. A missing path leaves the prefab's own texture.
    /// </summary>
    private void SetCutinTexture()
    {
        if (m_CutinObject == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(m_PathCharaTexture))
        {
            return;
        }
        var tex = owner.Load(m_PathCharaTexture) as Texture;
        MeshRenderer[] meshRenderer = m_CutinObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < meshRenderer.Length; ++i)
        {
            if (meshRenderer[i].name.Contains("chara"))
            {
                meshRenderer[i].renderer.material.mainTexture = tex;
            }
        }
    }

    /// <summary>
    /// Texts map in order: "A|B" puts "A" on every child named Label1 and "B" on every child named
    /// Label2. Children without a UILabel are skipped.
    /// </summary>
    private void SetLabelMessage()
    {
        for (int i = 0; i < m_LabelMessages.Length; ++i)
        {
            var labelName = "Label" + (i + 1);
            var labels = m_CutinObject.GetComponentsInChildren<Transform>()
                .Where(child => child.name == labelName)
                .Select(child => child.gameObject.GetComponent<UILabel>())
                .Where(label => label != null);
            foreach (var label in labels)
            {
                label.text = m_LabelMessages[i];
            }
        }
    }

    /// <summary>
    /// The cutin is set up, shown, and Next is called once the delay has passed in accumulated
    /// frame time. The coroutine then waits for the root animation and destroys the object if
    /// OnPress has not already.
    /// </summary>
    private IEnumerator CutinRoutine()
    {
        CreateCutin();
        SetCutinTexture();
        SetLabelMessage();

        // 表示
        m_CutinObject.transform.parent = m_Target != Target.BOTTOM ? owner.transform : owner.m_CutinRootBottom.transform;
        m_CutinObject.transform.localPosition = new Vector3(0f, m_PosY, 0f);
        m_CutinObject.transform.localScale = Vector3.one;
        Animation objAnime = m_CutinObject.GetComponent<Animation>();
        Util.SetEffectRendererQueue(m_CutinObject.transform, 4100);


        if (m_CutinObject != null)
        {
            m_CutinObject.SetActive(true);
        }

        while (m_TotalDelta < m_Delay)
        {
            m_TotalDelta += Time.deltaTime;
            yield return 0;
        }

        owner.Next();

        while ((objAnime != null) && objAnime.isPlaying)
        {
            yield return 0;
        }


        if (m_CutinObject)
        {
            owner.RemoveCutinList(m_CutinObject);
            Destroy(m_CutinObject);
        }
    }

    /// <summary>
    /// Only cutins created with args[7] true take taps. A tap while the animation plays is refused,
    /// and after it ends the tap destroys the object and lets the script advance.
    /// </summary>
    public override bool OnPress()
    {
        if (!m_WaitPress) return false;
        Animation objAnime = m_CutinObject.GetComponent<Animation>();
        if ((objAnime != null) && objAnime.isPlaying)
        {
            return false;
        }

        if (m_CutinObject)
        {
            owner.RemoveCutinList(m_CutinObject);
            Destroy(m_CutinObject);
        }

        return true;
    }
}

/// <summary>
/// エフェクトコマンド
/// </summary>
public class Command_EFFECT : CommandBase
{
    private int m_EffectId;
    private Target m_Target;
    private float m_Time;
    private Vector3 m_Position = Vector3.zero;
    private float m_ScaleFactor;
    private float m_RotateFactorX;
    private float m_RotateFactorY;
    private float m_RotateFactorZ;

    /// <summary>
    /// The optional args[4] and args[5] are pixel offsets from the screen centre. On a 1280 by 720
    /// screen, "100" and "-50" give (740, 310). Scale and the x, y and z rotations are optional
    /// after them.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_EffectId = int.Parse(args[2]);
        m_Time = float.Parse(args[3]);
        if (5 < args.Count)
        {
            var posx = Screen.width / 2 + float.Parse(args[4]);
            var posy = Screen.height / 2 + float.Parse(args[5]);
            m_Position = new Vector3(posx, posy, 0f);
        }
        if (6 < args.Count)
        {
            m_ScaleFactor = float.Parse(args[6]);
        }
        if (7 < args.Count)
        {
            m_RotateFactorX = float.Parse(args[7]);
        }
        if (8 < args.Count)
        {
            m_RotateFactorY = float.Parse(args[8]);
        }
        if (9 < args.Count)
        {
            m_RotateFactorZ = float.Parse(args[9]);
        }
    }

    /// <summary>
    /// L, C and R place the effect at that character's world x with y 0.2. Any other target
    /// converts the screen position through the system GUI camera, and with no offset given that
    /// position is the screen's bottom-left corner.
    /// </summary>
    public override bool Play()
    {
        Vector3 trgPos = Vector3.zero;
        switch (m_Target)
        {
            case Target.C:
                {
                    var charaPos = owner.m_TextureC.transform.position;
                    trgPos = new Vector3(charaPos.x, 0.2f, 0f);
                }
                break;
            case Target.L:
                {
                    var charaPos = owner.m_TextureL.transform.position;
                    trgPos = new Vector3(charaPos.x, 0.2f, 0f);
                }
                break;
            case Target.R:
                trgPos = new Vector3(owner.m_TextureR.transform.position.x, 0.2f, 0f);
                break;
            default:
                trgPos = (UIManager.I.SystemGUICamera).camera.ScreenToWorldPoint(m_Position);
                break;
        }
        owner.StartCoroutine(effectRoutine(trgPos));
        return false;
    }

    public override bool Skip()
    {
        return true;
    }

    /// <summary>
    /// Effect id 0 means nothing is preloaded.
    /// </summary>
    public override List<string> GetAssetPaths()
    {
        if (m_EffectId == 0)
        {
            return null;
        }

        List<string> assets = new List<string>();
        assets.Add(AssetModel.Effect.GetAssetPath(m_EffectId));
        return assets;
    }

    /// <summary>
    /// The effect is named after its id so EFFECTDELETE can find it, put on the SystemGUI layer at
    /// queue 4000, and its particle start sizes are multiplied when a scale is given. With a time
    /// of 0 or less it stays alive and Next runs before Play returns.
    /// </summary>
    private IEnumerator effectRoutine(Vector3 pos)
    {
        GameObject effect = Instantiate(ResourceManager.I.GetAssetModelImmediate(AssetModel.Effect.GetAssetPath(m_EffectId), owner.gameObject).asset) as GameObject;
        effect.name = m_EffectId.ToString();
        Util.SetLayerInChildren(effect.transform, LayerMask.NameToLayer("SystemGUI"));
        Util.SetEffectRendererQueue(effect.transform, 4000);
        effect.transform.localScale = Vector3.one;
        effect.transform.position = pos;
        effect.transform.Rotate(m_RotateFactorX, m_RotateFactorY, m_RotateFactorZ);
        if (m_ScaleFactor != 0f)
        {
            ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                particle.startSize *= m_ScaleFactor;
            }
        }

        owner.AddEffectList(effect);

        if (m_Time > 0)
        {
            yield return new WaitForSeconds(m_Time);

            if (effect != null)
            {
                owner.RemoveEffectList(effect);
                Destroy(effect);
            }
        }

        owner.Next();
    }
}

/// <summary>
/// エフェクト削除コマンド
/// </summary>
public class Command_EFFECTDELETE : CommandBase
{
    int m_EffectId;

    public override void Setup(List<string> args)
    {
        m_EffectId = int.Parse(args[1]);
    }

    /// <summary>
    /// Destroys the first tracked effect with this id, then calls Next itself, so the following
    /// command runs inside this call while Play returns false.
    /// </summary>
    public override bool Play()
    {
        owner.RemoveEffectList(m_EffectId);
        owner.Next();

        return false;
    }

    public override bool Skip()
    {
        return true;
    }
}

/// <summary>
/// ズームコマンド
/// </summary>
public class Command_ZOOM : CommandBase
{
    private float m_Rate;
    private float m_Time = 2f;
    private Vector3 m_LocalPosition = Vector3.zero;

    /// <summary>
    /// args[1] is the time, args[2] the target scale and args[3] and args[4] the target position.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Time = float.Parse(args[1]);
        m_Rate = float.Parse(args[2]);
        m_LocalPosition = new Vector3(float.Parse(args[3]), float.Parse(args[4]));
    }

    /// <summary>
    /// Returns true, so the zoom runs while later commands continue.
    /// </summary>
    public override bool Play()
    {
        owner.ZoomBg(m_Time, m_Rate, m_LocalPosition);
        return true;
    }

    public override bool Skip()
    {
        return true;
    }
}

/// <summary>
/// 会話UIのみ切り替える
/// Setup内容
/// 		Normalは通常会話
/// 		Fullscreenは上下帯会話
/// </summary>
public class Command_CHANGEUI : CommandBase
{
    public string m_ItemType = string.Empty;

    public override void Setup(List<string> args)
    {
        m_ItemType = args[1];
    }

    /// <summary>
    /// Affects only talk items created later, and an empty field leaves the type unchanged.
    /// </summary>
    public override bool Play()
    {
        if (!string.IsNullOrEmpty(m_ItemType))
        {
            owner.m_TalkItemType = m_ItemType;
        }
        return true;
    }
    public override bool Skip()
    {
        return true;
    }
}

/// <summary>
/// ムービー再生
/// </summary>
public class Command_MOVIE : CommandBase
{
    private string m_Path = string.Empty;

    public override void Setup(List<string> args)
    {
        m_Path = args[1];
    }

    /// <summary>
    /// Without a network connection the player only sees an OK dialog and the script moves on. Off
    /// Wi-Fi a Yes/No dialog asks first, and No skips the movie.
    /// </summary>
    public override bool Play()
    {
        SoundManager.I.StopVoice();
        if (!Util.IsNetworkReachable())
        {
            UIManager.I.CommonUI.OpenDialog(
                Dialog.Type.OK,
                App.Network.Error.NotConnectInternet,
                sel => { owner.Next(); }
            );
            return false;
        }

        if (!Util.IsWifiNetwork())
        {
            UIManager.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                MessageManager.I.GetMessage(Message.Common_msg.TALK_PLAY_MOVIE_CONFIRM),
                sel =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        PlayMovieRequest();
                    }
                    else
                    {
                        owner.Next();
                    }
                },
                false
            );
            return false;
        }
        PlayMovieRequest();
        return false;
    }

    /// <summary>
    /// PlayMovie calls the callback once the play call returns, and that callback continues the
    /// script.
    /// </summary>
    private void PlayMovieRequest()
    {
        owner.PlayMovie(m_Path, () => { owner.Next(); });
    }

    public override bool Skip()
    {
        return true;
    }
}

/// <summary>
/// キャラフェードインコマンド
/// </summary>
public class Command_ACTFADEIN : CommandBase
{
    private Target m_Target;
    private float m_Time;
    private float m_ToAlpha;

    /// <summary>
    /// args[1] is the target, args[2] the seconds and args[3] the final alpha.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Time = float.Parse(args[2]);
        m_ToAlpha = float.Parse(args[3]);
    }

    /// <summary>
    /// Activates the adjust object and puts it straight at its in-position (L at minus the in x, C
    /// at 0, R at plus the in x) with alpha 0, so the character fades in without sliding.
    /// </summary>
    private void SetupFadeIn(GameObject adjust, UITexture tex, float posX)
    {
        adjust.SetActive(true);
        var pos = adjust.transform.localPosition;
        pos.x = posX;
        adjust.transform.localPosition = pos;

        var color = tex.color;
        color.a = 0f;
        tex.color = color;
    }

    /// <summary>
    /// Scales the target alpha by tween progress, so a target of 0.8 reaches 0.4 halfway through.
    /// </summary>
    private void UpdateParam(GameObject obj, UITexture tex, float v)
    {
        var color = tex.color;
        color.a = m_ToAlpha * v;
        tex.color = color;
    }

    /// <summary>
    /// Each covered slot is brightened and gets a "charafadein" tween. The last completion calls
    /// Next, and a target that covers no slot returns true.
    /// </summary>
    public override bool Play()
    {
        var count = 0;
        Action procedure = () =>
        {
            if (--count <= 0) owner.Next();
        };

        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.FocusColor(Target.L, true);
            ++count;
            SetupFadeIn(owner.m_AdjustTextureL, owner.m_TextureL, -owner.m_TestCharaInX);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, val);
            action(0f);
            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charafadein",
                "from", 0,
                "to", 1,
                "time", m_Time,
                "easetype", owner.m_TestCharaInEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.FocusColor(Target.C, true);
            ++count;
            SetupFadeIn(owner.m_AdjustTextureC, owner.m_TextureC, 0f);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, val);
            action(0f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charafadein",
                "from", 0,
                "to", 1,
                "time", m_Time,
                "easetype", owner.m_TestCharaInEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.FocusColor(Target.R, true);
            ++count;
            SetupFadeIn(owner.m_AdjustTextureR, owner.m_TextureR, owner.m_TestCharaInX);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, val);
            action(0f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charafadein",
                "from", 0,
                "to", 1,
                "time", m_Time,
                "easetype", owner.m_TestCharaInEase,
                "onupdate", action,
                "oncomplete", procedure));
        }

        owner.OnCharacterIn();
        return count <= 0;
    }

    /// <summary>
    /// Stops the fades and activates the adjust objects of the covered slots.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, "charafadein");
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_AdjustTextureL.gameObject.SetActive(true);
            UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, m_ToAlpha);
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_AdjustTextureC.gameObject.SetActive(true);
            UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, m_ToAlpha);
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_AdjustTextureR.gameObject.SetActive(true);
            UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, m_ToAlpha);
        }

        return true;
    }
}

/// <summary>
/// キャラフェードアウトコマンド
/// </summary>
public class Command_ACTFADEOUT : CommandBase
{
    private Target m_Target;
    private float m_Time;
    private float[] m_FlomAlpha = new float[3];

    /// <summary>
    /// The stored starting alphas are reset to 1. Play replaces them with each character's current
    /// alpha.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Time = float.Parse(args[2]);
        for (int i = 0; i < 3; ++i)
        {
            m_FlomAlpha[i] = 1f;
        }
    }

    /// <summary>
    /// Re-centres the adjust object at its in-position and sets alpha to 1. The real starting alpha
    /// has already been saved and is used by UpdateParam.
    /// </summary>
    private void SetupFadeOut(GameObject adjust, UITexture tex, float posX)
    {
        adjust.SetActive(true);
        var pos = adjust.transform.localPosition;
        pos.x = posX;
        adjust.transform.localPosition = pos;

        var color = tex.color;
        color.a = 1f;
        tex.color = color;
    }

    /// <summary>
    /// Fades from the saved alpha to 0, so a character at 0.6 is at 0.3 halfway through.
    /// </summary>
    private void UpdateParam(GameObject obj, UITexture tex, float v, float fromAlpha)
    {
        var color = tex.color;
        color.a = v * fromAlpha;
        tex.color = color;
    }

    /// <summary>
    /// Play reads the starting alpha before SetupFadeOut forces it to 1. Each completion calls
    /// OnCharaOut, and the last one calls Next.
    /// </summary>
    public override bool Play()
    {
        var count = 0;
        Action procedure = () =>
        {
            owner.OnCharaOut(m_Target);
            if (--count <= 0) owner.Next();
        };

        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            m_FlomAlpha[0] = owner.m_TextureL.alpha;
            SetupFadeOut(owner.m_AdjustTextureL, owner.m_TextureL, -owner.m_TestCharaInX);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, val, m_FlomAlpha[0]);
            action(1f);
            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charafadeout",
                "from", 1,
                "to", 0,
                "time", m_Time,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            ++count;
            m_FlomAlpha[1] = owner.m_TextureC.alpha;
            SetupFadeOut(owner.m_AdjustTextureC, owner.m_TextureC, 0f);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, val, m_FlomAlpha[1]);
            action(1f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charafadeout",
                "from", 1,
                "to", 0,
                "time", m_Time,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            m_FlomAlpha[2] = owner.m_TextureR.alpha;
            SetupFadeOut(owner.m_AdjustTextureR, owner.m_TextureR, owner.m_TestCharaInX);
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, val, m_FlomAlpha[2]);
            action(1f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charafadeout",
                "from", 1,
                "to", 0,
                "time", m_Time,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }

        owner.ApplyEmotion(m_Target, UI_Talk.EmoType.NONE);

        // Unlike OUT there is no fixed-position option; middle-screen mode always keeps the shakes
        // and forced focus.
        if (!owner.IsMiddleScreen()) // 中会話はフィールド変えカメラを引いたままの演出が多いため
        {
            owner.ApplyShakeChara(m_Target, UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
            owner.ResetForceFocus();
        }

        // クリアできるのは全画面会話の中会話の時間だけ
        if (owner.IsFullScreen()) owner.ClearTalkList();
        return count <= 0;
    }

    /// <summary>
    /// Hides the adjust objects of the covered slots, as OUT's skip does.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, "charafadeout");
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_AdjustTextureL.gameObject.SetActive(false);
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_AdjustTextureC.gameObject.SetActive(false);
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_AdjustTextureR.gameObject.SetActive(false);
        }

        return true;
    }
}

/// <summary>
/// キャラ透過率変更コマンド
/// </summary>
public class Command_ACTALPHACHANGE : CommandBase
{
    private Target m_Target;
    private float m_Time;
    private float m_ToAlpha;
    private float[] m_FlomAlpha = new float[3];

    /// <summary>
    /// args[1] is the target, args[2] the seconds and args[3] the final alpha. The saved starting
    /// alphas are placeholders until Play reads the real ones.
    /// </summary>
    public override void Setup(List<string> args)
    {
        m_Target = ParseTarget(args[1]);
        m_Time = float.Parse(args[2]);
        m_ToAlpha = float.Parse(args[3]);
        for (int i = 0; i < 3; ++i)
        {
            m_FlomAlpha[i] = 1f;
        }
    }

    /// <summary>
    /// Linear interpolation from the saved alpha: from 0.2 to 0.8, halfway through gives 0.5.
    /// </summary>
    private void UpdateParam(GameObject obj, UITexture tex, float v, float fromAlpha)
    {
        var diff = m_ToAlpha - fromAlpha;
        var color = tex.color;
        color.a = fromAlpha + diff * v;
        tex.color = color;
    }

    /// <summary>
    /// Changes only alpha. The adjust objects are neither moved nor switched on, so a hidden
    /// character stays hidden.
    /// </summary>
    public override bool Play()
    {
        var count = 0;
        Action procedure = () =>
        {
            if (--count <= 0) owner.Next();
        };

        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            m_FlomAlpha[0] = owner.m_TextureL.alpha;
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureL, owner.m_TextureL, val, m_FlomAlpha[0]);
            action(0f);
            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charaalphachange",
                "from", 0,
                "to", 1,
                "time", m_Time,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            ++count;
            m_FlomAlpha[1] = owner.m_TextureC.alpha;
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureC, owner.m_TextureC, val, m_FlomAlpha[1]);
            action(0f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charaalphachange",
                "from", 0,
                "to", 1,
                "time", m_Time,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            ++count;
            m_FlomAlpha[2] = owner.m_TextureR.alpha;
            Action<float> action = val => UpdateParam(owner.m_AdjustTextureR, owner.m_TextureR, val, m_FlomAlpha[2]);
            action(0f);

            iTween.ValueTo(owner.gameObject, iTween.Hash(
                "name", "charaalphachange",
                "from", 0,
                "to", 1,
                "time", m_Time,
                "easetype", owner.m_TestCharaOutEase,
                "onupdate", action,
                "oncomplete", procedure));
        }

        return count <= 0;
    }

    /// <summary>
    /// Sets the final alpha directly on each covered texture.
    /// </summary>
    public override bool Skip()
    {
        iTween.StopByName(owner.gameObject, "charaalphachange");
        if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureL.alpha = m_ToAlpha;
        }
        if (m_Target == Target.C || m_Target == Target.ALL)
        {
            owner.m_TextureC.alpha = m_ToAlpha;
        }
        if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
        {
            owner.m_TextureR.alpha = m_ToAlpha;
        }

        return true;
    }
}

/// <summary>
/// 全体のエフェクト設定コマンド
/// </summary>
public class Command_IMGEFF : CommandBase
{
    /// <summary>
    /// SetImageEffect builds a shader name from the member name, so every value other than NONE
    /// needs a matching shader or falls back to the plain one.
    /// </summary>
    public enum EffectType
    {
    	NONE,
    	GRAYSCALE,
    	SEPIA,
    	REVERSE,
        MAX
    };

    private EffectType m_effectType;
	
    /// <summary>
    /// An unknown effect name marks the command invalid, and ParseEventData drops it.
    /// </summary>
    public override void Setup(List<string> args)
    {
        try
        {
            m_effectType = (EffectType)Enum.Parse(typeof(EffectType), args[1]);
        }
        catch (Exception)
        {
            bValidCommand = false;
        }
    }
    
    /// <summary>
    /// Applies to all three characters and the background at once.
    /// </summary>
    public override bool Play()
    {
        owner.SetImageEffect(m_effectType);
        return true;
    }

    public override bool Skip()
    {
        return Play();
    }
}

/// <summary>
/// Shared base for the ROTATETO, FADETO, MOVETO and SCALETO tweens. Setup resolves the target
/// widgets while parsing, Play runs a linear 0 to 1 value tween named by the script, and subclasses
/// map progress to their property through UpdateParam.
/// </summary>
public abstract class ChangeCommandBase : CommandBase {

	protected UITexture[] m_targets;
	protected GameObject[] m_adjusts;
	protected float m_duration;

	protected string loopType;
	protected string tweenName;

	/// <summary>
	/// args[3] has the form "loop@name": "pingPong@spin" gives loop type pingPong and the name
	/// spin, and "stop" becomes "none". Without '@' a random GUID is used, and STOP cannot address
	/// such a tween by name.
	/// </summary>
	public override void Setup(List<string> args) {
		var tgt = ParseTarget(args[1]);
		m_targets = owner.GetTargets(tgt);
		m_adjusts = owner.GetAdjustTargets(tgt);

		float.TryParse(args[2], out m_duration);
		var last = args[3].Split('@');
		loopType = last[0] != "stop" ? last[0] : "none";
		tweenName = last.Length < 2 ? System.Guid.NewGuid().ToString() : last[1];
	}

	/// <summary>
	/// A tween with the same name is stopped first, so re-running a command restarts it. A duration
	/// of 0 or less goes straight to the subclass Skip, which sets the end value. Play returns
	/// true, so looping tweens keep running during later commands.
	/// </summary>
	public override bool Play() {
		iTween.StopByName(owner.gameObject, tweenName);
		if (m_duration <= 0f) return Skip();

		Action<float> update = val => {
			UpdateParam(val);
		};
		Action complete = () => {
			// Only a non-looping tween sets exact progress 1 at the end. Looping ones are left to
			// iTween.
			if (loopType == "none") UpdateParam(1f);
		};

		iTween.ValueTo(owner.gameObject, iTween.Hash(
			"name", tweenName,
            "loopType", loopType,
			"from", 0,
			"to", 1,
			"time", m_duration,
			"easetype", iTween.EaseType.linear,
			"onupdate", update,
			"oncomplete", complete));
		return true;
	}

	/// <summary>
	/// val is linear progress from 0 to 1. Subclasses interpolate from the values they saved in
	/// Play.
	/// </summary>
	protected abstract void UpdateParam(float val);

	/// <summary>
	/// Subclasses set their end values and then call this method to stop the named tween.
	/// </summary>
	public override bool Skip() {
		iTween.StopByName(owner.gameObject, tweenName);
		return base.Skip();
	}
}

/// <summary>
/// InとOutで使用してる、IterweenName指定のものを全般停止する
/// </summary>
public class Command_STOP : CommandBase {

	protected string tweenName;

	public override void Setup(List<string> args)
	{
		// args[1] is a tween name given after '@' in a ROTATETO, FADETO, MOVETO or SCALETO line,
		// such as "spin".
		tweenName = args[1];
	}
	
	public override bool Play()
	{
		iTween.StopByName(owner.gameObject, tweenName);
		return true;
	}
	
	public override bool Skip()
	{
		iTween.StopByName(owner.gameObject, tweenName);
		return base.Skip();
	}
}

/// <summary>
/// 回転用コマンド
/// </summary>
public class Command_ROTATETO : ChangeCommandBase {

	private float m_to;
	private UIWidget.Pivot m_pivot;
	private readonly List<float> m_from = new List<float>();
	
	/// <summary>
	/// args[4] is the final z angle in degrees and args[5] a UIWidget.Pivot name. A bad pivot name
	/// throws out of Setup.
	/// </summary>
	public override void Setup(List<string> args) {
		base.Setup(args);
		float.TryParse(args[4], out m_to);
		m_pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot), args[5]);
	}

	/// <summary>
	/// Saves each target's current z angle and sets the pivot before the tween begins, so the
	/// rotation turns around that pivot.
	/// </summary>
	public override bool Play() {
		foreach (var tgt in m_targets) {
			m_from.Add(tgt.transform.localRotation.eulerAngles.z);
			tgt.pivot = m_pivot;
		}
		return base.Play();
	}

	/// <summary>
	/// Raw angle values are interpolated, so going from 350 to 10 passes through 180 rather than 0.
	/// </summary>
	protected override void UpdateParam(float val) {
		for (int i = 0; i < m_targets.Length; i++) {
			var tgt = m_targets[i];
			var from = m_from[i];
			tgt.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(from, m_to, val));
		}
	}

	public override bool Skip()
	{
		for(int i = 0; i < m_targets.Length; ++i) {
			var tgt = m_targets[i];
			tgt.pivot = m_pivot;
			tgt.transform.localRotation = Quaternion.Euler(0f, 0f, m_to);
		}
		return base.Skip();
	}
}

/// <summary>
/// フェード用コマンド
/// </summary>
public class Command_FADETO : ChangeCommandBase {
	
	private float m_to;
	private readonly List<float> m_from = new List<float>();
	
	/// <summary>
	/// args[4] is the final alpha, and an unparsable value becomes 0.
	/// </summary>
	public override void Setup(List<string> args) {
		base.Setup(args);
		float.TryParse(args[4], out m_to);
	}
	
	/// <summary>
	/// Switches the adjust objects on so characters hidden by OUT can fade back in, then saves the
	/// current alphas.
	/// </summary>
	public override bool Play() {
		foreach(var adj in m_adjusts)
			adj.SetActive(true);

		foreach(var tgt in m_targets)
			m_from.Add(tgt.alpha);

		return base.Play();
	}
	
	protected override void UpdateParam(float val) {
		for(int i = 0;i < m_targets.Length;i++) {
			var tgt = m_targets[i];
			var from = m_from[i];
			tgt.alpha = Mathf.Lerp(from, m_to, val);
		}
	}

	public override bool Skip()
	{
		foreach(var tgt in m_targets)
			tgt.alpha = m_to;
		foreach(var adj in m_adjusts)
			adj.SetActive(true);
		return base.Skip();
	}
}

/// <summary>
/// 移動用コマンド
/// </summary>
public class Command_MOVETO : ChangeCommandBase {

	private Vector3 m_to;
	private readonly List<Vector3> m_from = new List<Vector3>();

	/// <summary>
	/// args[4] and args[5] are the target x and y. z is fixed at 0, so any depth offset is lost
	/// during the move.
	/// </summary>
	public override void Setup(List<string> args) {
		base.Setup(args);
		float x, y;
		float.TryParse(args[4], out x);
		float.TryParse(args[5], out y);
		m_to = new Vector3(x, y, 0f);
	}

	/// <summary>
	/// Saves each current local position as the starting point.
	/// </summary>
	public override bool Play() {
		foreach (var tgt in m_targets)
			m_from.Add(tgt.transform.localPosition);

		return base.Play();
	}
	
	protected override void UpdateParam(float val) {
		for (int i = 0; i < m_targets.Length; i++) {
			var tgt = m_targets[i];
			var from = m_from[i];
			tgt.transform.localPosition = Vector3.Lerp(from, m_to, val);
		}
	}

	public override bool Skip()
	{
		for(int i = 0; i < m_targets.Length; ++i) {
			var tgt = m_targets[i];
			tgt.transform.localPosition = m_to;
		}
		return base.Skip();
	}
}

/// <summary>
/// スケール用コマンド
/// </summary>
public class Command_SCALETO : ChangeCommandBase {

	private Vector3 m_to;
	private UIWidget.Pivot m_pivot;
	private readonly List<Vector3> m_from = new List<Vector3>();
	
	/// <summary>
	/// args[4] and args[5] are the scale x and y with z fixed at 1, and args[6] is the pivot the
	/// widgets scale around.
	/// </summary>
	public override void Setup(List<string> args) {
		base.Setup(args);
		float x, y;
		float.TryParse(args[4], out x);
		float.TryParse(args[5], out y);
		m_to = new Vector3(x, y, 1f);
		m_pivot = (UIWidget.Pivot)Enum.Parse(typeof(UIWidget.Pivot), args[6]);
	}
	
	/// <summary>
	/// Sets the pivot before the tween so the scaling grows from that anchor.
	/// </summary>
	public override bool Play() {
		foreach (var tgt in m_targets) {
			m_from.Add(tgt.transform.localScale);
			tgt.pivot = m_pivot;
		}
		return base.Play();
	}

	protected override void UpdateParam(float val) {
		for (int i = 0; i < m_targets.Length; i++) {
			var tgt = m_targets[i];
			var from = m_from[i];
			tgt.transform.localScale = Vector3.Lerp(from, m_to, val);
		}
	}

	public override bool Skip()
	{
		for(int i = 0; i < m_targets.Length; ++i) {
			var tgt = m_targets[i];
			tgt.pivot = m_pivot;
			tgt.transform.localScale = m_to;
		}
		return base.Skip();
	}
}

#endregion

// 本文ラベルのメッセージ元
public string BodyLabelMessageSource { get; set; }

// メッセージ速度
public float MessageSpeed { get { return m_MessageSpeed; } }

// キャラのターゲット
public Target LastTarget
{
    // Focus updates this value on every call, and callers outside the class can only read it.
    get { return lastTarget; }
    private set { lastTarget = value; }
}

// デバッグのためのフラグ
public bool DebugEventCommandSkip { get; set; }
public bool DebugAutoTextSkip { get; set; }

/// <summary>
/// 退出時のコールバックを設定し、退出ボタンを表示する
/// </summary>
public void SetExitCheck(Action<bool> onCompleteExit)
{
    // A null callback changes nothing: the previous callback stays and the button's visibility is
    // unchanged.
    if (onCompleteExit != null)
    {
        m_OnCompleteExitCheck = onCompleteExit;
        if (m_ExitButton != null)
        {
            m_ExitButton.gameObject.SetActive(true);
        }
    }
}

/// <summary>
/// イベント名から会話モードを取得
/// </summary>
public static TalkUIMode GetTalkMode(string eventName)
{
    // Substring search: "ev01_fullsc" gives FullScreen and "ev01_v2" gives MiddleSize. A null name
    // throws.
    if (eventName.Contains(FULL_SCREEN_KEYWORD))
    {
        return TalkUIMode.FullScreen;
    }
    if (eventName.Contains(MIDDLE_SCREEN_KEYWARD))
    {
        return TalkUIMode.MiddleSize;
    }
    return TalkUIMode.Normal;
}

/// <summary>
/// Stopping auto exec also clears m_IsAuto, so input is not left locked when the UI is re-enabled.
/// </summary>
private void OnDisable()
{
    StopAutoExec();
    if (!IsFullScreen() && !IsMiddleScreen())
    {
        SetActiveAuto(false);
    }
    else
    {
        SetActiveAuto(m_IsAutoProcess);
    }
}

/// <summary>
/// Any previous texture is destroyed first, so each location keeps exactly one 1024 by 512 ARGB32
/// target with a 24-bit depth buffer.
/// </summary>
protected virtual void CreateRenderTexture()
{
    DestroyRenderTexture();
    bgRenderTexture = new RenderTexture(1024, 512, 24, RenderTextureFormat.ARGB32);
}

/// <summary>
/// Leaves the field null so the next call and CreateRenderTexture start clean.
/// </summary>
public void DestroyRenderTexture()
{
    if (bgRenderTexture != null)
    {
        Destroy(bgRenderTexture);
        bgRenderTexture = null;
    }
}

/// <summary>
/// The auto label starts hidden; Open, InitExec and the auto routines turn it on.
/// </summary>
private void Start()
{
    m_AutoLabel.gameObject.SetActive(false);
}

/// <summary>
/// Subclasses return true to get full-screen behaviour: IN at y 0, the list cleared on OUT, and the
/// auto label following m_IsAutoProcess.
/// </summary>
public virtual bool IsFullScreen()
{
    return false;
}

/// <summary>
/// Middle-screen subclasses keep shake offsets and forced focus when characters leave.
/// </summary>
public virtual bool IsMiddleScreen()
{
    return false;
}

/// <summary>
/// Counts down only in auto-process mode and not while _AutoExec holds an input lock. The current
/// command must be TALK with at least one item in the list.
/// </summary>
public virtual void Update()
{
    // 自動送りフラグが立っていたらカウンターを進める
    if ((m_IsAutoProcess == false) || m_IsAuto) return;
    if (( 0<=m_CommandIndex) && ( m_CommandIndex<m_Commands.Count ) )
    {
        var talkCommand = m_Commands[m_CommandIndex] as Command_TALK;
        if ((talkCommand != null) && (0 < m_TalkListItems.Count))
        {
            // A voiced newest line starts counting at once. An unvoiced one waits until its item
            // reports it is waiting for the next line.
            if(!string.IsNullOrEmpty(m_TalkListItems[m_TalkListItems.Count - 1].mTalkVoice))
            {
                AutoProcessCheck(talkCommand);
            }
            else if( m_TalkListItems[m_TalkListItems.Count - 1].IsWaitForNext() )
            {
                //最終会話がWaitForNextかどうか
                AutoProcessCheck(talkCommand);
            }
        }
    }
}

/// <summary>
/// At 60 frames per second the default 3 seconds lasts about 180 frames. At zero, OnPress's result
/// is ignored and Next is called anyway.
/// </summary>
private void AutoProcessCheck(UI_Talk.Command_TALK command)
{
    if (m_AutoProcessDelta > 0f)
    {
        m_AutoProcessDelta -= Time.deltaTime;
    }
    else
    {
        command.OnPress();
		Next();
    }
}

// ステート
private State m_State = State.Init;

// 定義されたコマンド群
protected List<CommandBase> m_Commands = new List<CommandBase>();

// 実行中のコマンド番号
protected int m_CommandIndex = -1;

// 報酬キャラコマンドのスキップ処理中か
private bool m_IsRewardSkipping = false;

// コントローラ
public Controller m_Controller = new Controller();

// 退出ボタンで退出可能かどうか
public bool m_AutoDestroy;

// 退出ボタンを押下したか
protected bool m_HasTalkSkiped = false;
/// <summary>
/// True once the skip button started a skip. It is cleared again if a command refused to skip, and
/// reset by InitExec.
/// </summary>
public bool HasLastTalkSkiped { get { return m_HasTalkSkiped; } }

// 退出ボタンで終了するか
protected bool m_HasTalkExited = false;

// BGM
private SoundManager.BGM m_OriginalBGM;

/// <summary>
/// 会話を開く
/// </summary>
public virtual void Open(string fileName, GameObject owner)
{
    // Outside full-screen and middle modes, auto-process is turned off for this conversation.
    if (!IsFullScreen() && !IsMiddleScreen())
    {
        m_IsAutoProcess = false;
    }
    else
    {
        SetActiveAuto(m_IsAutoProcess);
    }
    // Per-conversation settings that earlier events may have changed are reset before anything
    // else runs.
    m_TalkItemType = "Normal";
    SetCharacterEmotionOffset(Target.ALL, Vector3.zero);
    m_CutinDictionary.Clear();

    // Calling Open while a conversation is running only ends that conversation, through Close and
    // any leftover callbacks, and returns. The new file is not started.
    if (m_State == State.Exec)
    {
        Close();
        if (m_OnComplete != null)
        {
            m_OnComplete();
            m_OnComplete = null;
        }
        if (m_OnCompleteSkipCheck != null)
        {
            m_OnCompleteSkipCheck(m_HasTalkSkiped);
            m_OnCompleteSkipCheck = null;
        }
        if (m_OnCompleteExitCheck != null)
        {
            m_OnCompleteExitCheck(m_HasTalkExited);
            m_OnCompleteExitCheck = null;
        }
        return;
    }

    m_Owner = owner;
    m_EventFileName = fileName;
    InitExec();
    // The UI stays hidden and a front collider blocks input until the assets are ready.
    gameObject.SetActive(false);
    UIManager.I.CommonUI.FrontalCollider = true;

    // Runs last in the chain Import, ParseEventData, LoadAsync. Next moves the index from -1 to 0,
    // so it starts the first command.
    Action onLoadAsyncComplete = () =>
    {
        gameObject.SetActive(true);
        UIManager.I.CommonUI.FrontalCollider = false;
        OpenWindow();
        Next();
    };
    // CheckBGM runs right after the asset request is sent and before the load completes.
    Action onParseEventDataComplete = () =>
    {
        LoadAsync(m_Commands, onLoadAsyncComplete);
        CheckBGM(m_Commands);
    };
    Action<string> onImportComplete = text =>
    {
        ParseEventData(text, onParseEventDataComplete);
    };
    Import(m_EventFileName, onImportComplete);
}

/// <summary>
/// BGM指定が来る前に会話がある場合は元のBGMを再生する
/// </summary>
private void CheckBGM(List<CommandBase> commands)
{
    // For example, NAME, TALK, BGM counts one TALK before the first BGM and plays the original
    // track. BGM, TALK counts none. Nothing happens unless SetOriginalBGM gave a value other than
    // None.
    if (m_OriginalBGM == SoundManager.BGM.None)
    {
        return;
    }
    int count = 0;
    for (int i = 0; i < commands.Count; ++i)
    {
        if (commands[i].IsCheckBGM)
        {
            ++count;
        }
        else if (commands[i] is Command_BGM)
        {
            break;
        }
    }
    if (count > 0)
    {
        SoundManager.I.Play(m_OriginalBGM, true);
    }
}

/// <summary>
/// 実行前の初期化
/// </summary>
private void InitExec()
{
    // Exec is set before parsing, so even a failed parse can be ended by Close.
    m_State = State.Exec;
    // Stops every tween on this object, including command tweens such as waits and fades, which
    // would otherwise call Next into the new script.
    iTween.Stop(gameObject);
    m_Commands.Clear();
    m_CommandIndex = -1;
    m_Controller.Init();

    m_TextureBG.gameObject.SetActive(false);
    m_TextureBG.transform.localScale = Vector3.one;
    m_TextureFadeBG.color = new Color(1f, 1f, 1f, 0f);

    m_TextureL.alpha = 1f;
    m_TextureC.alpha = 1f;
    m_TextureR.alpha = 1f;
    m_TextureL.pivot = UIWidget.Pivot.Bottom;
    m_TextureC.pivot = UIWidget.Pivot.Bottom;
    m_TextureR.pivot = UIWidget.Pivot.Bottom;
    m_TextureL.transform.localScale = Vector3.one;
    m_TextureC.transform.localScale = Vector3.one;
    m_TextureR.transform.localScale = Vector3.one;
    m_TextureL.transform.localPosition = Vector3.zero;
    m_TextureC.transform.localPosition = Vector3.zero;
    m_TextureR.transform.localPosition = Vector3.zero;
    m_TextureL.transform.localRotation = Quaternion.identity;
    m_TextureC.transform.localRotation = Quaternion.identity;
    m_TextureR.transform.localRotation = Quaternion.identity;
    m_AdjustTextureL.gameObject.SetActive(false);
    m_AdjustTextureC.gameObject.SetActive(false);
    m_AdjustTextureR.gameObject.SetActive(false);

    // The wall item spins by -1 on z every 210 seconds with a linear loop.
    if (m_TextureWallItem != null)
    {
        iTween.RotateBy(m_TextureWallItem.gameObject, iTween.Hash(
            "z", -1,
            "islocal", true,
            "time", 210f,
            "easetype", iTween.EaseType.linear,
            "looptype", iTween.LoopType.loop));
    }

    if (m_TalkListItems == null)
    {
        m_TalkListItems = new List<UI_TalkListItem>();
    }
    else
    {
        m_TalkListItems.Clear();
    }

    ApplyEmotion(Target.ALL, EmoType.NONE);
    ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
    m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
    m_Controller.m_DoesSupressNextTalkSE = false;
    m_Controller.m_CurrentTalkVoice = string.Empty;
    ClearCutinList();
    ClearEffectList();

    // The current BGM name is saved here so "Original" commands and Close can return to it.
    m_OriginalBGMName = SoundManager.I.m_LastBgm;
    m_HasTalkSkiped = false;
    m_HasTalkExited = false;

    var skipButton = m_SkipButton.GetComponent<UIButton>();
    skipButton.enabled = true;

    m_IsAuto = false;
    if (!IsFullScreen() && !IsMiddleScreen())
    {
        SetActiveAuto(false);
    }
    else
    {
        SetActiveAuto(m_IsAutoProcess);
    }
    SetActiveSkip(true);
}

/// <summary>
/// Must be called before Open for CheckBGM to play the original track at the start, and for Close
/// to restore it.
/// </summary>
public void SetOriginalBGM(SoundManager.BGM originalBGM)
{
    m_OriginalBGM = originalBGM;
}

/// <summary>
/// 会話を閉じる
/// </summary>
public virtual void Close()
{
    // Only a running conversation closes, so repeated or late calls do nothing.
    if (m_State != State.Exec)
    {
        return;
    }
    m_State = State.Exit;

    // With m_AutoDestroy the UI is torn down and hidden before the completion callbacks run.
    if (m_AutoDestroy)
    {
        Destroy();
    }

    if (m_OnComplete != null)
    {
        m_OnComplete();
        m_OnComplete = null;
    }
    if (m_OnCompleteSkipCheck != null)
    {
        m_OnCompleteSkipCheck(m_HasTalkSkiped);
        m_OnCompleteSkipCheck = null;
    }
    if (m_OnCompleteExitCheck != null)
    {
        m_OnCompleteExitCheck(m_HasTalkExited);
        m_OnCompleteExitCheck = null;
    }

    // Restores the saved name, not m_OriginalBGM. The None check only decides whether to restore
    // at all.
    if (m_OriginalBGM != SoundManager.BGM.None)
    {
        SoundManager.I.Play(m_OriginalBGMName, true, null, false);
    }
    m_OriginalBGM = SoundManager.BGM.None;

    ClearEffectList();
    if (m_ExitButton != null)
    {
        m_ExitButton.gameObject.SetActive(false);
    }

    m_ShakeCharaC.StopAll();
    m_ShakeCharaL.StopAll();
    m_ShakeCharaR.StopAll();
    m_ShakeBG.StopAll();

    // Unloads every preloaded asset, after which Load returns null for all paths.
    ResourceManager.I.Unload(m_Resource.Keys.ToList(), this);
    Util.GCCollect();
    m_Resource.Clear();
}

/// <summary>
/// 会話の破棄
/// </summary>
public void Destroy()
{
    // Clears the visuals and the per-conversation state, then deactivates the object. m_Resource
    // is left to Close.
    DestroyRenderTexture();
    DestroyLocationObject();
    SoundManager.I.StopVoice();
    iTween.Stop(gameObject);
    m_Owner = null;
    m_Commands.Clear();
    ApplyEmotion(Target.ALL, EmoType.NONE);
    ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
    m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
    m_Controller.m_DoesSupressNextTalkSE = false;
    m_Controller.m_CurrentTalkVoice = string.Empty;
    DestoyTalkItems();
    gameObject.SetActive(false);
}

/// <summary>
/// 次のコマンドへ
/// </summary>
public virtual void Next()
{
    // Recursive: each Play that returns true leads straight to the next command in the same call
    // stack. Running past the last index closes the conversation.
    ++m_CommandIndex;
    if (m_CommandIndex < m_Commands.Count)
    {
        if (m_Commands[m_CommandIndex].Play())
        {
            Next();
        }
    }
    else
    {
        Close();
    }
}

private void AppendTalkListItem(UI_TalkListItem talkListItem)
{
}

private void DestoyTalkItems()
{
    m_TalkHead = null;
    m_TalkListItems.ForEach(x =>
    {
        x.Destruct();
    });
}

/// <summary>
/// Finishes every move-down tween at once and snaps each item to its aligned position, so a tap
/// never leaves items mid-slide.
/// </summary>
private void SkipMoveDown()
{
    m_TalkListItems.ForEach(item =>
    {
        iTween.StopAndCompleteByName(item.gameObject, m_TweenNameMoveDown);
        item.transform.localPosition = item.AlignedLocalPosition;
    });
}

/// <summary>
/// Moves every item down by downSize from where it is now. onComplete is attached to every item's
/// tween, so it can run once per item.
/// </summary>
private void MoveDownTalkItems(int downSize, Action onComplete)
{
    Action<UI_TalkListItem> MoveDown = item =>
    {
        var pos = item.gameObject.transform.localPosition + Vector3.down * downSize;
        iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
        iTween.MoveTo(item.gameObject, iTween.Hash(
            "name", m_TweenNameMoveDown,
            "position", pos,
            "islocal", true,
            "time", EaseTimeTalkDown,
            "easetype", EaseTypeTalkDown,
            "oncomplete", onComplete));
    };

    m_TalkListItems.ForEach(x =>
    {
        MoveDown(x);
    });
}

/// <summary>
/// Only the tween of the oldest item (index 0) carries onComplete, so the callback fires once
/// however many items move.
/// </summary>
private void MoveDownAlignPos(Action onComplete)
{
    Action<UI_TalkListItem> MoveDown = item =>
    {
        Action nopAction = () => { };
        var isFront = m_TalkListItems.IndexOf(item) == 0;
        iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
        iTween.MoveTo(item.gameObject, iTween.Hash(
            "name", m_TweenNameMoveDown,
            "position", item.AlignedLocalPosition,
            "islocal", true,
            "time", EaseTimeTalkDown,
            "easetype", EaseTypeTalkDown,
            "oncomplete", isFront ? onComplete : nopAction));
    };

    m_TalkListItems.ForEach(x =>
    {
        MoveDown(x);
    });
}

/// <summary>
/// Same as the overload above but with the ease supplied by the caller. TALK passes the new item's
/// own ease type and time.
/// </summary>
private void MoveDownAlignPos(iTween.EaseType easetype, float easetime, Action onComplete)
{
    Action<UI_TalkListItem> MoveDown = item =>
    {
        Action nopAction = () => { };
        var isFront = m_TalkListItems.IndexOf(item) == 0;
        iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
        iTween.MoveTo(item.gameObject, iTween.Hash(
            "name", m_TweenNameMoveDown,
            "position", item.AlignedLocalPosition,
            "islocal", true,
            "time", easetime,
            "easetype", easetype,
            "oncomplete", isFront ? onComplete : nopAction));
    };

    m_TalkListItems.ForEach(x =>
    {
        MoveDown(x);
    });
}

/// <summary>
/// The newest item keeps its current position, and each older item goes below the next newer one by
/// that newer item's size. Newest at y 0 with size 100, then an item of size 80, gives y -100 and
/// then -180. An empty list throws.
/// </summary>
private void UpdateTalkItemsAlignPos()
{
    int lastIndex = m_TalkListItems.Count - 1;

    Vector3 pos = m_TalkListItems[lastIndex].transform.localPosition;
    int itemSize = m_TalkListItems[lastIndex].GetItemSize();
    m_TalkListItems[lastIndex].AlignedLocalPosition = pos;

    for (int i = lastIndex - 1; i >= 0; --i)
    {
        var movePos = pos + Vector3.down * itemSize;
        m_TalkListItems[i].AlignedLocalPosition = movePos;
        itemSize = m_TalkListItems[i].GetItemSize();
        pos = movePos;
    }
}

/// <summary>
/// Every item except the newest gets a mask based on its index. The scroll watcher is restarted by
/// name so only one runs.
/// </summary>
private void UpdateTalkItemsMask()
{
    // ここに一つ古い会話からカラーマスクを掛ける
    int lastIndex = m_TalkListItems.Count - 1;
    for (int i = lastIndex - 1; i >= 0; --i)
    {
        m_TalkListItems[i].ApplyMaskColor(i);
    }
    StopCoroutine("WatchTalkListScroll");
    StartCoroutine("WatchTalkListScroll");
}

/// <summary>
/// Removes the mask from every item, the newest included.
/// </summary>
private void ClearTalkItemsMask()
{
    // 全てのカラーマスクを外す
    int lastIndex = m_TalkListItems.Count - 1;
    for (int i = lastIndex; i >= 0; --i)
    {
        m_TalkListItems[i].ClearMaskColor();
    }
}

/// <summary>
/// 端っこまでスクロールしたら色を直す
/// </summary>
/// <returns></returns>
private IEnumerator WatchTalkListScroll()
{
    // Checks once per frame until the panel's clip offset y drops below -20, then removes all
    // masks.
    while (m_TalkList.clipOffset.y >= -20f)
    {
        yield return new WaitForEndOfFrame();
    }
    ClearTalkItemsMask();
}

/// <summary>
/// The items stay in the list and keep their positions; only their backgrounds are hidden and their
/// texts cleared.
/// </summary>
private void HideTalkItems()
{
    m_TalkListItems.ForEach(x =>
    {
        x.SpriteWindowBG.gameObject.SetActive(false);
        x.SpriteNameBG.gameObject.SetActive(false);
        x.LabelMessage.text = string.Empty;
        x.LabelName.text = string.Empty;
    });
}

// テクスチャ切替
protected void ApplyEmotion(Target target, EmoType emoType)
{
    // ALL affects the bottom marker only when clearing to NONE. A bottom emotion must be set with
    // BOTTOM, and FRONT and NONE do nothing.
    switch (target)
    {
        case Target.ALL:
            m_EmoItemC.Emote(emoType);
            m_EmoItemL.Emote(emoType);
            m_EmoItemR.Emote(emoType);
            if ((m_EmoItemB != null) && (emoType == EmoType.NONE))
            {
                m_EmoItemB.SetRendererQueue(4100);
                m_EmoItemB.Emote(emoType);
            }
            break;
        case Target.C:
            m_EmoItemC.Emote(emoType);
            break;
        case Target.L:
            m_EmoItemL.Emote(emoType);
            break;
        case Target.LR:
            m_EmoItemL.Emote(emoType);
            m_EmoItemR.Emote(emoType);
            break;
        case Target.R:
            m_EmoItemR.Emote(emoType);
            break;
        case Target.BOTTOM:
            if (m_EmoItemB != null)
            {
                m_EmoItemB.SetRendererQueue(4100);
                m_EmoItemB.Emote(emoType);
            }
            break;
    }
}

private void ApplyShakeChara(Target target, UI_TalkShake.Mode shakeMode, UI_TalkShake.ResetMode resetMode = UI_TalkShake.ResetMode.ZERO)
{
    // BOTTOM, FRONT and NONE match no case, so no character shake changes.
    switch (target)
    {
        case Target.ALL:
            m_ShakeCharaC.SetShakeMode(shakeMode, resetMode);
            m_ShakeCharaL.SetShakeMode(shakeMode, resetMode);
            m_ShakeCharaR.SetShakeMode(shakeMode, resetMode);
            break;
        case Target.C:
            m_ShakeCharaC.SetShakeMode(shakeMode, resetMode);
            break;
        case Target.L:
            m_ShakeCharaL.SetShakeMode(shakeMode, resetMode);
            break;
        case Target.LR:
            m_ShakeCharaL.SetShakeMode(shakeMode, resetMode);
            m_ShakeCharaR.SetShakeMode(shakeMode, resetMode);
            break;
        case Target.R:
            m_ShakeCharaR.SetShakeMode(shakeMode, resetMode);
            break;
    }
}

// ウィンドウオープン
public void OpenWindow()
{
    // Clears only the text of the head item, and only when one is set.
    if (m_TalkHead != null)
    {
        m_TalkHead.LabelMessage.text = string.Empty;
    }
}

// ウィンドウクローズ
public void CloseWindow()
{
    // Clears every emotion and shake but leaves the characters and the talk list as they are.
    ApplyEmotion(Target.ALL, EmoType.NONE);
    ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
    m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
}

/// <summary>
/// 指定エフェクトを起こしていないキャラのテクスチャを暗くする
/// 指定のキャラをフォーカスして当てるため色を明るくしたりする
/// </summary>
/// <param name="target"></param>
public void Focus(Target target)
{
    //-------------------------------------
    //フォーカス制御
    // L
    this.FocusDepth(Target.L, (target == Target.L || target == Target.LR));
    // L is lit and raised for L or LR and dimmed for every other target, including NONE.
    FocusColor(Target.L, (target == Target.L || target == Target.LR));
    // The bounce plays only when the target differs from the last Focus call, so consecutive lines
    // by the same speaker do not bounce.
    if (this.LastTarget != target)
    {
        if (target == Target.L || target == Target.LR)
        {
            FocusFirst(Target.L);
        }
    }

    // C
    this.FocusDepth(Target.C, (target == Target.C));
    FocusColor(Target.C, (target == Target.C));
    if (this.LastTarget != target)
    {
        if (target == Target.C)
        {
            FocusFirst(Target.C);
        }
    }

    // R
    this.FocusDepth(Target.R, (target == Target.R || target == Target.LR));
    FocusColor(Target.R, (target == Target.R || target == Target.LR));
    if (this.LastTarget != target)
    {
        if (target == Target.R || target == Target.LR)
        {
            FocusFirst(Target.R);
        }
    }

    {
        // Forced focus is applied last, so a flagged character stays lit even when another one
        // speaks.
        Action<Target> proc = tgt =>
        {
            if ( m_Controller.m_ForceFocuses[(int)tgt] )
            {
                FocusColor(tgt, true);
            }
        };
        proc(Target.R);
        proc(Target.C);
        proc(Target.L);
    }

    // Recorded after the checks above so the next call can detect a change of speaker.
    LastTarget = target;
}

/// <summary>
/// Runs through every Target slot, not only L, C and R.
/// </summary>
public void ResetForceFocus()
{
    for (int i = 0; i < m_Controller.m_ForceFocuses.Count; ++i)
    {
        m_Controller.m_ForceFocuses[i] = false;
    }
}

/// <summary>
/// 登場時に弾むように登場するアニメーションをかける
/// </summary>
/// <param name="target"></param>
public virtual void FocusFirst(Target target)
{
    // The path goes from the current local position up 20 units and back over 0.3 seconds.
    // Non-character targets do nothing.
    var path = new Vector3[3];
    switch (target)
    {
        case Target.L:
            {
                path[0] = m_TextureL.gameObject.transform.localPosition;
                path[1] = new Vector3(0f, 20f, 0f) + m_TextureL.gameObject.transform.localPosition;
                path[2] = m_TextureL.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureL.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine));
            }
            break;
        case Target.C:
            {
                path[0] = m_TextureC.gameObject.transform.localPosition;
                path[1] = new Vector3(0f, 20f, 0f) + m_TextureC.gameObject.transform.localPosition;
                path[2] = m_TextureC.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureC.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine));
            }
            break;
        case Target.R:
            {
                path[0] = m_TextureR.gameObject.transform.localPosition;
                path[1] = new Vector3(0f, 20f, 0f) + m_TextureR.gameObject.transform.localPosition;
                path[2] = m_TextureR.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureR.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine));
            }
            break;
        default:
            break;
    }
}

/// <summary>
/// 深度情報のフォーカス。落ちる情報はないので派生先で
/// </summary>
/// <param name="target"></param>
/// <param name="isEnable"></param>
public virtual void FocusDepth(Target target, bool isEnable)
{
}

/// <summary>
/// 指定キャラ画像を明暗付ける
/// </summary>
/// <param name="target"></param>
/// <param name="isEnable"></param>
public void FocusColor(Target target, bool isEnable)
{
    // A lit character has RGB 1.0 and a dimmed one 0.75, with alpha untouched. LR, ALL and other
    // targets match no case and change nothing.
    switch (target)
    {
        case Target.L:
            {
                Color cl = m_TextureL.color;
                cl.r = cl.g = cl.b = isEnable ? 1.0f : 0.75f;
                m_TextureL.color = cl;
            }
            break;
        case Target.C:
            {
                Color cl = m_TextureC.color;
                cl.r = cl.g = cl.b = isEnable ? 1.0f : 0.75f;
                m_TextureC.color = cl;
            }
            break;
        case Target.R:
            {
                Color cl = m_TextureR.color;
                cl.r = cl.g = cl.b = isEnable ? 1.0f : 0.75f;
                m_TextureR.color = cl;
            }
            break;
    }
}

/// <summary>
/// イベントを送る
/// </summary>
public void SendEvent(string methodName)
{
    // voice 再生停止
    SoundManager.I.StopVoice();

    // With no owner object the event is dropped. EVENT has already returned false, so only another
    // Next call moves the script on.
    if (m_Owner != null)
    {
        m_Owner.SendMessage(methodName, this);
    }
}

public void OpenCutScene(string _pathCutScene, SoundManager.BGM _bgmIndex, string _seName, bool _splitSe, string _actionFile)
{
    // Resets three global shader colours to white before the cutscene is requested.
    UnityEngine.Shader.SetGlobalColor("_SkillMulColor", UnityEngine.Color.white);
    UnityEngine.Shader.SetGlobalColor("_HorizontalColor", UnityEngine.Color.white);
    UnityEngine.Shader.SetGlobalColor("_BackGroundMulColor", UnityEngine.Color.white);
    
    var req = new OpenCutSceneRequest
    {
        talk = this,
        pathCutScene = _pathCutScene,
        bgmIndex = _bgmIndex,
        seName = _seName,
        isSpitSE = _splitSe,
        actionFile = _actionFile
    };

    // voice 再生停止
    SoundManager.I.StopVoice();

    if (m_Owner != null)
    {
        m_Owner.SendMessage("OpenCutScene", req);
    }
}

/// <summary>
/// Looks first in the player's stock for the model id. A card is built from the ids only if none is
/// found and every id is at least 0; REWARDCHARA's default -1 values never meet that.
/// </summary>
public bool OpenRewardChara( int modelId
                			,string _message
                			,int cardId = -1
                			,int weaponClass = -1
                			,int weaponSubId = -1
                			,int motionType = -1
                			,int motionSubType = -1
                			)
{
    bool bReward = false;
    CardModel.Param card =
        GlobalDataManager.I.m_Player.stockCards.Find(x => x.modelId == modelId);
    if (card == null && cardId > -1 && modelId > -1 && weaponClass > -1 && weaponSubId > -1 && motionType > -1 && motionSubType > -1)
    {
        card = new CardModel.Param();
		card.cardId 		= cardId;
		card.modelId 		= modelId;
		card.weaponClass 	= weaponClass;
		card.weaponSubId 	= weaponSubId;
		card.motionType 	= motionType;
		card.motionSubType 	= motionSubType;
    }

    if (card != null)
    {
        bReward = true;

        var req = new OpenRewardCharaRequest
        {
            talk = this,
            card = card,
            message = _message
        };

        // voice 再生停止
        SoundManager.I.StopVoice();

        if (m_Owner != null)
        {
            m_Owner.SendMessage("OpenRewardChara", req);
        }
    }
    else 
    {
        // With no card the script continues here, except during a skip, where the skip loop
        // already moves the index.
        if (!m_IsRewardSkipping)
        {
            this.Next();
        }
    }

    return bReward;
}

/// <summary>
/// 会話UI上の各オブジェクトイベントから伝うボタンイベント受け渡し関数
/// </summary>
/// <param name="buttonObj">ボタン</param>
public void NotifyOnButton(GameObject buttonObj)
{
    // Public entry point through which child widgets pass their button presses to the overridable
    // OnButton.
    OnButton(buttonObj);
}

/// <summary>
/// uTalkの会話をいったん完了まで行って、returnに戻った時のリセットをする
/// </summary>
public void ResetAutoProcessTime()
{
    // Puts back the default countdown after a voice changed it or after it reached zero.
    m_AutoProcessDelta = AUTO_PROCESS_TIME;
}

/// <summary>
/// The location is placed 1000 units deep under the game manager.
/// </summary>
private Vector3 DefaultLocationPosition = new Vector3(0f, 0f, 1000f);

/// <summary>
/// 背景のPrefabGameObjectを格納してBGとして使う
/// </summary>
/// <param name="prefab"></param>
public void InstantiateLocationObject(GameObject prefab)
{
    // Cleanup
    DestroyLocationObject();

    // Prefabの配置
    locationPrefabObject = Instantiate(prefab) as GameObject;
    // The location goes under the in-game manager if it exists, otherwise under the out-game
    // manager, or at the scene root if neither exists.
    if (InGameManager.IsValid())
    {
        locationPrefabObject.transform.parent = InGameManager.I.transform;
    }
    else if (OutGameManager.IsValid())
    {
        locationPrefabObject.transform.parent = OutGameManager.I.transform;
    }
    locationPrefabObject.transform.localPosition = DefaultLocationPosition;
    locationPrefabObject.transform.localScale = Vector3.one;

    // カメラリソースをレンダーテクスチャにも使えるように再割り当て
    Camera cam = locationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>();
    CreateRenderTexture();
    // The camera's viewport rect is read before targetTexture is assigned and set again
    // afterwards, so the original viewport is kept.
    if (cam != null)
    {
        Rect rect = cam.rect;
        cam.targetTexture = bgRenderTexture;
        cam.rect = rect;
    }
    // UITextureのテクスチャを置き換え
    m_TextureBG.mainTexture = bgRenderTexture;
}

/// <summary>
/// Also clears the background texture so it no longer shows the released render texture.
/// </summary>
public void DestroyLocationObject()
{
    if (null != locationPrefabObject)
    {
        Destroy(locationPrefabObject);
    }
    locationPrefabObject = null;
    m_TextureBG.mainTexture = null;
}

/// <summary>
/// ボタイベントの受付部
/// </summary>
/// <param name="buttonObj">ボタン</param>
protected virtual void OnButton(GameObject buttonObj)
{
    // The window background and any unrecognised button name both request the next command. Only
    // the skip and exit names get their own handlers.
    switch (buttonObj.name)
    {
        case "Sprite Window BG":
        default:
            RequestNextCommand();
            break;
        case "Button Skip Talk":
            OnButtonSkip();
            break;
        case "Button Exit":
            OnButtonExit();
            break;
    }
}

/// <summary>
/// スキップ処理
/// </summary>
protected virtual void OnButtonSkip()
{
    // バトル会話スキップ中・退出中はスキップ処理を弾く
    if (m_HasTalkSkiped || m_HasTalkExited)
    { return; }

    // スキップフラグを立てる
    m_HasTalkSkiped = true;

    // Enumerable.Skip keeps the current command, and before the first Next the index -1 keeps the
    // whole list.
    var commands = m_Commands.Skip(m_CommandIndex).ToArray();
    if ((commands != null) && (commands.Length > 0))
    {
        Command_BGM bgm = null;
        // Each command is skipped in order, the last BGM is remembered, and the index moves past
        // each success. A refusal keeps the index on that command and clears the skip flag.
        foreach (var command in commands)
        {
            ApplyEmotion(Target.ALL, EmoType.NONE);
            if (command is Command_BGM)
            {
                bgm = command as Command_BGM;
            }
            else if (!command.Skip())
            {
                // スキップ再生に失敗したいので終了
                // スキップを不許可にする
                m_HasTalkSkiped = false;
                break;
            }

            ++m_CommandIndex;
        }

        // BGM
        if (bgm != null)
        {
            // Only the last BGM met during the loop is played, so the music ends up as it would
            // after a full playthrough.
            bgm.Play();
            bgm = null;
        }
    }

    // Closes only if every remaining command was skipped. After a refusal the conversation waits
    // on that command.
    if (m_CommandIndex >= m_Commands.Count)
    {
        Close();
    }
}

/// <summary>
/// 退出ボタンを押した時の処理
/// </summary>
protected virtual void OnButtonExit()
{
    // バトル会話(スキップ)中・退出中はボタン処理を行わない
    if (m_HasTalkSkiped || m_HasTalkExited)
    { return; }

    // 退出フラグを立てる
    m_HasTalkExited = true;

    // スキップ処理と同じように会話を採掘する。
    var commands = m_Commands.Skip(m_CommandIndex).ToArray();
    // Unlike skip, no command's Skip runs. The index moves past every command and only the last
    // BGM is played.
    if ((commands != null) && (commands.Length > 0))
    {
        Command_BGM bgm = null;
        foreach (var command in commands)
        {
            ApplyEmotion(Target.ALL, EmoType.NONE);
            if (command is Command_BGM)
            {
                bgm = command as Command_BGM;
            }

            ++m_CommandIndex;
        }

        // BGM再生リクエストは最低限受け取る
        if (bgm != null)
        {
            bgm.Play();
            bgm = null;
        }
    }

    if (m_CommandIndex >= m_Commands.Count)
    {
        Close();
    }
}

/// <summary>
/// 次のコマンドへの移行要求
/// </summary>
/// <param name="isUserInput">ユーザー入力によるものか</param>
/// <returns>移行したか</returns>
protected bool RequestNextCommand(bool isUserInput = true)
{
    // Input is refused while _AutoExec holds a lock, unless the call comes from the auto routine
    // itself. Before the first Next or after the end there is no command to press.
    bool result = false;
    // 自動送り中はユーザー入力を受け付けない
    if (m_IsAuto && isUserInput)
    {
        return result;
    }

    if ((0 <= m_CommandIndex) && (m_CommandIndex < m_Commands.Count))
    {
        result = m_Commands[m_CommandIndex].OnPress();
        if (result)
        {
            ApplyEmotion(Target.ALL, EmoType.NONE);
            // Emotions are cleared and the list scroll is reset before advancing.
            Util.ClearPanelScroll(m_TalkList, Vector3.zero);
            Next();
        }
    }
    return result;
}

/// <summary>
/// スクリプト非対応時のアップデート推奨ダイアログ
/// </summary>
public void OpenRecommendUpdate(Action onComplete)
{
    // The callback runs once the OK button is pressed; ParseEventData uses it to close the
    // conversation.
    string message = MessageManager.I.GetMessage(Message.Common_msg.WARN_SCRIPT_NO_COMPATIBLE);
    UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, sel => { onComplete(); }, false);
}

/// <summary>
/// イベントファイルの読み込み
/// </summary>
private void Import(string file_name, Action<string> onComplete)
{
    // For example "ep01" loads "Event/ep01.txt". A missing text asset yields an empty script,
    // which parses to no commands.
    string path = "Event/" + file_name + ".txt";
    string text = string.Empty;
    ResourceManager.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
    {
        var textAsset = asset.asset as TextAsset;
        string source = (textAsset == null) ? string.Empty : (textAsset.text ?? string.Empty);
        // The text is copied and the bundle is then unloaded, so the continuation keeps only the
        // string.
        text = source.Clone() as string;
        asset.UnloadAssetBundle(true);
        if (onComplete != null)
        {
            onComplete(text);
        }
    }, true, false, true);
}

/// <summary>
/// コマンド名からコマンドを生成
/// </summary>
public static CommandBase CreateInstanceCommand(string command)
{
    // The name must match a nested class exactly, so "TALK" finds UI_Talk+Command_TALK. Unknown
    // names return null.
    var type = Type.GetType("UI_Talk+Command_" + command);
    if (type == null)
    {
        return null;
    }
    return Activator.CreateInstance(type) as CommandBase;
}

/// <summary>
/// イベントデータを解析してコマンドを生成
/// </summary>
private void ParseEventData(string text, Action onComplete)
{
    // Lines are split on '\n' and trimmed, so '\r' endings are harmless. Blank lines are skipped,
    // and fields split on every comma with no quoting.
    string commandName = string.Empty;
    bool hasImportant = false;
    bool hasInvalid = false;
    try
    {
        foreach (var line in text.Split('\n'))
        {
            var trimmed = line.Trim();
            if (trimmed.Length <= 0)
            {
                continue;
            }
            var args = new List<string>(trimmed.Split(','));
            commandName = args[0];
            var type = Type.GetType("UI_Talk+Command_" + commandName);
            // An unknown command name makes the type null and CreateInstance throws. The catch
            // logs it, and every later line in the file is lost.
            var command = Activator.CreateInstance(type) as CommandBase;
            command.owner = this;
            command.Setup(args);
            if (command.IsImportant)
            {
                hasImportant = true;
            }
            if (command.IsValid)
            {
                m_Commands.Add(command);
            }
            else
            {
                hasInvalid = true;
            }
        }
    }
    catch (Exception e)
    {
        Debug.LogError("ParseEventData failed at " + commandName + ": " + e.Message);
        hasInvalid = true;
    }

    // Proceeds when all lines parsed, or when an important command exists despite failures. For
    // example, one bad SE name plus an EVENT line still plays, without that SE.
    if (!hasInvalid || hasImportant)
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }
    else
    {
        UIManager.I.CommonUI.FrontalCollider = false;
        // Otherwise the update-recommendation dialog is shown and the conversation is closed once
        // it is dismissed.
        OpenRecommendUpdate(() => { Close(); });
    }
}

/// <summary>
/// コマンドが使うアセットの読み込み
/// </summary>
private void LoadAsync(List<CommandBase> commands, Action onComplete)
{
    // Asks each parsed command for its assets, with duplicates allowed, and sends them in one
    // batch request.
    var paths = new List<string>();
    foreach (var command in commands)
    {
        var assets = command.GetAssetPaths();
        if (assets != null && assets.Count > 0)
        {
            paths.AddRange(assets);
        }
    }
    LoadAsync(paths, onComplete);
}

protected virtual void LoadAsync(List<string> paths, Action onComplete)
{
    ResourceManager.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
    {
        // On an error the player may retry the whole batch, or answer No and go to the fatal
        // out-game scene.
        if (assets.Error != App.Network.Error.None)
        {
            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    LoadAsync(paths, onComplete);
                }
                else
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
            return;
        }
        // The results replace the dictionary completely, and Load serves every later asset request
        // from it.
        m_Resource = assets.results;
        if (onComplete != null)
        {
            onComplete();
        }
    }, true, false, true);
}

/// <summary>
/// 読み込み済みリソースの取得
/// </summary>
protected virtual UnityEngine.Object Load(string path)
{
    // Returns null for any path that was not preloaded, so commands receive null rather than
    // starting a new load.
    if (!m_Resource.ContainsKey(path))
    {
        return null;
    }
    return m_Resource[path].asset;
}
#region BGM処理

/// <summary>
/// 自動送り開始
/// </summary>
public void StartAutoExec(float waitTime, bool isInputLock)
{
    // Any earlier run is stopped first. Nothing starts when the current command is already the
    // last one.
    StopAutoExec();

    // 最後の会話に来ていたら何もしない()
    if (m_Commands.Count - 1 == m_CommandIndex)
    {
        return;
    }

    m_AutoCoroutine = StartCoroutine(_AutoExec(waitTime, isInputLock));
}

public void StopAutoExec()
{
    // Stopping also clears m_IsAuto, so an input lock never outlives its routine.
    if (m_AutoCoroutine != null)
    {
        StopCoroutine(m_AutoCoroutine);
        m_AutoCoroutine = null;

        // 自動解除
        m_IsAuto = false;
    }
}

private System.Collections.IEnumerator _AutoExec(float waitTime, bool isInputLock)
{
    // In phase one the routine waits for the index to move past the command that started it.
    m_IsPreAutoLabelActive = true;
    m_IsAuto = isInputLock;
    SetActiveAuto(true);

    int prevCommandIndex = m_CommandIndex;
    while (prevCommandIndex == m_CommandIndex) // 次の会話に行くまで待つ
    {
        yield return null;
    }

    // 会話ボイスの終了を待つ
    {
        // In phase two it waits up to waitTime seconds on the new command. A change of index, for
        // example from a tap, ends the wait without pressing.
        bool isTimeup = false;
        int currentCommandIndex = m_CommandIndex;
        float time = 0f;
        while (true)
        {
            if (time >= waitTime)
            {
                isTimeup = true;
                break;
            }
            if (currentCommandIndex != m_CommandIndex)
            {
                // 音声の途中で入力があった可能性があるのでやめる
                break;
            }
            time += Time.deltaTime;
            yield return null;
        }

        // 自動送りフラグを消す
        m_IsAuto = false;
        m_IsPreAutoLabelActive = false;

        if(isTimeup)
        {
            // On timeout it presses once and presses again if the first press did not advance, for
            // example when the first press only completed the typing.
            bool isSkip = RequestNextCommand(false);

            if (!isSkip)
            {
                RequestNextCommand(false);
            }
        }
    }

    yield return null;

    // 全員の会話表示が終わるまで待つ
    while (true)
    {
        // In phase three it waits until the current command is a TALK or the script has ended,
        // before restoring the label.
        if (m_Commands == null || m_Commands.Count <= m_CommandIndex)
        {
            break;
        }
        if (m_Commands[m_CommandIndex].IsAuto)
        {
            break;
        }
        yield return null;
    }

    // Phase two has already cleared the flag, so the label is hidden here.
    SetActiveAuto(m_IsPreAutoLabelActive);
    m_AutoCoroutine = null;
}

public void SetActiveSkip(bool isActive)
{
    // Only the button's active state changes; InitExec turns it back on for every conversation.
    m_SkipButton.gameObject.SetActive(isActive);
}

private void SetActiveAuto(bool isActive)
{
    m_AutoLabel.gameObject.SetActive(isActive);
}

#endregion

/// <summary>
/// キャラ指定のテクスチャ変更とタイプ変更
/// </summary>
protected virtual void SetCharacterTexture(Target target, TalkCharaType charaType, Texture texture, bool isSlide)
{
    // Three independent switches let ALL and LR reach several slots. BOTTOM, FRONT and NONE set no
    // texture.
    switch (target)
    {
        case Target.L:
        case Target.ALL:
        case Target.LR:
            m_TextureL.mainTexture = texture;
            m_EmoItemL.SetPositionByCharaType(charaType);
            break;
    }
    switch (target)
    {
        case Target.C:
        case Target.ALL:
            m_TextureC.mainTexture = texture;
            m_EmoItemC.SetPositionByCharaType(charaType);
            break;
    }
    switch (target)
    {
        case Target.R:
        case Target.ALL:
        case Target.LR:
            m_TextureR.mainTexture = texture;
            m_EmoItemR.SetPositionByCharaType(charaType);
            break;
    }
}

protected virtual void OnAddTalkListItem(UI_TalkListItem talkItem)
{
    // New items are placed at the panel origin and appended as the newest entry.
    // UpdateTalkItemsAlignPos later positions the older ones.
    talkItem.gameObject.transform.parent = m_TalkList.transform;
    talkItem.gameObject.transform.localScale = Vector3.one;
    talkItem.gameObject.transform.localPosition = Vector3.zero;
    m_TalkListItems.Add(talkItem);
}

#region カットイン演出
/// <summary>
/// Each cutin prefab is instantiated once per path and reused by later cutins. Open clears the
/// dictionary.
/// </summary>
public GameObject GetCutinBase(string path)
{
    if (m_CutinDictionary.ContainsKey(path))
    {
        return m_CutinDictionary[path];
    }
    CreateCutinBase(path);
    return m_CutinDictionary[path];
}
private void CreateCutinBase(string path)
{
    // The path must have been preloaded, because Load returns null for anything else.
    var cutin = Instantiate(Load(path)) as GameObject;
    cutin.transform.parent = transform;
    cutin.transform.localPosition = Vector3.zero;
    m_CutinDictionary.Add(path, cutin);
}

#endregion

#region カットシーン演出

/// <summary>
/// BGのズーム座標を変更するメソッド
/// </summary>
private void ZoomBg(float time, float rate, Vector3 pos)
{
    // Any running zoom is finished first, so the new zoom starts from its end values. Scale 1 with
    // rate 1.5 and a move from (0,0) to (100,50) gives scale 1.25 at (50,25) halfway through.
    iTween.StopAndCompleteByName(gameObject, "ZoomBG");
    m_ZoomStartPos = new Vector3(m_TextureBG.transform.localPosition.x, m_TextureBG.transform.localPosition.y, m_TextureBG.transform.localPosition.z);
    m_ZoomStartSize = new Vector2(m_TextureBG.transform.localScale.x, m_TextureBG.transform.localScale.y);
    m_ZoomAdditivePos = pos - m_ZoomStartPos;
    m_ZoomAdditiveSize = new Vector2(rate - m_TextureBG.transform.localScale.x, rate - m_TextureBG.transform.localScale.y);

    if (time > 0)
    {
        // The update and complete callbacks are given as method names, which iTween invokes on
        // this object by message, so both methods must keep their names.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", time,
            "onupdate", "OnUpdateZoomBG",
            "oncomplete", "OnCompleteZoomBG"));
    }
    else
    {
        OnCompleteZoomBG();
    }
}

/// <summary>
/// BGズームのアップデート
/// </summary>
/// <param name="value"></param>
public void OnUpdateZoomBG(float value)
{
    // Scales x and y from the saved start and keeps z at 1. The position moves only on x and y.
    m_TextureBG.transform.localScale = new Vector3(m_ZoomStartSize.x + m_ZoomAdditiveSize.x * value, m_ZoomStartSize.y + m_ZoomAdditiveSize.y * value, 1f);
    m_TextureBG.transform.localPosition = m_ZoomStartPos + new Vector3(m_ZoomAdditivePos.x * value, m_ZoomAdditivePos.y * value, 0f);
}

/// <summary>
/// BGズームのコンプリート
/// </summary>
public void OnCompleteZoomBG()
{
    // Sets the exact end values so the final state does not depend on the last update.
    m_TextureBG.transform.localScale = new Vector3(m_ZoomStartSize.x + m_ZoomAdditiveSize.x, m_ZoomStartSize.y + m_ZoomAdditiveSize.y, 1f);
    m_TextureBG.transform.localPosition = m_ZoomStartPos + m_ZoomAdditivePos;
}

/// <summary>
/// 演出オブジェクトを挿し込む
/// </summary>
public void AddCutinList(GameObject obj)
{
    // Duplicates are ignored, so each object is destroyed once by ClearCutinList.
    if (!m_CutinList.Contains(obj))
    {
        m_CutinList.Add(obj);
    }
}

/// <summary>
/// 演出オブジェクトを外す
/// </summary>
public void RemoveCutinList(GameObject obj)
{
    if (m_CutinList.Contains(obj))
    {
        m_CutinList.Remove(obj);
    }
}

/// <summary>
/// 演出オブジェクトを削除する
/// </summary>
protected void ClearCutinList()
{
    // Destroys every tracked cutin object, including any still playing, then empties the list.
    if ((m_CutinList != null) && (m_CutinList.Count > 0))
    {
        for (int i = 0; i < m_CutinList.Count; ++i)
        {
            Destroy(m_CutinList[i]);
        }
        m_CutinList.Clear();
    }
}

/// <summary>
/// 会話リストを削除する
/// </summary>
public virtual void ClearTalkList()
{
    // Destroys every talk item object and empties the list, so the next line starts a new stack.
    foreach (var talkListItem in m_TalkListItems)
    {
        Destroy(talkListItem.gameObject);
    }
    m_TalkListItems.Clear();
}

/// <summary>
/// エフェクトオブジェクトを挿し込む
/// </summary>
public void AddEffectList(GameObject effect)
{
    m_EffectList.Add(effect);
}

/// <summary>
/// エフェクトオブジェクトを実際に削除する
/// </summary>
public void ClearEffectList()
{
    // Destroys every tracked effect, including those a timed coroutine would destroy later.
    for ( int i=0; i<m_EffectList.Count; ++i )
    {
        Destroy( m_EffectList[i] );
    }
    m_EffectList.Clear();
}

/// <summary>
/// エフェクトオブジェクトをリストから外す
/// </summary>
public void RemoveEffectList(GameObject obj)
{
    // Only stops tracking the object; destroying it is left to the caller.
    if (m_EffectList.Contains(obj))
    {
        m_EffectList.Remove(obj);
    }
}

/// <summary>
/// エフェクトオブジェクトを削除する
/// </summary>
public void RemoveEffectList(int effectId)
{
    // Finds the first effect whose name is the id text and destroys it. Other effects with the
    // same id are kept.
    GameObject eff = null;
    for (int i = 0; i < m_EffectList.Count; i++)
    {
        if (m_EffectList[i].name == effectId.ToString())
        {
            eff = m_EffectList[i];
            break;
        }
    }

    if (eff != null)
    {
        m_EffectList.Remove(eff);
        Destroy(eff);
    }
}

public void SetCharacterEmotionOffset(Target target, Vector3 offset)
{
    // Handled like SetCharacterTexture, with BOTTOM and ALL also reaching the optional bottom
    // marker.
    switch (target)
    {
        case Target.L:
        case Target.ALL:
        case Target.LR:
            m_EmoItemL.SetPositionByOffset(offset);
            break;
    }
    switch (target)
    {
        case Target.C:
        case Target.ALL:
            m_EmoItemC.SetPositionByOffset(offset);
            break;
    }
    switch (target)
    {
        case Target.R:
        case Target.ALL:
        case Target.LR:
            m_EmoItemR.SetPositionByOffset(offset);
            break;
    }
    if (target == Target.BOTTOM || target == Target.ALL)
    {
        if (m_EmoItemB != null)
        {
            m_EmoItemB.SetPositionByOffset(offset);
        }
    }

}

/// <summary>
/// ムービー再生
/// </summary>
public void PlayMovie(string movieName, Action onComplete)
{
    // ムービーのURLを作ります。
    String movieUrl = NetworkManager.IMG_HOST + "img/movie/a/" + movieName;

    // おいた場所で、ムービー再生方法が変わる
    String playUrl = movieName;
    // Either server-download flag switches playback from the bundled name to the server address.
    if (GlobalDataManager.I.IsDownloadMovieFromServer)
    {
        playUrl = movieUrl;
    }

	// ムービーの再生タイプ２が有効だった場合。
	if (GlobalDataManager.I.IsDownloadMovieFromServer2) {
		playUrl = movieUrl;
	}

	Handheld.PlayFullScreenMovie(playUrl,Color.black, FullScreenMovieControlMode.Full);

	// 終了コールバック
	if (onComplete != null)
	{
		// The callback runs right after the play call returns.
		onComplete();
	}
}

/// <summary>
/// キャラアウトしたにキャラだけテクスチャが残っているのを対応。
/// </summary>
/// <param name="target"></param>
protected virtual void OnCharaOut(Target target)
{
}

/// <summary>
/// Hook called once when IN or ACTFADEIN starts, before their tweens finish. OnCharaOut is the
/// matching hook, called from the completion of each OUT or ACTFADEOUT tween.
/// </summary>
public virtual void OnCharacterIn()
{
}

#endregion


#region private関数
/// <summary>
/// エフェクトをかける場合の、シェーダの差し替え
/// </summary>
/// <param name="effectType"></param>
private void SetImageEffect(Command_IMGEFF.EffectType effectType)
{
    // GRAYSCALE gives "Unlit/Transparent Colored (Image Effect - GRAYSCALE)". If that shader is
    // not found, characters fall back to the plain shader and the background to the masked one.
    var shaderName = effectType != Command_IMGEFF.EffectType.NONE
        ? "Unlit/Transparent Colored (Image Effect - " + effectType + ")"
        : "Unlit/Transparent Colored";
    var shader = Shader.Find(shaderName);
    if (shader == null)
    {
        shader = Shader.Find("Unlit/Transparent Colored");
    }

    Action<UIWidget, Shader> proc = (w, s) => {
        w.shader = s;
        // Also changes the live draw-call material, so the switch shows without waiting for the
        // widget to rebuild.
        if(w.drawCall != null && w.drawCall.dynamicMaterial != null) {
        	w.drawCall.dynamicMaterial.shader = s;
        }
    };
    proc(m_TextureL, shader);
    proc(m_TextureC, shader);
    proc(m_TextureR, shader);

    shaderName = effectType != Command_IMGEFF.EffectType.NONE
        ? "Unlit/Transparent Colored (Image Effect - " + effectType + ")"
        : "Unlit/Masked Colored";
    shader = Shader.Find(shaderName);
    if (shader == null)
    {
        shader = Shader.Find("Unlit/Masked Colored");
    }
    proc(m_TextureBG, shader);
	}
#endregion


	/// <summary>
	/// ALL returns L, R, C in that order, and unhandled targets give an empty array.
	/// ChangeCommandBase indexes its saved values by this order.
	/// </summary>
	private GameObject[] GetAdjustTargets(Target target) {
		var tgt = new List<GameObject>();
		switch(target) {
			case Target.L:
				tgt.Add(m_AdjustTextureL);
				break;
			case Target.R:
				tgt.Add(m_AdjustTextureR);
				break;
			case Target.C:
				tgt.Add(m_AdjustTextureC);
				break;
			case Target.LR:
				tgt.Add(m_AdjustTextureL);
				tgt.Add(m_AdjustTextureR);
				break;
			case Target.ALL:
				tgt.Add(m_AdjustTextureL);
				tgt.Add(m_AdjustTextureR);
				tgt.Add(m_AdjustTextureC);
				break;
		}
		return tgt.ToArray();
	}

	/// <summary>
	/// Same order as GetAdjustTargets. NONE, FRONT and BOTTOM give empty arrays, so a change
	/// command aimed at them touches nothing.
	/// </summary>
	private UITexture[] GetTargets(Target target) {
		var tgt = new List<UITexture>();
		switch(target) {
			case Target.L:
				tgt.Add(m_TextureL);
				break;
			case Target.R:
				tgt.Add(m_TextureR);
				break;
			case Target.C:
				tgt.Add(m_TextureC);
				break;
			case Target.LR:
				tgt.Add(m_TextureL);
				tgt.Add(m_TextureR);
				break;
			case Target.ALL:
				tgt.Add(m_TextureL);
				tgt.Add(m_TextureR);
				tgt.Add(m_TextureC);
				break;
		}
		return tgt.ToArray();
	}

}
