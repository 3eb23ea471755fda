/*
 * Draws a time score as sprite digits that pops in, drifts, then flies to parentLabel and sets
 * IsEnd. Start reads scoreValue and splits its absolute value into hundreds, tens, ones, tenths
 * and hundredths, picks a "battle_font_" sprite for each, and moves the sign left and the seconds
 * sprite right to make room. Update drives three rates from DeltaTimeUI: startScale for the pop-in
 * scale, timeDirection for the drift, then rateGetMove for the flight. Positions come from
 * Get2DStartPosition. Set scoreValue, startPosition and parentLabel before Start runs.
 */
using UnityEngine;

/// <summary>
/// タイムスコア用の下部にでてくるオブジェクト
/// </summary>
public class TimeScoreSub : CachedObject
{
    /// <summary>
    /// TimeScoreValueの-部分
    /// </summary>
    [SerializeField] exSprite sprSign;

    /// <summary>
    /// TimeScoreValueの整数一桁部分
    /// </summary>
    [SerializeField] exSprite sprV001;

    /// <summary>
    /// TimeScoreValueの整数十桁部分
    /// </summary>
    [SerializeField] exSprite sprV010;

    /// <summary>
    /// TimeScoreValueの整数百桁部分
    /// </summary>
    [SerializeField] exSprite sprV100;

    /// <summary>
    /// TimeScoreValueの小数点部分
    /// </summary>
    [SerializeField] exSprite sprComma;

    /// <summary>
    /// TimeScoreValueの小数点0.10の位置部分
    /// </summary>
    [SerializeField] exSprite sprC10;

    /// <summary>
    /// TimeScoreValueの小数点0.01の位置部分
    /// </summary>
    [SerializeField] exSprite sprC01;

    /// <summary>
    /// TimeScoreValueの秒
    /// </summary>
    [SerializeField] exSprite sprSec;

    /// <summary>
    /// 親オブジェクト
    /// </summary>
    public GameObject parentLabel { set; get; }

    /// <summary>
    /// 計測タイムスコアの値
    /// </summary>
    public float scoreValue { set; get; }

    /// <summary>
    /// 開始時点での位置
    /// </summary>
    public Vector3 startPosition { set; get; }


    /// <summary>
    /// Backing value for StartLocalPosition. Get2DStartPosition falls back to it when either camera
    /// root is missing or IsUseStartLocalPosition is set.
    /// </summary>
    Vector3 startLocalPosition = Vector3.zero;
    /// <summary>
    /// セットアップ時点で記憶したTimeScoreValueの位置
    /// </summary>
    public Vector3 StartLocalPosition
    {
        get {
            return startLocalPosition;
        }
        set {
            startLocalPosition = value;
        }
    }


    /// <summary>
    /// When true, Start keeps a StartLocalPosition assigned from outside instead of capturing
    /// transform.localPosition. Get2DStartPosition then returns it without any camera projection.
    /// </summary>
    public bool IsUseStartLocalPosition= false;

    /// <summary>
    /// 時間の進行率 
    /// </summary>
    private float timeDirection;

    /// <summary>
    /// Alpha値を無くすための比率
    /// </summary>
    private float eraseRate;

    /// <summary>
    /// 初期モーションに使用するSin値
    /// </summary>
    private float startScale;

    /// <summary>
    /// 親の方へ飛んでいく割合用
    /// </summary>
    private float rateGetMove;

    /// <summary>
    /// アニメーション終了判定
    /// </summary>
    public bool IsEnd { private set; get; }

    void Awake()
    {
        IsEnd = false;
    }

    void Start()
    {
        //default
        if (IsUseStartLocalPosition== false)
        {
            // Captures the placed local position so Get2DStartPosition has a fallback.
            startLocalPosition = transform.localPosition;
        }
        timeDirection = 0;
        eraseRate = 0;

        //value
        var score = Mathf.Abs(scoreValue);
        // Truncating digit split. For scoreValue -12.5 the value becomes 12.5, giving ones 2, tens
        // 1, hundreds 0, tenths 5 and hundredths 0.
        int number1 = ((int)score) % 10;
        int number10 = (((int)score) / 10) % 10;
        int number100 = (((int)score) / 10 / 10) % 10;

        int number01 = ((int)(score * 10)) % 10;
        int number001 = ((int)(score * 100)) % 10;
        // The ones digit is set for every value, including 0.
        sprV001.SetSprite(sprV001.atlas, sprV001.atlas.GetIndexByName("battle_font_" + number1));

        float signX;
        Vector3 pos;

        // Tens is shown whenever tens or hundreds is nonzero, so 105 shows all three digits. Each
        // extra digit moves the sign 35 units left. For 12.5 the sign moves from x to x-35.
        if (number10 > 0 || number100 > 0)
        {
            var lp = sprSign.transform.localPosition;
            signX = lp.x;

            sprV010.gameObject.SetActive(true);
            sprV010.SetSprite(sprV010.atlas, sprV010.atlas.GetIndexByName("battle_font_" + number10));
            signX -= 35;

            if (number100 > 0)
            {
                sprV100.gameObject.SetActive(true);
                sprV100.SetSprite(sprV100.atlas, sprV100.atlas.GetIndexByName("battle_font_" + number100));
                signX -= 35;
            }

            pos = sprSign.transform.localPosition;
            pos.x = signX;
            sprSign.transform.localPosition = pos;
        }

        // The comma and the tenths digit are shown together whenever any fractional digit is
        // nonzero, even if the tenths is 0. Hundredths is added only when it is nonzero. The
        // seconds sprite moves right by 15 for the comma plus 35 per digit, so 12.5 shifts it by
        // 50.
        if (number01 > 0 || number001 > 0)
        {
            float secX = sprSec.transform.localPosition.x;

            sprComma.gameObject.SetActive(true);

            secX += 15;

            sprC10.gameObject.SetActive(true);
            sprC10.SetSprite(sprC10.atlas, sprC10.atlas.GetIndexByName("battle_font_" + number01));
            secX += 35;

            if (number001 > 0)
            {
                sprC01.gameObject.SetActive(true);
                sprC01.SetSprite(sprC01.atlas, sprC01.atlas.GetIndexByName("battle_font_" + number001));
                secX += 35;
            }

            pos = sprSec.transform.localPosition;
            pos.x = secX;
            sprSec.transform.localPosition = pos;
        }

    }
    /// <summary>
    /// Projects startPosition through the root3D camera to the screen, then back into root2D world
    /// space. A point behind the 3D camera (negative z) has its whole vector negated, which also
    /// mirrors x and y. z is zeroed before the 2D conversion.
    /// </summary>
    public Vector3 Get2DStartPosition()
    {
        if(Singleton<CameraManager>.I.root3D != null
            && Singleton<CameraManager>.I.root2D != null
            && IsUseStartLocalPosition== false)
        {
            var p3 = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(startPosition);
            if (p3.z<0)
            {
                p3 *= -1;
            }
            p3.z = 0;
            return Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(p3);
        }
        return startLocalPosition;
    }

    /// <summary>
    /// Timeline at UI time. startScale rises at 4 per second and reaches 1 after 0.25 s.
    /// timeDirection rises at 2 per second for about 0.5 s. After that, rateGetMove rises at 4 per
    /// second: eraseRate starts growing at 0.75, and at 1 (about 0.25 s later) IsEnd is set. From
    /// then on Update returns at once, freezing the last position and scale.
    /// </summary>
    void Update()
    {
        if (IsEnd)
        {
            return;
        }
        if (startScale<1.0f)
        {
            startScale += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;
            if (startScale>=1.0f)
            {
                startScale = 1.0f;
            }
        }
        if (timeDirection < 1.0f)
        {
            timeDirection += 2.0f * Singleton<TimeManager>.I.DeltaTimeUI;
        }
        else
        {
            rateGetMove += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;

            if (rateGetMove>=0.75f)
            {
                eraseRate += 16.0f * Singleton<TimeManager>.I.DeltaTimeUI;
            }

            if (rateGetMove>=1.0f)
            {
                IsEnd = true;
                return;
            }
        }

        //計測時は親へ移動
        if (parentLabel!=null)
        {
            // The start point is recomputed in parent-local space every frame, so a moving camera
            // is followed. y is offset by -timeDirection*100, and the result is blended toward the
            // parent label by rateGetMove. At rateGetMove 0.5 the object sits halfway between the
            // offset start and the parent.
            var localp = transform.parent.worldToLocalMatrix * (Vector4)Get2DStartPosition();
            var parentp = transform.parent.worldToLocalMatrix * (Vector4)parentLabel.transform.position;
            localp.x = parentp.x * rateGetMove + localp.x * (1.0f - rateGetMove);
            localp.y = parentp.y * rateGetMove + (localp.y-timeDirection*100) * (1.0f - rateGetMove);
            localp.z = parentp.z * rateGetMove + localp.z * (1.0f - rateGetMove) ;
            transform.localPosition = new Vector3(localp.x, localp.y, localp.z);
        }

        // sin(startScale*180°) runs 0→1→0, so scale goes 0.75, peaks at 0.9 when startScale is 0.5
        // (after 0.125 s), and settles back to 0.75.
        float scale = Mathf.Lerp(0.75f, 0.9f, Mathf.Sin(Mathf.Deg2Rad * startScale * 180f));
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
