/*
 * Shows a running damage total with a fixed pool of ten sprites laid out by a UIGridCustom. Init
 * recreates the pool and shows zero. AddDamage and SetDamage update a total capped at
 * MaxTotalDamage; SetupFont then maps grouped digit text from UI_Util to sprite names, and
 * CountUpAnimation pulses the scale. PlayBurnEffect plays a sound and spawns a particle effect on
 * the UI layer that destroys itself later; GetPreloadPath lists the two assets it needs.
 * Subclasses can override the cap, the effect id and the sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UIGridCustom))]
public class UI_DamageCounter : MonoBehaviour
{
    #region Public Function
    /// <summary>
    /// プリロード用Path取得
    /// </summary>
    /// <value>The get preload path.</value>
    public List<string> GetPreloadPath
    {
        get
        {
            List<string> ret = new List<string>();
            // Paths come from the overridable effect and sound properties, so subclasses preload
            // their own assets.
            ret.Add(AssetModel.Effect.GetAssetPath(BorderUpEffectId));
            ret.Add(AssetModel.Sound.GetAssetPath(BorderUpSound));
            return ret;
        }
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(bool isEditorMode = false)
    {
        fontCustomGrid = GetComponent<UIGridCustom>();
        // Any pool from an earlier Init is destroyed before a new one is built.
        RemoveFont(isEditorMode);

        charSlots = new UISprite[MaxFontSlot];
        for (int i = 0; i < MaxFontSlot; i++)
        {
            charSlots[i] = CreateFont(this.transform, this.fontPrefab);
        }
        FontLineUp(charSlots, this.fontScale);
        // Starts with a zero total shown.
        SetupFont(0);
    }

    /// <summary>
    /// 所持ダメージの表示用スプライトを開放する
    /// </summary>
    public void RemoveFont(bool isEditorMode = false)
    {
        // Nothing to release before Init or after a previous removal.
        if (charSlots == null) return;

        for (int i = 0; i < charSlots.Length; i++)
        {
            if (charSlots[i] == null) continue;
            if (isEditorMode == true)
            {
                // Outside play mode in the editor Destroy is not allowed, so DestroyImmediate is
                // used.
                GameObject.DestroyImmediate(charSlots[i].gameObject);
            }
            else
            {
                GameObject.Destroy(charSlots[i].gameObject);
            }
            charSlots[i] = null;
        }
        charSlots = null;
    }

    /// <summary>
    /// 表示しているDamageへの加算
    /// </summary>
    /// <param name="damageValue"></param>
    public void AddDamage(long damageValue)
    {
        // Zero or negative amounts change nothing and play no animation.
        if (damageValue <= 0) return;
        try
        {
            // ダメージの加算
            this.currentTotalDamage = checked(this.currentTotalDamage + damageValue);
            if (currentTotalDamage >= MaxTotalDamage)
            {
                currentTotalDamage = MaxTotalDamage;
            }
        }
        catch (System.OverflowException)
        {
            currentTotalDamage = MaxTotalDamage;
        }

        // フォントの設定
        SetupFont(currentTotalDamage);
        // アニメーション再生
        CountUpAnimation();
    }

    /// <summary>
    /// 表示しているDamageの設定
    /// </summary>
    /// <param name="damageValue"></param>
    public void SetDamage(long damageValue, bool isForce = false)
    {
        // The same value is ignored unless forced, so repeated sets do not replay the pulse.
        if (this.currentTotalDamage == damageValue && !isForce)
        {
            return;
        }

        this.currentTotalDamage = damageValue;
        if (currentTotalDamage >= MaxTotalDamage)
        {
            currentTotalDamage = MaxTotalDamage;
        }

        // フォントの設定
        SetupFont(currentTotalDamage);
        // アニメーション再生
        CountUpAnimation();
    }

    /// <summary>
    /// エフェクトの再生
    /// </summary>
    public void PlayBurnEffect()
    {
        StartCoroutine(PlayEffect(this.transform, BorderUpEffectId));
    }
    #endregion

    #region Private Function
    /// <summary>
    /// フォントの設定・表示
    /// </summary>
    /// <param name="damage"></param>
    private void SetupFont(long damage)
    {
        // All slots are hidden first, so leftover characters from a longer previous text do not
        // stay visible.
        for (int i = 0; i < charSlots.Length; i++)
        {
            charSlots[i].gameObject.SetActive(false);
        }

        //long計算は1万以上に*7か所が乗剰となりオーバーフローを起こすため、表示には文字列に格納したものを利用
        string fontstring = UI_Util.MakeDigitAggregationText(damage, 2);
        //MakeDigitAggregationでは10兆以上は文字列化されているため1桁で表示するNumberと混ざることは無い
        char ten_quadrillion = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_TEN_QUADRILLION)[0];
        // Each unit marker is reduced to the first character of its localized message.
        char one_trillion = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_ONE_TRILLION)[0];
        char hundred_million = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_HUNDRED_MILLION)[0];
        char ten_thousand = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DIGIT_TEN_THOUSAND)[0];

        // Each character becomes 'num2_' plus a unit suffix when it matches a marker, or plus the
        // character itself. The text must have no more characters than there are slots.
        for (int i = 0; i < fontstring.Length; i++)
        {
            string set = "num2_";
            if (fontstring[i] == ten_quadrillion)
            {
                set += "kei";
            }
            else if (fontstring[i] == one_trillion)
            {
                set += "chou";
            }
            else if (fontstring[i] == hundred_million)
            {
                set += "oku";
            }
            else if (fontstring[i] == ten_thousand)
            {
                set += "man";
            }
            else
            {
                set += fontstring[i];
            }

            charSlots[i].spriteName = set;
            charSlots[i].gameObject.SetActive(true);
        }

        // The grid is re-laid out after slots are shown or hidden.
        fontCustomGrid.Reposition();
    }

    /// <summary>
    /// フォントの生成
    /// </summary>
    /// <param name="root"></param>
    /// <param name="numberPref"></param>
    private UISprite CreateFont(Transform root, GameObject numberPref)
    {
        GameObject obj = GameObject.Instantiate(numberPref) as GameObject;
        // Each new sprite is parented under this counter with a reset transform.
        obj.transform.SetParentAndReset(root);
        obj.SetActive(true);
        return obj.GetComponent<UISprite>();
    }

    /// <summary>
    /// フォントの整列
    /// </summary>
    /// <param name="fonts"></param>
    /// <param name="fontScale"></param>
    private void FontLineUp(UISprite[] fonts, float fontScale)
    {
        // Layout runs before scaling, and unused null entries are skipped.
        fontCustomGrid.Reposition();
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i] == null) continue;
            fonts[i].transform.localScale = Vector3.one * fontScale;
        }
    }

    /// <summary>
    /// カウントアップ時のアニメーション
    /// </summary>
    private void CountUpAnimation()
    {
        // Skipped in edit mode, where the tween is not wanted.
        if (!Application.isPlaying) return;
        this.transform.localScale = Vector3.one * (fontScale + addCountUpScale);
        // The counter jumps to fontScale + addCountUpScale and eases back to fontScale over 0.5 s.
        iTween.ScaleTo(this.gameObject, iTween.Hash("name", "CountUpScale", "scale", Vector3.one * fontScale, "time", 0.5f));
    }

    /// <summary>
    /// エフェクトの再生
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="effectId"></param>
    /// <returns></returns>
    protected IEnumerator PlayEffect(Transform parent, int effectId)
    {
        Singleton<SoundManager>.I.PlaySplitSE(BorderUpSound);

        // エフェクト生成
        var effectObject = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(effectId))) as GameObject;
        // Kept inactive while its transform and layer are set up.
        effectObject.gameObject.SetActive(false);

        effectObject.transform.ResetTransform();
        effectObject.transform.localPosition = parent.position;

        // wcat_uiのレイヤに変更する
        Util.SetLayerInChildren(effectObject.transform, LayerMask.NameToLayer("WCAT_UI"));

        effectObject.gameObject.SetActive(true);
        // Lifetime is at least 2 s, extended to the longest particle start delay plus lifetime;
        // for example, a delay of 0.5 and a lifetime of 3 give 3.5 s.
        float waitTime = 2f;

        ParticleSystem[] particle = effectObject.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var par in particle)
        {
            foreach (var mat in par.renderer.sharedMaterials)
            {
                // A render queue of 4000 draws these materials after the default opaque and
                // transparent queues.
                mat.renderQueue = 4000;
            }
            if (waitTime < par.startDelay + par.startLifetime)
            {
                waitTime = par.startDelay + par.startLifetime;
            }
        }
        Destroy(effectObject, waitTime);

        // All work is done before this single yield.
        yield return null;
    }
    #endregion

    #region Properties
    [SerializeField]
    [Header("フォント設定")]
    private GameObject fontPrefab;

    [SerializeField]
    private float fontScale = 1f;

    [SerializeField]
    [Header("フォントアニメーション設定")]
    private float addCountUpScale;

    private UIGridCustom fontCustomGrid;

    /// <summary>
    /// Size of the sprite pool, which is the longest text that can be shown.
    /// </summary>
    private readonly int MaxFontSlot = 10;

    protected long currentTotalDamage;
    /// <summary>
    /// Ceiling applied by AddDamage and SetDamage; subclasses can override it.
    /// </summary>
    protected virtual long MaxTotalDamage { get { return 9999999999999999L; } }

    private UISprite[] charSlots;
    #endregion

    #region Burnboostに使用するもの
    protected virtual int BorderUpEffectId { get { return 11899; } }
    protected virtual string BorderUpSound { get { return "dl_trialquest_font"; } }
    #endregion
}
