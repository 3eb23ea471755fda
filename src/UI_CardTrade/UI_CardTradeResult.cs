/*
 * Presents a unit on a result screen. Open forces a garbage collection and starts OpenImp as a
 * coroutine with the unit and a completion callback. CharaInfo groups one character panel's
 * widgets, and its SetRainbow shows star icons by exceed count. Spawned item models in items are
 * spun every frame by Update. RequestDeckCardDetail fetches the card's latest detail from the
 * server and merges it into the unit, and on error it retries or moves to the fatal scene. The
 * talk bubble, finger and item objects are all destroyed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_CardTradeResult : MonoBehaviour
{
    [Serializable]
    public class CharaInfo
    {
        public GameObject obj;
        public List<UISprite> rarity;
        public UISprite weaponSprite;
        public UILabel nickName;
        public UILabel name;
        public UILabel hp;
        public UILabel sp;
        public UILabel hit;
        public UILabel atk;
        public UILabel def;
        public UILabel agi;
        public UILabel leaderSkill;
        public UILabel attackSkill;
        public List<RainbowStarIcon> m_Rainbows;
        public UILabel m_SpriteNoRainbow;

        public CharaInfo ()
        {
        }

        public void SetRainbow(int exceedCnt)
        {
            if (m_Rainbows != null) {
                foreach (var t in m_Rainbows.Select((v, i) => new { v, i })) {
                    // Stars whose index is below exceedCnt are shown and animated, and the rest
                    // are hidden: with 5 stars and exceedCnt 2, stars 0 and 1 light up. The
                    // no-rainbow label shows only at 0.
                    if (exceedCnt > t.i) {
                        t.v.gameObject.SetActive (true);
                        t.v.StartRainbow ();
                    } else {
                        t.v.gameObject.SetActive (false);
                    }
                }
            }
            if (m_SpriteNoRainbow != null) {
                m_SpriteNoRainbow.gameObject.SetActive (exceedCnt == 0);
            }
        }
    }

    public UI_CardTrade Owner{ get; set; }

    /// <summary>「戻る」ボタン</summary>
    [SerializeField] public UIButton m_ButtonBack;

    [SerializeField]
    private UIPanel characterPanel;

    [SerializeField]
    private List<CharaInfo> charaPanelList;

    [SerializeField]
    private Camera camera3D;

    private System.Action<bool> completeCallback;

    private List<Player> charaList = new List<Player>();

    private class GetItem
    {
        public int       id;
        public string    path    = string.Empty;
        public int       num;
        public GameObject obj;
        public float     rotY;
    }

    /// <summary>
    /// Spawned item models; each entry keeps its own rotation angle, which Update advances.
    /// </summary>
    private List<GetItem> items = new List<GetItem>();

    private static float[] CharaScaleTable =
    {
        640, // 0
        640, // 1
        640, // 2
        640, // 3
        640, // 4
        640, // 5
        640, // 6
        425, // 7
        640, // 8
        640, // 9
    };

    /// <summary>
    /// Gates the first-rainbow flag reset in OpenDialogDescriptRaibowRune.
    /// </summary>
    private bool popRainbowRune = false;

    private UI_SimpleTalk m_SimpleTalk;
    private GameObject m_Finger;

    private void OnDestroy()
    {
        this.DestroyItems();
        this.DestroySimpleTalk();
        this.DestroyFinger();
    }

    public void Open(UnitModel.Param param, System.Action<bool> onComplete)
    {
        Util.GCCollect();
        StartCoroutine(OpenImp(param, onComplete));
    }

    void Update()
    {
        foreach (var item in this.items)
        {
            // The angle grows at 45 degrees per second of 3D time even while the model is missing,
            // so a model that appears later starts at the accumulated angle.
            item.rotY += Singleton<TimeManager>.I.DeltaTime3D * 45;

            if (item.obj == null)
            {
                continue;
            }

            item.obj.transform.localRotation = Quaternion.Euler(0, item.rotY, 0);
        }
    }

    private IEnumerator RequestDeckCardDetailCoroutine(UnitModel.Param unit)
    {
        var isRequest = true;

        // Wraps the callback-based request as a coroutine: the callback clears the flag, and the
        // loop checks it at the end of each frame. After a failed request, the flag clears only
        // when a retry succeeds.
        this.RequestDeckCardDetail(unit, () =>
        {
            isRequest = false;
        });

        while (isRequest)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    private void RequestDeckCardDetail(UnitModel.Param unit, System.Action onComplete)
    {
        // 指定のデッキの詳細データをリクエスト
        var urlParam = new DeckUserCardDetailSendParam();
        urlParam.ucId = unit.Card.ucId;

        // リクエスト送信
        NetworkManager networkManager = Singleton<NetworkManager>.I;
        networkManager.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(DeckUserCardDetailModel.URL, urlParam, ret =>
        {
            // On error, Yes retries with the same callback and No forces the fatal scene;
            // onComplete runs only after a successful response.
            if (ret.Error != App.Network.Error.None)
            {
                // エラー発生ダイアログ
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        // リトライ
                        this.RequestDeckCardDetail(unit, onComplete);
                    }
                    else
                    {
                        // 致命的なエラーなので強制的にFatalに遷移させる
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            // On success, the frontal collider is turned off and the returned detail is merged
            // into the unit's card with its += operator before onComplete runs.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            // 最新のデッキカード詳細情報を設定
            unit.Card += ret.result.cardDetail;

            if (onComplete != null)
            {
                onComplete();
            }
        }, string.Empty);
    }

    /// <summary>
    /// 吹き出し生成
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Any earlier bubble is destroyed first, so at most one exists and m_SimpleTalk always
        // tracks it.
        this.DestroySimpleTalk();
        var o = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        o.transform.parent = parent.transform;
        o.transform.localScale = Vector3.one;
        this.m_SimpleTalk = o.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    /// <summary>
    /// アイテム破棄
    /// </summary>
    private void DestroyItems()
    {
        // Destroys every spawned model and empties the list, so Update has nothing left to rotate.
        foreach (var item in items)
        {
            if (item.obj != null)
            {
                Destroy(item.obj);
                item.obj = null;
            }
        }
        items.Clear();
    }

    /// <summary>
    /// 吹き出し破棄
    /// </summary>
    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(this.m_SimpleTalk.gameObject);
            this.m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// 指
    /// </summary>
    private GameObject CreateFinger(GameObject parent)
    {
        // As with the bubble, any earlier finger is destroyed before the new one is placed at the
        // parent's origin.
        this.DestroyFinger();
        var o = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        o.transform.parent = parent.transform;
        o.transform.localScale = Vector3.one;
        o.transform.localPosition = Vector3.zero;
        this.m_Finger = o;
        return m_Finger;
    }

    /// <summary>
    /// 指破棄
    /// </summary>
    private void DestroyFinger()
    {
        if (this.m_Finger != null)
        {
            Destroy(this.m_Finger);
            this.m_Finger = null;
        }
    }
    public void OpenDialogDescriptRaibowRune(System.Action onComplete)
    {
        // The saved first-rainbow flag is cleared only when popRainbowRune is set. onComplete is
        // invoked either way, so it must not be null.
        if (popRainbowRune && Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow)
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow = false;
            onComplete();
        }
        else
        {
            onComplete();
        }
    }
    private void OnButtonBack()
    {
        // The back button reports false to the stored completion callback, if there is one.
        if (completeCallback != null)
        {
            completeCallback(false);
        }
    }
}
