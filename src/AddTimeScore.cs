/*
 * Shows a floating '+' and the digits of scoreValue with up to two decimal places, built from
 * exSprites. Start lays the digits out and resets the animation state, then Update runs three
 * timed phases: a scale pop, a rise, and a move toward parentLabel with a fade. When the move
 * phase finishes it sets IsEnd and invokes OnComplete once. The start point comes from projecting
 * startPosition through the CameraManager 3D and 2D cameras, unless a local start position is
 * used. UpdateColor tints every sprite through GetColor or a fading rainbow. Awake must run before
 * Start, which reads the plus-sign x cached there.
 */
using UnityEngine;

public class AddTimeScore : CachedObject
{
    [SerializeField] exSprite sprPlus;
    [SerializeField] exSprite[] sprNums;
    [SerializeField] exSprite sprComma;
    [SerializeField] exSprite sprC10;
    [SerializeField] exSprite sprC01;
    [SerializeField] exSprite sprSec;


    /// <summary>
    /// Original x of the plus sprite, so each Start call shifts it from the same base.
    /// </summary>
    private float plusXbase;
    private Vector3 startLocalPosition = Vector3.zero;
    /// <summary>
    /// Rises from 0 to 1 at 2 per scaled second (about 0.5 s) and lifts the popup up to 100 units.
    /// Reaching 1 switches Update into the move phase.
    /// </summary>
    private float timeDirection = 0.0f;   //上に上がる

    /// <summary>
    /// Scaled time fed to the color function or the rainbow hue.
    /// </summary>
    private float colorCounter = 0.0f;
    //消えていく時間
    private float eraseRate = 0.0f;

    /// <summary>
    /// Pop progress from 0 to 1 over 0.25 s at timeScale 1.
    /// </summary>
    private float startScale = 0f;
    /// <summary>
    /// Blend factor toward parentLabel; it grows at 4 per second, so the move phase lasts about
    /// 0.25 s.
    /// </summary>
    private float rateGetMove;

    //スコアを与えたラベル　このラベルに吸い込まれるように動く
    public GameObject parentLabel { get; set; }

    public float scoreValue { get; set; }
    public Vector3 startPosition { get; set; }
    public Vector3 StartLocalPosition
    {
        get { return startLocalPosition; }
        set { startLocalPosition = value; }
    }
    public float paramScaleMin = 1f;
    public float paramScaleMax = 3f;
    public float timeScale = 1f;
    /// <summary>
    /// When true, Start keeps StartLocalPosition and Get2DStartPosition skips the camera
    /// projection.
    /// </summary>
    public bool IsUseStartLocalPosition = false;

    /// <summary>
    /// Raised once when the popup finishes, with this instance.
    /// </summary>
    public System.Action<AddTimeScore> OnComplete;
    /// <summary>
    /// Maps colorCounter to a color; when null, a rainbow is used.
    /// </summary>
    public System.Func<float, Color> GetColor;

    // 破棄が完了しているかどうか
    public bool IsEnd { get; protected set; }

    protected void Awake()
    {
        this.plusXbase = this.sprPlus.transform.localPosition.x;
    }

    public override void Start()
    {
        float plusX = this.plusXbase;

        IsEnd = false;

        // Otherwise the current local position becomes the fallback start point.
        if (!IsUseStartLocalPosition)
        {
            startLocalPosition = transform.localPosition;
        }

        colorCounter = 0;
        startScale = 0;
        timeDirection = 0;
        rateGetMove = 0;
        eraseRate = 0;

        // 数値部分
        for (int i = 0; i < sprNums.Length; i++)
        {
            exSprite spr = sprNums[i];
            // A score of zero shows a single 0 in the first slot and hides the rest.
            if (scoreValue == 0)
            {
                //0だったら1番左の表示
                if (i == 0)
                {
                    spr.gameObject.SetActive(true);
                    spr.SetSprite(sprNums[0].atlas, sprNums[0].atlas.GetIndexByName("battle_font_" + 0));
                }
                else
                {
                    spr.gameObject.SetActive(false);
                }
                continue;
            }

            // Slot i shows digit floor(score / 10^i) % 10, and digits above the highest one are
            // hidden. For 25.5, slot 0 shows 5, slot 1 shows 2 and slot 2 is hidden. Slot 0 is
            // always shown, even below 1.
            int num = (int)Mathf.Pow(10, i);
            if (num > scoreValue && i != 0)
            {
                spr.gameObject.SetActive(false);
            }
            else
            {
                spr.gameObject.SetActive(true);
                int n = (int)scoreValue / num % 10;
                spr.SetSprite(sprNums[i].atlas, sprNums[i].atlas.GetIndexByName("battle_font_" + n));

                if (i != 0)
                {
                    // Each digit past the first moves the plus sign 35 units left so it stays in
                    // front of the number.
                    plusX -= 35;
                }
            }
        }
        // ポジション移動
        Vector3 pos = this.sprPlus.transform.localPosition;
        pos.x = plusX;
        this.sprPlus.transform.localPosition = pos;


        // 小数点関係
        int sssecond = (int)(scoreValue * 10) % 10;
        int ssssecond = (int)(scoreValue * 100) % 10;

        //1桁目から表示　2桁はまだ消さない
        if (sssecond > 0 || ssssecond > 0)
        {
            // Starting from sprSec's current x, it moves 15 right for the comma and 35 for each
            // decimal digit shown.
            float x = this.sprSec.transform.localPosition.x;
            sprComma.gameObject.SetActive(true);
            x += 15;

            sprC10.gameObject.SetActive(true);
            sprC10.SetSprite(sprC10.atlas, sprC10.atlas.GetIndexByName("battle_font_" + sssecond));
            x += 35;

            if (ssssecond > 0)
            {
                sprC01.gameObject.SetActive(true);
                sprC01.SetSprite(sprC01.atlas, sprC01.atlas.GetIndexByName("battle_font_" + ssssecond));
                x += 35;
            }

            // ポジション移動
            Vector3 pos2 = this.sprSec.transform.localPosition;
            pos2.x = x;
            this.sprSec.transform.localPosition = pos2;
        }
    }

    /// <summary>
    /// 3Dオブジェクトの座標を2D座標に変換して返す
    /// </summary>
    /// <returns></returns>
    public Vector3 Get2DStartPosition()
    {
        // Projects startPosition to screen space with the 3D camera and back with the 2D camera. A
        // negative depth (behind the camera) flips the whole screen vector before depth is zeroed.
        if (Singleton<CameraManager>.I.root3D != null && Singleton<CameraManager>.I.root2D != null && !IsUseStartLocalPosition)
        {
            Vector3 screenPos = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(startPosition);
            if (screenPos.z < 0)
            {
                screenPos *= -1;
            }

            screenPos.z = 0;

            return Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(screenPos);
        }
        return startLocalPosition;
    }

    protected virtual void Update()
    {
        if (IsEnd)
        {
            return;
        }
        // All phase timers scale by timeScale, so 0.5 makes every phase take twice as long.
        colorCounter += Singleton<TimeManager>.I.DeltaTimeUI * timeScale;

        if (startScale < 1.0f)
        {
            startScale += 4f * Singleton<TimeManager>.I.DeltaTimeUI * timeScale;
            if (startScale >= 1)
            {
                startScale = 1;
            }
        }
        //最初は上に上がるように
        if (timeDirection < 1.0f)
        {
            // Rise phase: the move and fade timers only advance once this reaches 1.
            timeDirection += 2f * Singleton<TimeManager>.I.DeltaTimeUI * timeScale;
        }
        else
        {
            //だんだん消えていくように
            rateGetMove += 4f * Singleton<TimeManager>.I.DeltaTimeUI * timeScale;
            // Fading starts three quarters of the way to the label.
            if(rateGetMove >= 0.75f)
            {
                eraseRate += 16f * Singleton<TimeManager>.I.DeltaTimeUI * timeScale;
            }
            // Without a parentLabel the popup ends as soon as the rise finishes.
            if (parentLabel == null || rateGetMove >= 1)
            {
                IsEnd = true;
                Util.SafeInvoke(OnComplete, this);
                return;
            }
        }

        Vector4 startPos = transform.parent.worldToLocalMatrix * Get2DStartPosition();
        Vector4 destPos = parentLabel != null ? transform.parent.worldToLocalMatrix * parentLabel.transform.position : Vector4.zero;
        // Linear blend from the risen start point to the label; at rateGetMove 0.5 the popup is
        // halfway, with the start y still including the 100-unit lift.
        startPos.x = destPos.x * rateGetMove + startPos.x * (1.0f - rateGetMove);
        startPos.y = destPos.y * rateGetMove + (startPos.y + (timeDirection * 100.0f)) * (1.0f - rateGetMove);
        startPos.z = destPos.z * rateGetMove + startPos.z * (1.0f - rateGetMove);
        transform.localPosition = new Vector3(startPos.x, startPos.y, startPos.z);


        // sin(startScale·π) goes 0→1→0, so the scale pops to paramScaleMax at startScale 0.5 and
        // settles back near paramScaleMin at 1.
        float scaleNum = Mathf.Lerp(paramScaleMin, paramScaleMax, Mathf.Sin(startScale * 180 * Mathf.Deg2Rad));
        transform.localScale = new Vector3(scaleNum, scaleNum, scaleNum);

        //色　の処理
        UpdateColor();
    }

    protected void UpdateColor()
    {
        //色指定がなかった場合はレインボー
        Color c;
        if (GetColor != null)
        {
            c = GetColor(this.colorCounter);
        }
        else
        {
            // The hue argument advances 720 per unit of colorCounter.
            float rainbowValue = this.colorCounter * 2 * 360;
            //最後は消えていくように
            float alpha = eraseRate > 0.75f ? 1.0f - (eraseRate - 0.75f) * 4.0f : 1.0f;
            c = RainbowStarIcon.HsvToRgb(rainbowValue, 0.25f, 1, alpha);
        }

        // Every part shares one color, so the popup fades as a whole.
        sprPlus.color = sprSec.color = sprC01.color = sprC10.color = sprComma.color = c;

        for (int i = 0; i < sprNums.Length; i++)
        {
            sprNums[i].color = c;
        }
    }

    /// <summary>
    /// 時間表示の小数点パーツの表示非表示をセットする
    /// </summary>
    /// <param name="enable"></param>
    public void SetSecondSpriteEnable(bool enable)
    {
        // Only toggles sprSec; the comma and decimal sprites are untouched.
        this.sprSec.gameObject.SetActive(enable);
    }
}
