/*
 * Plays the racing start sequence. After a short wait counted down by the 3D delta time, Update
 * steps a state machine once per frame. It shows the count logo with its sound and waits for that
 * logo's Animation to stop. It then clears the racing start wait flag on InGameManager, shows the
 * go logo and waits again. Finally it runs the stored callback and destroys its own object. Open
 * only stores the callback; the sequence runs from Update either way. GetPreLoadPaths hands out
 * the logo prefab paths so they can be loaded beforehand.
 */
using UnityEngine;

public class UI_InGameRacingRemainStart : MonoBehaviour
{
    /// <summary>
    /// SetupLogo casts these values straight to indexes into logoNames, so StartCount (0) and
    /// StartGo (1) must stay in the same order as the array.
    /// </summary>
    public enum LogoType
    {
        StartCount,
        StartGo,
    }

    private enum SubState
    {
        first_dialog_wait,          // 最初のダイアログまで待機
        starting_count,             // スタートカウントを表示
        starting_count_wait,        // スタートカウントの終了を待つ
        start_go,                   // スタートGoを表示
        start_go_wait,              // スタートGoの終了を待つ
        end,                        // 終了
    }

    /// <summary>
    /// ロゴの名前
    /// </summary>
    private static string[] logoNames = new[]
    {
        "Logo/Prefabs/Racing/logo_start_count.prefab",
        "Logo/Prefabs/Racing/logo_start_go.prefab"
    };

    /// <summary>
    /// Copies every entry of logoNames into a new list, so the caller gets the two prefab paths and
    /// can change its list without touching the array.
    /// </summary>
    public static System.Collections.Generic.List<string> GetPreLoadPaths()
    {
        System.Collections.Generic.List<string> resultList = new System.Collections.Generic.List<string>();

        for (int i = 0; i < System.Linq.Enumerable.Count(logoNames); i++)
        {
            resultList.Add(logoNames[i]);
        }

        return resultList;
    }

    private SubState sub_state = SubState.first_dialog_wait;
    public GameObject objRoot;
    [HideInInspector]
    public System.Action onComplete;

    /// <summary>
    /// Seconds to wait before the state machine runs. With 0.5 and steps of 0.2 per frame, the
    /// value goes 0.3, 0.1, then -0.1, and each of those frames returns early. The switch first
    /// runs on the fourth frame.
    /// </summary>
    float timer_first_wait = 0.5f;

    private GameObject logoObject = null;
    private Animation logoAnimation = null;

    public void Open(System.Action inOnComplete)
    {
        // コールバックを記憶
        onComplete = inOnComplete;
    }

    // Update is called once per frame
    public void Update()
    {
        // 最初のウェイト
        if (timer_first_wait >= 0.0f)
        {
            timer_first_wait -= Singleton<TimeManager>.I.DeltaTime3D;
            return;
        }

        // Each case moves at most one state per frame, so first_dialog_wait only costs one extra
        // frame before the count starts.
        switch (sub_state)
        {
            case SubState.first_dialog_wait:
                {
                    sub_state = SubState.starting_count;
                }
                break;
            case SubState.starting_count:
                {
                    Singleton<SoundManager>.I.Play(SoundManager.SE.racing_start_count, isLoop: false);

                    SetupLogo(LogoType.StartCount);

                    sub_state = SubState.starting_count_wait;
                }
                break;
            case SubState.starting_count_wait:
                {
                    // IsPlayingLogo also returns false when the logo or its Animation is missing,
                    // so a failed load moves straight on instead of stalling here.
                    if(IsPlayingLogo() == false)
                    {
                        sub_state = SubState.start_go;
                    }
                }
                break;
            case SubState.start_go:
                {
                    // The start wait flag is cleared in the same frame that the go sound and logo
                    // begin.
                    Singleton<InGameManager>.I.RacingStartSignalWait = false;

                    Singleton<SoundManager>.I.Play(SoundManager.SE.racing_start_go, isLoop: false);

                    SetupLogo(LogoType.StartGo);

                    sub_state = SubState.start_go_wait;
                }
                break;
            case SubState.start_go_wait:
                {
                    if (IsPlayingLogo() == false)
                    {
                        sub_state = SubState.end;
                    }
                }
                break;
            case SubState.end:
                {
                    // sub_state stays end, but Close destroys this object, so Update does not run
                    // again and the callback fires once.
                    Close(onComplete);
                }
                break;
        }
    }

    /// <summary>
    /// Takes the callback as a parameter instead of reading the field. The logo is removed first,
    /// then the callback runs, and only then is this object destroyed.
    /// </summary>
    public void Close(System.Action onComplete)
    {
        CleanupLogo();

        // コールバック
        if (onComplete != null)
        {
            onComplete();
        }
        // 自身の削除
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Any earlier logo is destroyed first, so at most one logo exists. The new one is placed under
    /// the UI camera at the origin. Its scale is divided by the UIRoot x scale: a root scale of 0.5
    /// gives a local scale of 2.
    /// </summary>
    private void SetupLogo(LogoType logoType)
    {
        // ロゴのクリーンアップ
        CleanupLogo();

        // ロゴの生成
        logoObject = (GameObject)GameObject.Instantiate(Singleton<ResourceManager>.I.Load(logoNames[(int)logoType]));
        if (null != logoObject)
        {
            logoObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
            logoObject.transform.localPosition = Vector3.zero;
            logoObject.transform.localRotation = Quaternion.identity;
            logoObject.transform.localScale = Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x);

            // The Animation is looked up in the children, and IsPlayingLogo polls it to decide
            // when this logo has finished.
            logoAnimation = logoObject.transform.GetComponentInChildren<Animation>();
        }
    }

    private bool IsPlayingLogo()
    {
        return (logoObject != null && logoAnimation != null && logoAnimation.isPlaying);
    }

    /// <summary>
    /// Nothing is cleared when no logo exists, so this is harmless to call before the first
    /// SetupLogo.
    /// </summary>
    private void CleanupLogo()
    {
        if(logoObject != null)
        {
            this.logoAnimation = null;
            GameObject.Destroy(logoObject.gameObject);
            logoObject = null;
        }
    }
}
