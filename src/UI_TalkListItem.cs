/*
 * Shows one talk bubble whose text is typed out line by line with NGUI labels and iTween. Setup
 * stores the speaker, target and message and picks the ear and name-ribbon sprites. StartTalk
 * scales the window in, and the tween's completion callback calls PrepareTalk and UpdateTalk to
 * type the first line. After each line, UpdateLineFeed grows the window and types the next line,
 * or OnCompleteTalk waits for a press; FinishTalk either skips to the full text or, once waiting,
 * ends the item. Each line is split on '\n' and parsed for colour tags and [base:reading] ruby,
 * and gets its own clone of the message label plus ruby label clones, all tracked so ResetMessage
 * can destroy them. Most tween callbacks check the State field first, so a callback arriving after
 * the state has moved on does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 会話UIリストアイテム.
/// </summary>
public class UI_TalkListItem : MonoBehaviour
{
    /// <summary>
    /// ルビ表示用の高さ.
    /// </summary>
	private const int RubyHeight = 15;

    /// <summary>
    /// ルビのフォントサイズ
    /// </summary>
    private const int RubyFontSize = 17;

    /// <summary>
    /// トゥイーン名：フェードイン.
    /// </summary>
	private const string TweenNameFadeIn = "FadeIn";

    /// <summary>
    /// トゥイーン名：メッセージの更新.
    /// </summary>
    private const string TweenNameUpdateText = "TextUpdate";

    /// <summary>
    /// トゥイーン名：ウィンドウのサイズ更新.
    /// </summary>
    private const string TweenNameUpdateSize = "TextSizeUpdate";

    /// <summary>
    /// トゥイーン名：ペタパタ時のアニメーション.
    /// </summary>
    private const string TweenScaleAnimationName = "ScaleAnimation";

    /// <summary>
    /// 内部ステート.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// 初期化.
        /// </summary>
        INIT,

        /// <summary>
        /// フェードイン.
        /// </summary>
        EASEIN,

        /// <summary>
        /// テキスト準備.
        /// </summary>
        PREPARED,

        /// <summary>
        /// 会話中.
        /// </summary>
        TALK,

        /// <summary>
        /// 改行.
        /// </summary>
        LINEFEED,

        /// <summary>
        /// 次へ送り待ち.
        /// </summary>
        WAITNEXT,

        /// <summary>
        /// 会話終了.
        /// </summary>
        FINAL,
    }

    /// <summary>
    /// Callbacks to the object that owns this item, set through the owner property; NotifyOnButton
    /// receives clicks forwarded from OnButton, and ResetAutoProcessTime is called when FinishTalk
    /// ends a waiting item.
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// OnButton通知.
        /// </summary>
        /// <param name="buttonObj"></param>
        void NotifyOnButton(GameObject buttonObj);

        /// <summary>
        /// 自動時間リセット.
        /// </summary>
        void ResetAutoProcessTime();
    }

    /// <summary>
    /// ウィンドウ背景画像.
    /// </summary>
    [SerializeField]
    public UISprite SpriteWindowBG;

    /// <summary>
    /// 発声者名背景画像.
    /// </summary>
    [SerializeField]
    public UISprite SpriteNameBG;

    /// <summary>
    /// ウィンドウ背景画像(Mask用).
    /// </summary>
    [SerializeField]
    public UISprite SpriteWindowBGMask;

    /// <summary>
    /// 発声者名.
    /// </summary>
    [SerializeField]
    public UILabel LabelName;

    /// <summary>
    /// メッセージ用.
    /// </summary>
    [SerializeField]
    public UILabel LabelMessage;

    /// <summary>
    /// Next-page indicator, hidden when the window opens and by SuppressPartsAction, shown by
    /// OnCompleteTalk once every line has been typed.
    /// </summary>
    [SerializeField]
    public UISprite SpriteNext;

    /// <summary>
    /// 右を向いている際に表示する耳のスプライト.
    /// </summary>
	[SerializeField]
    public UISprite TalkEarR;

    /// <summary>
    /// 正面を向いている際に表示する耳のスプライト.
    /// </summary>
	[SerializeField]
    public UISprite TalkEarC;

    /// <summary>
    /// 左を向いている際に表示する耳のスプライト.
    /// </summary>
	[SerializeField]
    public UISprite TalkEarL;

    /// <summary>
    /// 下を向いている際に表示する耳のスプライト.
    /// </summary>
    [SerializeField]
    public UISprite TalkEarB;

    /// <summary>
    /// LocalPositionの基準座標.
    /// </summary>
    public Vector3 AlignedLocalPosition;

    /// <summary>
    /// 会話の種類.
    /// </summary>
    [SerializeField]
    public UI_Talk.TalkType mTalkType;

    /// <summary>
    /// ウィンドウサイズ展開にかける最大時間.
    /// </summary>
	[SerializeField]
    public float mEaseDownTime;

    /// <summary>
    /// ウィンドウサイズ展開に適用するイージングの種類.
    /// </summary>
	[SerializeField]
    public iTween.EaseType mEaseDownType;

    /// <summary>
    /// ウィンドウ背景UIの振動クラス.
    /// </summary>
	[SerializeField]
    private UI_TalkShake ShakeWindow;

    /// <summary>
    /// 揺れのモード
    /// </summary>
    public UI_TalkShake.Mode ShakeMode;

    /// <summary>
    /// ボイスアイコン.
    /// </summary>
    [SerializeField]
    private GameObject m_IconVoice;

    /// <summary>
    /// 会話都合上、解除できない効果音を抑制する場合.
    /// </summary>
    public bool m_DoesSupressTalkSE = false;

    /// <summary>
    /// ターゲット.
    /// </summary>
    private UI_Talk.Target mTarget;

    /// <summary>
    /// 会話テキスト(for Log).
    /// </summary>
    private string mTextSrc;

    /// <summary>
    /// 会話テキスト展開用.
    /// </summary>
    private List<string> mTextEachLines;

    /// <summary>
    /// NameのLabelの初期カラー.
    /// </summary>
    private Color mLabelNameInitColor;

    /// <summary>
    /// テキストのラベルの初期カラー.
    /// </summary>
    private Color mLabelMessageInitColor;

    /// <summary>
    /// ログモードか判定するフラグ.
    /// </summary>
    public bool mIsLogMode = false;

    /// <summary>
    /// 会話中に耳のスプライトを表示するか判定するフラグ.
    /// </summary>
    public bool EnableTalkEar = true;

    /// <summary>
    /// 生成者.
    /// </summary>
    private IHandler m_owner;

    /// <summary>
    /// ステート.
    /// </summary>
    private State mState;

    /// <summary>
    /// ラベルリスト.
    /// </summary>
    private readonly List<UILabel> m_labels = new List<UILabel>();

    /// <summary>
    /// ルビ.
    /// </summary>
    private readonly Dictionary<int, List<UILabel>> m_rubyLabels = new Dictionary<int, List<UILabel>>();

    /// <summary>
    /// タグ.
    /// </summary>
    private string m_tags = string.Empty;

    /// <summary>
    /// メッセージ速度.
    /// </summary>
    [SerializeField]
    private float m_MessageSpeed = 30f;

    /// <summary>
    /// デフォルトのカラーコード.
    /// </summary>
    [SerializeField]
    private string m_ColorCdeDefault = "[FFFFFF]";

    /// <summary>
    /// 開いたときに鳴らすSE.
    /// </summary>
    [SerializeField]
    private SoundManager.SE OpenSE = SoundManager.SE.None;

    /// <summary>
    /// 会話の際の名前.
    /// </summary>
    private string mTalkName = string.Empty;

    /// <summary>
    /// 現在の行数.
    /// </summary>
    private int mCurrentLine = 1;

    /// <summary>
    /// ウィンドウの高さ.
    /// </summary>
    private int m_windowHeightDefault;

    /// <summary>
    /// サウンドのパス.
    /// </summary>
    public string mTalkVoice = string.Empty;

    /// <summary>
    /// 小声時のウィンドウ拡縮サイズ.
    /// </summary>
    [SerializeField]
    public float WhisperScalingSize = 1.1f;

    /// <summary>
    /// 小声時のウィンドウ拡縮時間.
    /// </summary>
    [SerializeField]
    public float WhisperScalingTime = 0.8f;

    /// <summary>
    /// 小声時のウィンドウ拡縮のイージング.
    /// </summary>
    [SerializeField]
    public iTween.EaseType WhisperScalingEaseType = iTween.EaseType.linear;

    /// <summary>
    /// 叫びの揺れ幅.
    /// </summary>
    [SerializeField]
    public float ShoutScalingMagnitude = 5f;

    /// <summary>
    /// ウィンドウ左右の吹き出し画像名.
    /// </summary>
    public string LIBON_NAME_LEFT = "pl_ribbon_1";

    /// <summary>
    /// ウィンドウ左右の吹き出し画像名.
    /// </summary>
    public string LIBON_NAME_RIGHT = "pl_ribbon_2";

    /// <summary>
    /// ウィンドウ下部の吹き出し画像名.
    /// </summary>
    public string LIBON_NAME_BOTTOM = string.Empty;

    /// <summary>
    /// ルビ振り用のRegex
    /// </summary>
    private readonly Regex mRegRuby = new Regex("\\[([^\\[\\]]*?):([^\\[\\]]*?)\\]");

    /// <summary>
    /// 音声アイコンが表示中かを判定するフラグ.
    /// </summary>
    public bool IsActiveVoiceIcon { get; set; }

    /// <summary>
    /// 開いたときになるSEを抑止するか.
    /// </summary>
    public bool IsSuppressOpenSE { get; set; }

    /// <summary>
    /// BGの高さを返す
    /// </summary>
    public int Height { get { return this.SpriteWindowBG.height + this.TalkEarL.height; } }

    /// <summary>
    /// オーナーをセットする。
    /// </summary>
    public IHandler owner { set { this.m_owner = value; } }

    /// <summary>
    /// 行にルビが含まれているかを返す
    /// </summary>
    /// <param name="lineIndex">対象の行数</param>
    /// <returns>ルビが含まれているか</returns>
    public bool HasRubyLine(int lineIndex)
    {
        // mTextEachLines must already hold this index; the regex searches the raw line, tags
        // included, for a [base:reading] pair.
        var line = this.mTextEachLines[lineIndex];
        return this.mRegRuby.IsMatch(line);
    }

    /// <summary>
    /// 指定した行数の高さを返す
    /// </summary>
    /// <param name="lineIndex">行数</param>
    public int GetLineHeight(int lineIndex)
    {
        // One text row is the font size plus vertical spacing, e.g. size 24 with spacing 6 gives
        // 30, and a row carrying ruby adds RubyHeight (15) for 45.
        var rubyHeight = this.LabelMessage.fontSize + this.LabelMessage.spacingY;

        // 存在しない行を確認しない
        if (this.mTextEachLines.Count <= lineIndex)
        {
            // An index past the last line counts as one plain row without ruby.
            return rubyHeight;
        }

        return this.HasRubyLine(lineIndex) ? rubyHeight + RubyHeight : rubyHeight;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    protected void Awake()
    {
        // Initial colours are captured once, so ClearMaskColor can restore them and ApplyMaskColor
        // always darkens from them rather than from an already darkened colour.
        if (LabelMessage != null)
        {
            mLabelMessageInitColor = LabelMessage.color;
        }

        if (LabelName != null)
        {
            mLabelNameInitColor = LabelName.color;
        }
    }

    /// <summary>
    /// 有効化処理.
    /// </summary>
	public void Activate()
    {
        SpriteWindowBG.gameObject.SetActive(true);
    }

    /// <summary>
    /// 破棄処理.
    /// </summary>
    public void Destruct()
    {
        // Stops the tweens on this object (typing and resizing) and on the window background
        // (fade-in, whisper and shout) before the object is destroyed.
        iTween.Stop(base.gameObject);
        iTween.Stop(SpriteWindowBG.gameObject);

        // Also hides the indicator and voice icon and resets the window's scale and shake.
        this.SuppressPartsAction();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// クリックイベントお知らせ.
    /// </summary>
    /// <param name="buttonObj"></param>
    protected void OnButton(GameObject buttonObj)
    {
        // オーナーへ通知
        if (!m_owner.IsNullComponent())
        {
            m_owner.NotifyOnButton(buttonObj);                  // 自動 次のオペレーションへ
        }

        // Outside log mode, or when there is no voice path, a click only notifies the owner; in
        // log mode the stored voice is stopped and started again from the beginning.
        if (!mIsLogMode || string.IsNullOrEmpty(mTalkVoice))
        {
            return;
        }

        // 再生中ならボイス終了
        Singleton<SoundManager>.I.StopVoice();

        // 再生
        Singleton<SoundManager>.I.PlayVoice(mTalkVoice);
    }

    /// <summary>
    /// メッセージ送り速度設定.
    /// </summary>
    /// <param name="speed"></param>
    public void SetMessageSpeed(float speed)
    {
        // Used as the iTween speed in UpdateTalk, so it counts typed characters per second; a line
        // already being typed keeps the speed its tween was created with.
        m_MessageSpeed = speed;
    }

    /// <summary>
    /// ウィンドウマスク色付け.
    /// </summary>
    public void ApplyMaskColor(int listIndex)
    {
        // The default mask is mid grey at full alpha; MONOLOGUE replaces it with black at half
        // alpha, which is applied only to the overlay mask sprite rather than to the window.
        Color maskColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        switch (mTalkType)
        {
            case UI_Talk.TalkType.MONOLOGUE:
                {
                    // ナレーション
                    maskColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
                }
                break;
        }

        switch (mTalkType)
        {
            case UI_Talk.TalkType.MONOLOGUE:
                {
                    // ナレーション
                    if (SpriteWindowBGMask != null)
                    {
                        SpriteWindowBGMask.color = maskColor;
                    }
                }
                break;

            // Every other talk type tints the window, name ribbon and ears grey and halves the
            // label colours; Unity multiplies colours per channel, so an initial white (1,1,1,1)
            // label becomes (0.5,0.5,0.5,1).
            default:
                {
                    if (SpriteWindowBG != null)
                    {
                        SpriteWindowBG.color = maskColor;
                    }

                    // 人の発声
                    if (SpriteNameBG != null)
                    {
                        SpriteNameBG.color = maskColor;
                    }

                    if (TalkEarL != null)
                    {
                        TalkEarL.color = maskColor;
                    }

                    if (TalkEarC != null)
                    {
                        TalkEarC.color = maskColor;
                    }

                    if (TalkEarR != null)
                    {
                        TalkEarR.color = maskColor;
                    }

                    if (TalkEarB != null)
                    {
                        TalkEarB.color = maskColor;
                    }

                    if (LabelName != null)
                    {
                        LabelName.color = mLabelNameInitColor * new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    }

                    if (LabelMessage != null)
                    {
                        LabelMessage.color = mLabelMessageInitColor * new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    }

                    // Line clones and ruby labels are darkened as well, all from the message
                    // label's initial colour.
                    foreach (var label in m_labels)
                    {
                        label.color = mLabelMessageInitColor * new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    }

                    foreach (var label in m_rubyLabels.SelectMany(rubys => rubys.Value))
                    {
                        label.color = mLabelMessageInitColor * new Color(0.5f, 0.5f, 0.5f, 1.0f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// ウィンドウマスク削除.
    /// </summary>
    public void ClearMaskColor()
    {
        // Reverses ApplyMaskColor: sprites go back to white, labels to the colours captured in
        // Awake, and the overlay mask becomes fully transparent.
        if (SpriteWindowBG != null)
        {
            SpriteWindowBG.color = Color.white;
        }

        if (SpriteNameBG != null)
        {
            SpriteNameBG.color = Color.white;
        }

        if (TalkEarL != null)
        {
            TalkEarL.color = Color.white;
        }

        if (TalkEarC != null)
        {
            TalkEarC.color = Color.white;
        }

        if (TalkEarR != null)
        {
            TalkEarR.color = Color.white;
        }

        if (TalkEarB != null)
        {
            TalkEarB.color = Color.white;
        }

        if (LabelName != null)
        {
			LabelName.color = mLabelNameInitColor;
        }

        if (LabelMessage != null)
        {
			LabelMessage.color = mLabelMessageInitColor;
        }

        foreach (var label in m_labels)
        {
            label.color = this.mLabelMessageInitColor;
        }

        foreach (var label in m_rubyLabels.SelectMany(rubys => rubys.Value))
        {
            label.color = this.mLabelMessageInitColor;
        }

        if (SpriteWindowBGMask != null)
        {
            SpriteWindowBGMask.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// ディフォルトサイズ計算.
    /// </summary>
    /// <param name="lineCount"></param>
    /// <returns></returns>
    public int GetMessageSize(int lineCount)
    {
        int windowSize = 0;

        for (int i = 0; i < lineCount; i++)
        {
            windowSize += this.GetLineHeight(i);
        }

        return windowSize;
    }

    /// <summary>
    /// リストのサイズ取得.
    /// </summary>
    /// <param name="lineCount"></param>
    /// <returns></returns>
    public int GetWindowSize(int lineCount = int.MaxValue)
    {
        // 初期化前に呼ばれた場合メッセージが無いので初期値を帰す
        if (mTextEachLines == null)
        {
            // Until PrepareTalk or ResetMessage fills the line list, the window keeps the
            // background height recorded in Setup.
            return m_windowHeightDefault;
        }

        // At least one and at most all lines are counted, so the default int.MaxValue means every
        // line.
        lineCount = Mathf.Clamp(lineCount, 1, mTextEachLines.Count);

        int windowSize = 0;

        for (int i = 0; i < lineCount; i++)
        {
            windowSize += this.GetLineHeight(i);
        }

        // A zero or negative sum falls back to the recorded default height.
        if (windowSize <= 0)
        {
            return m_windowHeightDefault;
        }

        // 初期サイズに1行分が含まれているので1行分引く
        int mesLabelHeight = LabelMessage.fontSize + LabelMessage.spacingY;
        // m_windowHeightDefault already fits one plain row, so one plain row is taken off: with a
        // default of 100, rows of 30 and ruby on the second line, three lines give 100 + (30 + 45
        // + 30) - 30 = 175.
        return m_windowHeightDefault + windowSize - mesLabelHeight;
    }

    /// <summary>
    /// ウィンドウのサイズ取得.
    /// </summary>
    /// <returns></returns>
    public int GetItemSize()
    {
        // Sized for one row more than the existing label clones; GetWindowSize clamps this to the
        // number of lines.
        int windowSize = this.GetWindowSize(this.m_labels.Count + 1);  // ラベル数 + 1行

        // NORMAL and STRONG reserve the centre ear sprite's height below the window; every other
        // type reserves a fixed 30.
        int talkEarHeight =
            this.mTalkType == global::UI_Talk.TalkType.NORMAL ||
            this.mTalkType == global::UI_Talk.TalkType.STRONG ? this.TalkEarC.height : 30;

        int spaceMargin = 5;

        return windowSize + talkEarHeight + spaceMargin;
    }

    /// <summary>
    /// 会話の設定(外から会話の種類を持ってきて準備,appendでの更新用).
    /// </summary>
    /// <param name="item"></param>
    public void Setup(UI_TalkListItem item)
    {
        // Runs Setup again with another item's speaker, target and stored source text; that text
        // already carries the default colour prefix, and Setup adds it once more.
        this.Setup(item.mTalkName, item.mTarget, item.mTextSrc);
    }

	/// <summary>
	/// 会話の設定(独立した関数として表示：append等では使用しない).
	/// </summary>
	/// <param name="talkName"></param>
	/// <param name="talkTarget"></param>
	/// <param name="message"></param>
	public void Setup(string talkName, UI_Talk.Target talkTarget, string message)
	{
        //最初は非表示状態でいる
		mState = State.INIT;

        // Destroys any line and ruby clones left from a previous message.
        ResetMessage();

        //最初のウィンドウサイズで初期化
        m_windowHeightDefault = SpriteWindowBG.height;

        // Every "[FFFFFF]" in the message is replaced by the default colour code, and the code is
        // also put in front, so the first line always starts with a colour tag; with the default
        // value, "Hi" becomes "[FFFFFF]Hi".
        mTextSrc = m_ColorCdeDefault + message.Replace("[FFFFFF]", m_ColorCdeDefault);

        mTalkName = talkName;
        mTarget = talkTarget;

        LabelName.text = mTalkName ?? string.Empty;

        // IsActiveVoiceIcon has to be set before Setup for the icon to match.
        this.m_IconVoice.gameObject.SetActive(this.IsActiveVoiceIcon);

        // 通常発言、小さい声、大きい声ならば耳をつける
		if (mTalkType == UI_Talk.TalkType.NORMAL || 
            mTalkType == UI_Talk.TalkType.STRONG ||
            mTalkType == UI_Talk.TalkType.WHISPER)
		{

			// ナレーションの場合は耳をつけない
			if (TalkEarL != null)
			{
				// LR shows both the left and right ears, C only the centre ear, BOTTOM only the
				// bottom ear; for other talk types the ears stay as they were.
				TalkEarL.gameObject.SetActive(mTarget == UI_Talk.Target.L || mTarget == UI_Talk.Target.LR);
			}

			if (TalkEarC != null)
			{
                TalkEarC.gameObject.SetActive(mTarget == UI_Talk.Target.C);
            }

            if (this.TalkEarR != null)
            {
                this.TalkEarR.gameObject.SetActive(mTarget == UI_Talk.Target.R || mTarget == UI_Talk.Target.LR);
            }

            if (this.TalkEarB != null)
            {
                this.TalkEarB.gameObject.SetActive(mTarget == UI_Talk.Target.BOTTOM);
            }
		}

        //耳を使わない場合はすべて非表示にする
        if (!EnableTalkEar)
        {
            // When EnableTalkEar is false, every ear is hidden even after the target has chosen
            // one.
            DeactiveAllTalkEars();
        }

        // 名前設定
		if (mTalkType == UI_Talk.TalkType.NORMAL || 
            mTalkType == UI_Talk.TalkType.STRONG || 
            mTalkType == UI_Talk.TalkType.WHISPER)
		{
            // BOTTOM uses LIBON_NAME_BOTTOM, L and C use LIBON_NAME_LEFT, and every other target,
            // R and LR included, uses LIBON_NAME_RIGHT.
            if (mTarget == UI_Talk.Target.BOTTOM)
            {
                SpriteNameBG.spriteName = LIBON_NAME_BOTTOM;
            }
            else
            {
                SpriteNameBG.spriteName = (mTarget == UI_Talk.Target.L || mTarget == UI_Talk.Target.C) ? LIBON_NAME_LEFT : LIBON_NAME_RIGHT;
            }

			SpriteNameBG.gameObject.SetActive(true);

            int adjustlength = 6;

            // Names of up to six characters are centred; each character beyond six widens the
            // ribbon by one font size, e.g. nine characters at size 20 add 60 to its width.
            if (mTalkName == null || mTalkName.Length <= adjustlength)
            {
                LabelName.pivot = UIWidget.Pivot.Center;
            }
            else if (mTalkName.Length > adjustlength)
            {
                int nameLength = (mTalkName.Length - adjustlength) * LabelName.fontSize;
                SpriteNameBG.width += nameLength;
            }
		}

        // ウィンドウ背景は開始時に表示する
        SpriteWindowBG.gameObject.SetActive(false);
	}

    /// <summary>
    /// トーク開始.
    /// </summary>
	public void StartTalk(System.Action onUpdateSize)
    {
        // EASEIN marks the fade; the completion callback starts typing only if the state is still
        // EASEIN when the scale tween ends.
        mState = State.EASEIN;

        // onUpdateSize is called once here and again from each UpdateLineFeed.
        onUpdateSize();

        // イーズイン終了後に再生
        var onComplete = new System.Action(() =>
        {
            // サイズを戻す
            this.SpriteWindowBG.gameObject.transform.localScale = Vector3.one;

            // 通常発言、小さい声、大きい声ならば耳をつける
            if (this.mTalkType == UI_Talk.TalkType.NORMAL ||
                this.mTalkType == UI_Talk.TalkType.STRONG ||
                this.mTalkType == UI_Talk.TalkType.WHISPER)
            {

                // ナレーションの場合は耳をつけない
                if (TalkEarL != null)
                {
                    // When the window has fully grown, the ear and name-ribbon choice made in
                    // Setup is applied again.
                    TalkEarL.gameObject.SetActive(mTarget == UI_Talk.Target.L || mTarget == UI_Talk.Target.LR);
                }

                if (TalkEarC != null)
                {
                    TalkEarC.gameObject.SetActive(mTarget == UI_Talk.Target.C);
                }

                if (TalkEarR != null)
                {
                    TalkEarR.gameObject.SetActive(mTarget == UI_Talk.Target.R || mTarget == UI_Talk.Target.LR);
                }

                if (TalkEarB != null)
                {
                    TalkEarB.gameObject.SetActive(mTarget == UI_Talk.Target.BOTTOM);
                }

                this.SpriteNameBG.gameObject.SetActive(true);
            }

            //耳を使わない場合はすべて非表示にする
            if (!EnableTalkEar)
            {
                this.DeactiveAllTalkEars();
            }

            //振動
            this.ShakeWindow.SetShakeMode(this.ShakeMode, UI_TalkShake.ResetMode.ZERO);

            // If FinishTalk or ShowImmediate has already moved the state on, the ears and shake
            // above are still applied but typing does not start again.
            if (mState != State.EASEIN)
            {
                return;
            }

            // Starts the looping shout or whisper effect before typing begins.
            this.StartScaleAnimation();

            // PrepareTalk splits the text and sizes the window for one line, then UpdateTalk
            // starts typing line one.
            this.PrepareTalk();
            this.UpdateTalk(onUpdateSize);
            return;
        });

        // 設定されていれば再生
        if (this.OpenSE != SoundManager.SE.None && !this.IsSuppressOpenSE)
        {
            // The open SE plays only when one is configured and IsSuppressOpenSE is false.
            Singleton<SoundManager>.I.Play(this.OpenSE);
        }

        // フェードイン開始
        SpriteWindowBG.gameObject.SetActive(true);
        SpriteNext.gameObject.SetActive(false);

        // 演出適用
        SpriteWindowBG.transform.localScale = new Vector3(0.01f, 0.01f, 0f);
        // The window starts at 1% scale with a z of zero and grows to full scale over
        // mEaseDownTime; the onComplete callback above runs when the tween finishes.
        iTween.ScaleTo(SpriteWindowBG.gameObject, iTween.Hash(
                  "name", TweenNameFadeIn,
                  "scale", Vector3.one,
                  "islocal", true,
                  "time", mEaseDownTime,
                  "easetype", mEaseDownType,
                  "oncomplete", onComplete));
    }

    /// <summary>
    /// 普通の会話終了.
    /// </summary>
    public bool FinishTalk(System.Action onSkipMoveDown)
    {
        // 終了処理
        if (mState == State.WAITNEXT || mState == State.FINAL)
        {
            // Second press: once everything is shown, the item is finalised and returns true to
            // report the talk as over; calling again in FINAL does the same.
            this.SuppressPartsAction();
            mState = State.FINAL;

            if (!this.m_owner.IsNullComponent())
            {
                this.m_owner.ResetAutoProcessTime();                // 自動 次のオペレーションへ
            }

            // ナレーションだったら削除
            if (mTalkType == UI_Talk.TalkType.PROLOGUE)
            {
                // A PROLOGUE item also destroys its text labels when it ends.
                this.ResetMessage();
            }

            return true;
        }

        // モーション完了
        iTween.Pause(base.gameObject);
        // Otherwise the press is a skip, and the tweens on this object (typing and resizing) are
        // halted first.
        iTween.Stop(base.gameObject);

        if (mState == State.INIT || mState == State.EASEIN)
        {
            // フェードインの暗転から復帰
            iTween.StopAndCompleteByName(SpriteWindowBG.gameObject, TweenNameFadeIn);
            // A press during the fade finishes the named fade tween and treats the item as
            // talking, so the next block shows all the text at once.
            mState = State.TALK;
        }

        // すべて表示
        if (mState == State.LINEFEED || mState == State.TALK)
        {
            // From TALK or LINEFEED the item jumps to the end: both tweens stop, ResetMessage
            // rebuilds every line in full from the source, and the window is sized for all lines.
            mState = State.WAITNEXT;

            // 更新系のトゥイーン停止
            iTween.StopByName(base.gameObject, TweenNameUpdateSize);
            iTween.StopByName(base.gameObject, TweenNameUpdateText);
            this.ResetMessage(this.mTextSrc);
            // mCurrentLine becomes the number of label clones, which is the number of lines.
            this.mCurrentLine = this.m_labels.Count;
            this.SpriteWindowBG.height = this.GetWindowSize(int.MaxValue);
            this.OnCompleteTalk();

            // onSkipMoveDown is called only on this skip path.
            onSkipMoveDown();
        }

        // False means the talk is not over yet; a PREPARED state passes through both branches with
        // only its tweens stopped.
        return false;
    }

    /// <summary>
    /// 会話テキスト展開.
    /// </summary>
    private void PrepareTalk()
    {
        // Splits the prefixed source on '\n' only; mCurrentLine is 1-based, so 1 selects the first
        // line.
        mState = State.PREPARED;

        // 行数
        mTextEachLines = this.mTextSrc.Split(new[] { '\n' }).ToList();

        // 1行目展開
        mCurrentLine = 1;

        // 高さ更新
        SpriteWindowBG.height = GetWindowSize(1);
    }

    /// <summary>
    /// 会話の種類毎ステート更新.
    /// </summary>
    private void UpdateTalk(System.Action onUpdateSize)
    {
        // Runs only from PREPARED (first line) or LINEFEED (after the window grew), so a late call
        // after a skip does nothing.
        if (mState != State.PREPARED && mState != State.LINEFEED)
        {
            return;
        }

        // 入っていたらはみ出し
        if (mCurrentLine > mTextEachLines.Count)
        {
            // Once mCurrentLine is past the last line, there is nothing left to type.
            return;
        }

        this.mState = State.TALK;

        // Converts the 1-based line counter to an index clamped into the line list.
        var lineIndex = Mathf.Clamp(this.mCurrentLine - 1, 0, this.mTextEachLines.Count - 1);
        // Reuses this line's clone if it exists; otherwise AddLabel appends one, which in the
        // normal flow gets exactly this index.
        var label = this.m_labels.Count > lineIndex ? this.m_labels[lineIndex] : this.AddLabel();
        var message = this.mTextEachLines[lineIndex];
        // Label text length at the last typing SE, used to space the sounds out.
        var lastSoundLenght = 0;

        string plainText;
        List<KeyValuePair<string, int>> colorIndex;
        List<KeyValuePair<Match, int>> rubyIndex;
        // Produces the plain text to type, the tags to reinsert at their plain positions, and the
        // ruby matches with their start positions.
        this.ProcessText(message, out plainText, out colorIndex, out rubyIndex);

        // val runs from 0 to the plain length, and (int)val plain characters are shown with their
        // tags and with any ruby whose centre has been passed.
        var onUpdate = new Action<float>(val =>
        {
            if (this.mState != State.TALK)
            {
                return;
            }

            this.UpdateLabel(plainText, lineIndex, (int)val, colorIndex, rubyIndex);

            if (this.m_DoesSupressTalkSE)
            {
                return;
            }

            // 最後にSEが鳴った時と比べて文字数が3つより多く増えていたら鳴らす
            int diff_str = label.text.Length - lastSoundLenght;
            // The typing SE plays when the label text, tags included, has grown by more than three
            // characters since the last sound: lengths 0 then 4 play once and move the mark to 4.
            if (diff_str > 3)
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.text);
                lastSoundLenght = label.text.Length;
            }
        });

        var onComplete = new Action(() =>
        {
            if (this.mCurrentLine < this.mTextEachLines.Count)
            {
                this.UpdateLineFeed(onUpdateSize);
            }
            else
            {
                this.OnCompleteTalk();
            }
        });

        // 以前のトゥイーンを止める.
        iTween.StopByName(base.gameObject, TweenNameUpdateText);
        // The previous typing tween is stopped by name first. With a speed instead of a time,
        // iTween derives the duration from the distance, so a 30-character line at speed 30 takes
        // about one second.
        iTween.ValueTo(base.gameObject, iTween.Hash(
            "name", TweenNameUpdateText,
            "from", 0,
            "to", plainText.Length,
            "speed", this.m_MessageSpeed,
            "onupdate", onUpdate,
            "oncomplete", onComplete));
    }

    /// <summary>
    /// テキスト用にコードを整形する
    /// </summary>
    /// <param name="line">変換対象の文字列</param>
    /// <param name="plainText">カラーコード・ルビを含まないテキスト</param>
    /// <param name="colorIndex">カラーコード等のタグと、それを挿入するプレーンテキスト上の位置</param>
    /// <param name="rubyIndex">ルビのマッチと、ルビを振るプレーンテキスト上の位置</param>
    private void ProcessText(string line, out string plainText, out List<KeyValuePair<string, int>> colorIndex, out List<KeyValuePair<Match, int>> rubyIndex)
    {
        // Ruby matches are found once over the whole line and picked later by their start index.
        var rubyMatches = this.mRegRuby.Matches(line).Cast<Match>().ToList();
        rubyIndex = new List<KeyValuePair<Match, int>>();
        colorIndex = new List<KeyValuePair<string, int>>();
        var sb = new StringBuilder();

        // Each pass consumes one NGUI symbol, one whole ruby pair or one character of the raw
        // line.
        for (var textIndex = 0; textIndex < line.Length;)
        {
            var nowIndex = textIndex;
            var subscriptOrdinalText = 0;
            var attrEffectEncodingStyle = false;
            var attrEffectMono = false;
            var attrEffectOutline = false;
            var attrEffectShadow = false;
            var symbol = NGUIText.ParseSymbol(line, ref textIndex, null, false, ref subscriptOrdinalText, ref attrEffectEncodingStyle, ref attrEffectMono,
                ref attrEffectOutline, ref attrEffectShadow);
            // A recognised tag is left out of the plain text and stored with the plain position it
            // comes before; in "[FFFFFF]ab" the tag is recorded at 0.
            if (symbol)
            {
                var code = line.Substring(nowIndex, textIndex - nowIndex);
                colorIndex.Add(new KeyValuePair<string, int>(code, sb.Length));
            }
            else
            {
                // ルビが始まっている場所であればルビを適用する
                var rubyMatch = rubyMatches.FirstOrDefault(rr => rr.Index == textIndex);
                // When ParseSymbol does not take the bracket and a ruby match starts here, only
                // the base text is added, recorded at its start: "ab[XY:z]c" gives "abXYc" with a
                // ruby at 2. The index then jumps past the closing bracket.
                if (rubyMatch != null)
                {
                    rubyIndex.Add(new KeyValuePair<Match, int>(rubyMatch, sb.Length));
                    sb.Append(rubyMatch.Groups[1]);
                    textIndex = rubyMatch.Index + rubyMatch.Length;
                }
                else
                {
                    sb.Append(line[textIndex]);
                    textIndex++;
                }
            }
        }

        plainText = sb.ToString();
    }

    /// <summary>
    /// 会話テキストの更新(1行ずつ順次行う).
    /// </summary>
    private void UpdateLabel(string plainText, int line, int length, List<KeyValuePair<string, int>> colorIndex, List<KeyValuePair<Match, int>> rubyIndex)
    {
        // For each ruby reached, tagStack stores the text built so far; GetNGUITags later reads
        // from it the colours in effect at that ruby.
        var tagStack = new List<string>();

        var sb = new StringBuilder();
        // Only the first length plain characters are written, each with the tags recorded at its
        // position placed in front of it.
        for (var i = 0; i < length; i++)
        {
            foreach (var color in colorIndex)
            {
                if (color.Value == i)
                {
                    sb.Append(color.Key);
                }
            }

            foreach (var ruby in rubyIndex)
            {
                if (ruby.Value == i)
                {
                    tagStack.Add(sb.ToString());
                }
            }

            sb.Append(plainText[i]);
        }

        // Tags after the last character are written only once the whole line is shown.
        if (length >= plainText.Length)
        {
            foreach (var color in colorIndex)
            {
                if (color.Value == plainText.Length)
                {
                    sb.Append(color.Key);
                }
            }
        }

        var label = this.m_labels[line];
        // m_tags holds the tags still open at the end of the previous line, so colours carry
        // across line breaks.
        label.text = this.m_tags + sb;

        List<UILabel> rubyLabels;
        // Ruby labels are kept per line index so that each ruby is created only once.
        if (!this.m_rubyLabels.TryGetValue(line, out rubyLabels))
        {
            // 行ごとのルビラベルのリストを用意する
            rubyLabels = new List<UILabel>();
            this.m_rubyLabels.Add(line, rubyLabels);
        }

        for (var j = 0; j < rubyIndex.Count; j++)
        {
            var rubyset = rubyIndex[j];
            // Rubies that already have a label are skipped; rubyLabels grows in rubyIndex order,
            // so its count equals the number already placed.
            if (j < rubyLabels.Count)
            {
                continue;
            }

            // The ruby is centred over its base: a start of 2 with a two-character base gives 3.0,
            // so it appears only once at least four characters are shown.
            var i = rubyset.Value + rubyset.Key.Groups[1].Length / 2.0f;
            if (i >= length)
            {
                continue;
            }

            // Only the colours are carried into the ruby label, placed in front of the reading
            // text.
            var tags = GetNGUITags(this.m_tags + tagStack[j], true);
            var message = tags + rubyset.Key.Groups[2];

            var rubyLabel = this.AddRuby(line, i, message);
            rubyLabels.Add(rubyLabel);
        }
    }

    /// <summary>
    /// 行送り.
    /// </summary>
    private void UpdateLineFeed(System.Action onUpdateSize)
    {
        // Only a line that has just finished typing can feed to the next one.
        if (this.mState != State.TALK)
        {
            return;
        }

        this.mState = State.LINEFEED;

        // The new line is counted before the size callback and target height are computed.
        this.mCurrentLine++;

        onUpdateSize();

        // 行送り完了後に次の行を表示する
        var onComplete = new Action(() =>
        {
            // The next line is typed only after the window has finished growing.
            this.UpdateTalk(onUpdateSize);
        });

        var onUpdate = new Action<float>(val =>
        {
            if (this.mState != State.LINEFEED)
            {
                return;
            }

            // Ignored once a skip has moved the state away from LINEFEED.
            this.SpriteWindowBG.height = (int)val;
        });

        var fromValue = this.SpriteWindowBG.height;
        // The target fits all lines shown so far plus the new one; going from one to two plain
        // 30-pixel rows adds 30 to the height.
        var toValue = this.GetWindowSize(this.mCurrentLine);

        iTween.ValueTo(base.gameObject, iTween.Hash(
            "name", TweenNameUpdateSize,
            "from", fromValue,
            "to", toValue,
            "time", mEaseDownTime,
            "easetype", mEaseDownType,
            "onupdate", onUpdate,
            "oncomplete", onComplete));
    }

    /// <summary>
    /// 更新完了.
    /// </summary>
    private void OnCompleteTalk()
    {
        // WAITNEXT is what FinishTalk and IsWaitForNext test for as the waiting state.
        this.mState = State.WAITNEXT;
        this.SpriteNext.gameObject.SetActive(true);
    }

    /// <summary>
    /// ウィンドウの揺れ・拡縮アニメーション.
    /// </summary>
    private void StartScaleAnimation()
    {
        // SHOUT loops a position shake of ShoutScalingMagnitude on every axis, WHISPER ping-pongs
        // the scale to WhisperScalingSize, and other types get no effect; both effects share one
        // tween name, so SuppressPartsAction can stop either.
        if (this.mTalkType == UI_Talk.TalkType.SHOUT)
        {
            // Shout
            iTween.StopByName(SpriteWindowBG.gameObject, TweenScaleAnimationName);
            iTween.ShakePosition(SpriteWindowBG.gameObject, iTween.Hash("name", TweenScaleAnimationName,
                "amount", Vector3.one * ShoutScalingMagnitude,
                "islocal", true,
                "looptype", iTween.LoopType.loop));
        }
        else if (this.mTalkType == UI_Talk.TalkType.WHISPER)
        {
            // Whisper
            iTween.StopByName(SpriteWindowBG.gameObject, TweenScaleAnimationName);
            iTween.ScaleTo(SpriteWindowBG.gameObject, iTween.Hash("name", TweenScaleAnimationName,
                "scale", Vector3.one * WhisperScalingSize,
                "time", WhisperScalingTime,
                "islocal", true,
                "easetype", WhisperScalingEaseType,
                "looptype", iTween.LoopType.pingPong));
        }
    }

    /// <summary>
    /// 発声中動作停止.
    /// </summary>
    private void SuppressPartsAction()
    {
        // Hides the indicator and voice icon, stops the shout or whisper tween, restores full
        // scale and sets the shake back to NONE.
        this.SpriteNext.gameObject.SetActive(false);
        this.m_IconVoice.gameObject.SetActive(false);
        iTween.StopByName(SpriteWindowBG.gameObject, TweenScaleAnimationName);
        SpriteWindowBG.gameObject.transform.localScale = Vector3.one;
        ShakeWindow.SetShakeMode(UI_TalkShake.Mode.NONE, UI_TalkShake.ResetMode.ZERO);
    }

    /// <summary>
    /// 即時表示.
    /// </summary>
    public void ShowImmediate()
    {
        // リストを表示させる
        Activate();
        // LINEFEED makes FinishTalk take its skip branch, which rebuilds all lines from mTextSrc,
        // so Setup must have run before this.
        mState = State.LINEFEED;

        // 会話の表示終了
        FinishTalk(() => { });
        // After the full text is shown, the next indicator and every ear are hidden again.
        this.SpriteNext.gameObject.SetActive(false);
        this.DeactiveAllTalkEars();
    }

    /// <summary>
    /// ログ対応.
    /// </summary>
    public void SetupLogMode()
    {
        // In log mode, clicks replay mTalkVoice, and the icon is shown only when a voice path is
        // set.
        mIsLogMode = true;

        // ボイスが存在する場合。
        m_IconVoice.SetActive(!string.IsNullOrEmpty(mTalkVoice));
    }

    /// <summary>
    /// NEXT待ちかを判定する.
    /// </summary>
    /// <returns>WAITNEXTであればtrue、それ以外はfalse</returns>
    public bool IsWaitForNext()
    {
        // True only after every line has been typed, or after a skip.
        return this.mState == State.WAITNEXT;
    }

    /// <summary>
    /// 表示を消す
    /// </summary>
    /// <param name="message"></param>
    public void ResetMessage(string message = null)
    {
        // The template LabelMessage is only cleared, never destroyed; the clones made by AddLabel
        // and AddRuby are destroyed.
        LabelMessage.text = string.Empty;

        foreach (var label in m_labels)
        {
            Destroy(label.gameObject);
        }

        m_labels.Clear();

        foreach (var ruby in this.m_rubyLabels.SelectMany(rl => rl.Value))
        {
            Destroy(ruby.gameObject);
        }

        this.m_rubyLabels.Clear();

        // A null or empty message stops after clearing.
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        // Each line gets a clone and is drawn at full length straight away, rubies included; the
        // line list is filled first because AddLabel checks the new line for ruby.
        this.mTextEachLines = message.Split(new[] { '\n' }).ToList();
        for (var i = 0; i < this.mTextEachLines.Count; i++)
        {
            this.AddLabel();

            var line = this.mTextEachLines[i];
            string plainText;
            List<KeyValuePair<Match, int>> rubyIndex;
            List<KeyValuePair<string, int>> colorIndex;
            this.ProcessText(line, out plainText, out colorIndex, out rubyIndex);
            this.UpdateLabel(plainText, i, plainText.Length, colorIndex, rubyIndex);
        }
    }

    /// <summary>
    /// LabelMessageを複製し新しく行を追加する
    /// </summary>
    /// <returns>追加したUILabel</returns>
    private UILabel AddLabel()
    {
        // The template is cloned under the same parent, keeping its local transform values.
        var item = (GameObject)Instantiate(LabelMessage.gameObject);
        item.transform.SetParent(LabelMessage.transform.parent, false);
        var labelIndex = this.m_labels.Count;
        // The offset is the sum of the earlier rows plus RubyHeight if this line has ruby; a third
        // line with ruby under two plain 30-pixel rows sits 75 below the template.
        var height = this.GetMessageSize(labelIndex) + (this.HasRubyLine(labelIndex) ? RubyHeight : 0);
        var pos = this.LabelMessage.transform.localPosition + new Vector3(0, -height, 0);
        item.transform.localPosition = pos;

        UILabel label = item.GetComponent<UILabel>();

        // From the second line on, the new label starts with the tags still open at the end of the
        // previous label, and m_tags is updated for UpdateLabel.
        if (this.m_labels.Count > 0)
        {
            var labelText = this.m_labels.Last().text;
            var tags = GetNGUITags(labelText);
            label.text = tags;
            this.m_tags = tags;
        }

        this.m_labels.Add(label);

        return label;
    }

    /// <summary>
    /// ルビを記載行に貼り付ける
    /// </summary>
    /// <param name="line"></param>
    /// <param name="index"></param>
    /// <param name="rubyMessage"></param>
    private UILabel AddRuby(int line, float index, string rubyMessage)
    {
        var item = (GameObject)Instantiate(LabelMessage.gameObject);
        item.transform.SetParent(LabelMessage.transform.parent, false);
        var label1 = this.m_labels[line];
        // Loads the line label's font settings into NGUIText so that the glyph widths below match
        // it.
        label1.UpdateNGUIText();
        
        // ルビの位置を計算するためにオフセットを計算する
        float sumWidth = 0;
        int prev = 0;
        int i = 0;
        int imax = 0;
        // Adds the widths of the first (int)index visible glyphs, skipping tags and kerning each
        // glyph against the one before it.
        while (i < label1.text.Length && imax < (int)index)
        {
            int subindex = 0;
            bool bold = false;
            bool italic = false;
            bool underline = false;
            bool strike = false;
            if (NGUIText.ParseSymbol(label1.text, ref i, null, false, ref subindex, ref bold, ref italic, ref underline, ref strike))
            {
                continue;
            }

            var current = label1.text[i];
            sumWidth += NGUIText.GetGlyphWidth(current, prev);
            prev = current;
            ++i;
            ++imax;
        }

        // A fractional index adds that share of the next visible glyph: 3.5 adds the widths of the
        // first three glyphs plus half the fourth.
        if ((int)index < index)
        {
            int subindex = 0;
            bool bold = false;
            bool italic = false;
            bool underline = false;
            bool strike = false;
            while (i < label1.text.Length && NGUIText.ParseSymbol(label1.text, ref i, null, false, ref subindex, ref bold, ref italic, ref underline, ref strike))
            {
            }

            if (i < label1.text.Length)
            {
                var c = label1.text[i];
                var xAdvance = NGUIText.GetGlyphWidth(c, prev);
                sumWidth += xAdvance * (index - (int) index);
            }
        }

        // The ruby is placed 15 units plus half the line spacing above its line.
        item.transform.localPosition = new Vector3(
            label1.transform.localPosition.x + sumWidth,
            label1.transform.localPosition.y + 15f + LabelMessage.spacingY / 2f,
            0f);

        var label = item.GetComponent<UILabel>();
        // After the smaller font and the text are set, printedSize gives the ruby's width, and the
        // label is shifted left by half of it to centre on the point.
        label.fontSize = RubyFontSize;
        label.text = rubyMessage;

        // 表示位置調整
        item.transform.localPosition -= new Vector3(label.printedSize.x / 2, 0, 0);

        return label;
    }

    /// <summary>
    /// すべての耳スプライトを消す.
    /// </summary>
    private void DeactiveAllTalkEars()
    {
        // Null ear references are skipped.
        if (this.TalkEarR != null)
        {
            this.TalkEarR.gameObject.SetActive(false);
        }

        if (this.TalkEarC != null)
        {
            this.TalkEarC.gameObject.SetActive(false);
        }

        if (this.TalkEarL != null)
        {
            this.TalkEarL.gameObject.SetActive(false);
        }

        if (this.TalkEarB != null)
        {
            this.TalkEarB.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// NGUIで使用できるタグを返す
    /// </summary>
    /// <param name="message">解析する文字列</param>
    /// <param name="onlyColor">色のみ返すか</param>
    /// <returns></returns>
    private static string GetNGUITags(string message, bool onlyColor = false)
    {
        // The white entry is a base, so index 0 is never output. ParseSymbol pushes a colour for
        // each colour tag and pops one on [-], so "[FF0000]a[00FF00]b[-]c" leaves only red,
        // returned as one colour tag.
        BetterList<Color> colors = new BetterList<Color>();
        colors.Add(Color.white);
        int subscriptOrdinalText = 0;
        var attrEffectEncodedStyle = false;
        var attrEffectMono = false;
        var attrEffectOutline = false;
        var attrEffectShadow = false;
        for (int i = 0; i < message.Length;)
        {
            if (NGUIText.ParseSymbol(message, ref i, colors, false, ref subscriptOrdinalText, ref attrEffectEncodedStyle, ref attrEffectMono, ref attrEffectOutline, ref attrEffectShadow))
            {
                continue;
            }

            ++i;
        }

        string messageTags = string.Empty; ;

        for (int i = 1; i < colors.size; ++i)
        {
            messageTags += "[" + NGUIText.EncodeColor(colors[i]) + "]";
        }

        // Ruby labels ask for colours only.
        if (onlyColor)
        {
            return messageTags;
        }

        // The other values are turned into tags: 1 and 2 become [sub] and [sup], and the four
        // flags become [b], [i], [u] and [s] in the order they are passed to ParseSymbol.
        if (subscriptOrdinalText == 1)
        {
            messageTags += "[sub]";
        }

        if (subscriptOrdinalText == 2)
        {
            messageTags += "[sup]";
        }

        if (attrEffectEncodedStyle)
        {
            messageTags += "[b]";
        }

        if (attrEffectMono)
        {
            messageTags += "[i]";
        }

        if (attrEffectOutline)
        {
            messageTags += "[u]";
        }

        if (attrEffectShadow)
        {
            messageTags += "[s]";
        }

        return messageTags;
    }
}
