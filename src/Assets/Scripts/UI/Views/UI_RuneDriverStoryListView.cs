/*
 * Lists an area's stories in pages of ten, one difficulty (Normal, Hard, Nightmare) at a time, and
 * can play them back to back. Awake builds a fixed pool of ten rows and a render texture. Open
 * stores the owner and area through the base class and starts at Normal, and every mode or page
 * change refills the pool from the owner's talk data. LateUpdate counts down three timers shared
 * with the button and talk callbacks: an input lock after each refill, the delay before the next
 * story in play-all mode, and the delay before the earlier BGM is restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_RuneDriverStoryListView : UI_RuneDriverViewBase
{
    [SerializeField] private UIScrollView m_ScrollView;
    [SerializeField] private UIPanel m_ListPanel;
    [SerializeField] private UITexture m_TextureLocation;
    [SerializeField] private GameObject m_ObjDifficult;
    [SerializeField] private GameObject m_ObjNormalBG;
    [SerializeField] private GameObject m_ObjHardBG;
    [SerializeField] private GameObject m_ObjNightmareBG;
    [SerializeField] private UISprite m_SpriteNormalCircle;
    [SerializeField] private UISprite m_SpriteHardCircle;
    [SerializeField] private UISprite m_SpriteNightmareCircle;
    [SerializeField] private UISprite m_SpriteNormalCircleBG;
    [SerializeField] private UISprite m_SpriteHardCircleBG;
    [SerializeField] private UISprite m_SpriteNightmareCircleBG;

    [SerializeField]
    private UIButton m_BtnArrowL;
    [SerializeField]
    private UIButton m_BtnArrowR;
    [SerializeField]
    private UILabel m_LabelPage;

    [SerializeField] private Shader m_RenderShader;

    /// <summary>
    /// Both the page size and the pool size; CreateStoryList indexes m_storyList up to this count,
    /// so the pool built in Awake must hold this many rows.
    /// </summary>
    private readonly int DEFAULT_MAX_LIST_NUM = 10;
    private Color m_grayColor = new Color(0.5f, 0.5f, 0.5f);
    private Color m_clearColor = new Color(255, 255, 255);

    /// <summary>
    /// Rows created once in Awake and reused for every page and difficulty; only DestroyStoryList
    /// removes them.
    /// </summary>
    private List<UI_QuestListTalkItem> m_storyList = new List<UI_QuestListTalkItem>();
    private AreaModel.Param.Difficulty m_currentDiffculty;
    private int m_currentPage;
    private int m_maxPage;
    private int m_storyIndex;
    /// <summary>
    /// Play-all cursor pair: m_storyIndex is the story being played and m_nextStoryIndex is
    /// advanced by the talk callback. LateUpdate plays the next story once the two differ and
    /// m_waitNextStory has run out.
    /// </summary>
    private int m_nextStoryIndex;
    private RenderTexture m_RenderTexture;
    public GameObject m_LocationPrefabObject;
    private bool m_isAllStory;
    private bool m_isNightmare;
    /// <summary>
    /// Seconds left before the next play-all story starts, decreased by TimeManager.DeltaTime3D in
    /// LateUpdate.
    /// </summary>
    private float m_waitNextStory;
    /// <summary>
    /// Seconds during which OnButton ignores input after a list refill, so the entrance tweens can
    /// finish.
    /// </summary>
    private float m_waitListStart;
    /// <summary>
    /// Seconds until the earlier BGM is restored after a talk; zero or below means no restore is
    /// pending.
    /// </summary>
    private float m_changeBGM;

    /// <summary>
    /// Captured in Awake, so the BGM that was playing when the view was built can be restored after
    /// any talk.
    /// </summary>
    private string m_prevBGM = string.Empty;

    void Awake()
    {
        // 実態化しておく
        for(int Cnt = 0; Cnt < DEFAULT_MAX_LIST_NUM; Cnt++)
        {
            // Each row sits 120 units below the one above, starting at y 180: row 0 is at 180 and
            // row 3 at -180, matching the slots CreateStoryList tweens to.
            GameObject talkItemObj = Instantiate(Resources.Load("UI/Prefabs/UI_QuestListTalkItem")) as GameObject;
            talkItemObj.transform.parent = m_ListPanel.cachedTransform;
            talkItemObj.transform.localPosition = Vector3.up * 180f + Vector3.down * 120f * Cnt;
            talkItemObj.transform.localScale = Vector3.one;

            UI_QuestListTalkItem talkItem = talkItemObj.GetComponent<UI_QuestListTalkItem>();
            m_storyList.Add(talkItem);

            talkItem.gameObject.SetActive(false);
        }

        CreateRenderTexture();
        m_prevBGM = Singleton<SoundManager>.I.m_LastBgm;
    }

    /// <summary>
    /// Any earlier texture and location prefab are destroyed first, so calling this again leaves no
    /// orphaned 1024x512 ARGB32 texture with a 24-bit depth buffer.
    /// </summary>
    public void CreateRenderTexture()
    {
        DestroyRenderTexture();
        m_RenderTexture = new RenderTexture(1024, 512, 24, RenderTextureFormat.ARGB32);
    }

    /// <summary>
    /// The location prefab is destroyed along with the texture because its BGCamera renders into
    /// that texture.
    /// </summary>
    public void DestroyRenderTexture()
    {
        if(m_RenderTexture != null)
        {
            Destroy(m_RenderTexture);
            m_RenderTexture = null;
        }
        if(m_LocationPrefabObject != null)
        {
            Destroy(m_LocationPrefabObject.gameObject);
            m_LocationPrefabObject = null;
        }
    }

    public override void Open(UI_RuneDriver owner, AreaModel.Param areaInfo)
    {
        base.Open(owner, areaInfo);

        OpenImple();
    }

    public override void OnDestroy()
    {
        // The texture reference is dropped before the render texture it may point at is destroyed
        // below.
        m_TextureLocation.mainTexture = null;
        DestroyStoryList();
        DestroyRenderTexture();
        base.OnDestroy();
    }

    public void OpenImple()
    {
        // 難易度選択ボタンの表示判定
        m_ObjDifficult.gameObject.SetActive(m_Owner.AreaTalk.talkDataModeArray.Count > 1);

        // ストーリーが0件だったらnightmare無効
        var data = m_Owner.AreaTalk.talkDataModeArray.Find(o => o.mode == (int)AreaModel.Param.Difficulty.Nightmare);
        // Nightmare counts as available only when its mode entry exists and holds at least one
        // talk. The flag controls the nightmare circle, its background and whether the Hard button
        // can switch to Nightmare.
        m_isNightmare = data == null ? false : data.talkDataArray.Count > 0;

        changeModeUI(AreaModel.Param.Difficulty.Normal);
    }

    private void CreateStoryList(int page, AreaModel.Param.Difficulty diff)
    {
        m_currentPage = page;

        var data = m_Owner.AreaTalk.talkDataModeArray.Find(o => o.mode == (int)diff);

        // Page count is the ceiling of count divided by ten, with a minimum of one. 25 talks give
        // 2 pages plus 1 = 3; 20 give exactly 2; 0 give 1, so the label reads 1/1.
        m_maxPage = data.talkDataArray.Count / DEFAULT_MAX_LIST_NUM;
        if(data.talkDataArray.Count % DEFAULT_MAX_LIST_NUM != 0 || m_maxPage == 0)
        {
            m_maxPage++;
        }

        // Arrows are enabled only when a neighbouring page exists, which keeps the page passed
        // from OnButton within 0 to m_maxPage - 1.
        m_BtnArrowL.isEnabled = m_currentPage > 0;
        m_BtnArrowR.isEnabled = m_currentPage + 1 < m_maxPage;

        m_LabelPage.text = (m_currentPage + 1).ToString() + "/" + m_maxPage.ToString();

        int startIndex = DEFAULT_MAX_LIST_NUM * m_currentPage;
        float listTime = 0.2f;
        float listWait = 0.1f;

        for(int Cnt = 0; Cnt < DEFAULT_MAX_LIST_NUM; Cnt++)
        {
            int talkIndex = startIndex + Cnt;

            // Rows past the end of this difficulty's talk list are hidden, so a short last page
            // shows only its own stories.
            if(talkIndex >= data.talkDataArray.Count)
            {
                m_storyList[Cnt].gameObject.SetActive(false);
                continue;
            }

            AreaTalkModel.TalkData talkData = data.talkDataArray[talkIndex];
            if(talkData == null)
            {
                continue;
            }

            UI_QuestListTalkItem talkItem = m_storyList[Cnt];
            // Stops any slide tween still running on this reused row before a new one is started.
            Util.RemoveiTween(talkItem.gameObject);

            // The prefix is the area id and the story's one-based position across all pages: the
            // third row of page index 1 in area 12 has talkIndex 12 and shows "12-13".
            string prefix = string.Format("{0}-{1}", m_areaInfo.areaId, talkIndex + 1);
            talkItem.Open(talkData, prefix, OnClickTalkItem);
            talkItem.gameObject.SetActive(true);

            // List登場演出
            Vector3 pos = Vector3.up * 180f + Vector3.down * 120f * Cnt;
            // Each row starts 1500 units to the right and slides to its slot in 0.2 s. Each row is
            // delayed 0.1 s more than the one above, so row 9 starts moving at 0.9 s.
            talkItem.transform.localPosition = pos + (Vector3.right * 1500.0f);
            iTween.MoveTo(talkItem.gameObject, iTween.Hash(
                "name", "listmove",
                "position", pos,
                "islocal", true,
                "time", listTime,
                "delay", listWait * Cnt));
        }

        Util.ClearPanelScroll(m_ListPanel, Vector3.zero);

        // Blocks OnButton for 0.4 s; LateUpdate counts this down.
        m_waitListStart = 0.4f;
    }

    /// <summary>
    /// With image true, the loaded texture is shown directly. Otherwise the asset is instantiated
    /// as a prefab under OutGameManager, its child BGCamera is pointed at m_RenderTexture, and that
    /// texture is shown with m_RenderShader. A null asset changes nothing.
    /// </summary>
    public void SetLocationImage(AssetModel asset, bool image)
    {
        if(asset == null)
        {
            return;
        }
        if(image)
        {
            m_TextureLocation.mainTexture = asset.asset as Texture2D;
            m_TextureLocation.gameObject.SetActive(true);
        }
        else
        {
            // ルーンドライバー背景と同じ背景表示
            m_LocationPrefabObject = GameObject.Instantiate(asset.asset as GameObject) as GameObject;
            m_LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
            m_LocationPrefabObject.transform.localPosition = Vector3.zero;
            m_LocationPrefabObject.transform.localScale = Vector3.one;

            Camera bgCamera = m_LocationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>();
            if(bgCamera != null)
            {
                // The viewport rect is saved and written back after targetTexture is assigned, so
                // the camera keeps its original rect while rendering into the texture.
                Rect rect = bgCamera.rect;
                bgCamera.targetTexture = m_RenderTexture;
                bgCamera.rect = rect;
            }

            m_TextureLocation.mainTexture = m_RenderTexture;
            m_TextureLocation.shader = m_RenderShader;
            m_TextureLocation.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the selected mode's background and greys the other circles. It then resets to page 0
    /// and rebuilds the list. The nightmare background and circle appear only when m_isNightmare is
    /// set.
    /// </summary>
    private void changeModeUI(AreaModel.Param.Difficulty diff)
    {
        bool normal = diff == AreaModel.Param.Difficulty.Normal;
        bool hard = diff == AreaModel.Param.Difficulty.Hard;
        bool nightmare = diff == AreaModel.Param.Difficulty.Nightmare;

        m_ObjNormalBG.gameObject.SetActive(normal);
        m_ObjHardBG.gameObject.SetActive(hard);
        m_ObjNightmareBG.gameObject.SetActive(nightmare && m_isNightmare);

        m_SpriteNormalCircleBG.color = m_SpriteNormalCircle.color = normal ? m_clearColor : m_grayColor;
        m_SpriteHardCircleBG.color = m_SpriteHardCircle.color = hard ? m_clearColor : m_grayColor;
        m_SpriteNightmareCircleBG.color = m_SpriteNightmareCircle.color = nightmare ? m_clearColor : m_grayColor;

        m_SpriteNightmareCircle.gameObject.SetActive(m_isNightmare);

        m_currentPage = 0;
        m_currentDiffculty = diff;

        CreateStoryList(m_currentPage, m_currentDiffculty);
    }

    void DestroyStoryList()
    {
        for(int Cnt = 0; Cnt < m_storyList.Count; Cnt++)
        {
            UI_QuestListTalkItem talkItem = m_storyList[Cnt];
            if(talkItem != null)
            {
                Destroy(talkItem.gameObject);
            }
        }
        m_storyList.Clear();
    }

    void OnButton(GameObject obj)
    {
        // All buttons are ignored while play-all runs or while the entrance lock from
        // CreateStoryList is still counting down.
        if(m_isAllStory || m_waitListStart > 0)
        {
            return;
        }

        switch(obj.name)
        {
        case "Button Back":
            Close(()=>
            {
                m_Owner.ChangeView(UI_RuneDriver.ViewType.AreaInfo, m_areaInfo);
            });
            break;

        case "Button All Story":
            OnClickAllStory();
            break;

        case "Button Arrow L":
            CreateStoryList(m_currentPage - 1, m_currentDiffculty);
            break;

        case "Button Arrow R":
            CreateStoryList(m_currentPage + 1, m_currentDiffculty);
            break;

        // The mode cases use the name of the currently shown circle, so clicks cycle Normal to
        // Hard, Hard to Nightmare (or back to Normal when Nightmare has no stories), and Nightmare
        // to Normal.
        case "Normal":
            changeModeUI(AreaModel.Param.Difficulty.Hard);
            break;

        case "Hard":
            changeModeUI(m_isNightmare ? AreaModel.Param.Difficulty.Nightmare : AreaModel.Param.Difficulty.Normal);
            break;

        case "Nightmare":
            changeModeUI(AreaModel.Param.Difficulty.Normal);
            break;
        }
    }

    public void LateUpdate()
    {
        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

        if(m_isAllStory)
        {
            // In play-all mode, the next story starts only after the talk callback has advanced
            // m_nextStoryIndex and the 0.2 s wait armed by the next callback has passed.
            if(m_nextStoryIndex != m_storyIndex)
            {
                m_waitNextStory -= deltaTime;

                if(m_waitNextStory < 0.0f)
                {
                    m_storyIndex = m_nextStoryIndex;

                    PlayAllStory();
                }
            }
        }

        if(m_waitListStart > 0)
        {
            m_waitListStart -= deltaTime;
        }

        // The restore fires once, when the timer drops below zero, and plays the saved BGM only if
        // a different one is current. The click handlers set the timer to zero to cancel a pending
        // restore.
        if(m_changeBGM > 0)
        {
            m_changeBGM -= deltaTime;

            if(m_changeBGM < 0)
            {
                if(Singleton<SoundManager>.I.m_LastBgm != m_prevBGM)
                {
                    Singleton<SoundManager>.I.Play(m_prevBGM, true);
                }
            }
        }
    }

    void OnClickTalkItem(UI_QuestListTalkItem item, string talkName)
    {
        if(m_isAllStory)
        {
            return;
        }

        // Cancels any pending BGM restore while this talk plays; its completion callback schedules
        // the restore 0.2 s later.
        m_changeBGM = 0;

        Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, gameObject, () =>
        {
            m_changeBGM = 0.2f;
        });
    }

    /// <summary>
    /// Plays the talk at m_storyIndex for the current difficulty. When the first callback reports
    /// isend, play-all ends and the area, difficulty and script are saved for resuming. Each call
    /// of that callback advances m_nextStoryIndex. The second callback arms the 0.2 s wait when
    /// next is true. An index past the list ends play-all and schedules the BGM restore.
    /// </summary>
    void PlayAllStory()
    {
        var data = m_Owner.AreaTalk.talkDataModeArray.Find(o => o.mode == (int)m_currentDiffculty);

        if(data != null && data.talkDataArray.Count > 0 && m_storyIndex < data.talkDataArray.Count)
        {
            string talkData = data.talkDataArray[m_storyIndex].scriptName;
            Singleton<UIManager>.I.CommonUI.OpenTalkFromWorld(talkData, gameObject, (bool isend) =>
            {
                if(isend)
                {
                    m_isAllStory = false;

                    Singleton<GlobalDataManager>.I.m_CommonSaveData.runeDriverAreaId = m_areaInfo.areaId;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.runeDriverDifficulty = (int)m_currentDiffculty;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.runeDriverTalkScript = talkData;

                    m_changeBGM = 0.2f;
                }

                m_nextStoryIndex++;
            }, (bool next) =>
            {
                if(next)
                {
                    m_waitNextStory = 0.2f;
                }
            });
        }
        else
        {
            m_isAllStory = false;
            m_changeBGM = 0.2f;
        }
    }

    void OnClickAllStory()
    {
        // Cancels any pending BGM restore before play-all begins.
        m_changeBGM = 0;

        System.Action onStart = () =>
        {
            m_storyIndex = 0;
            m_nextStoryIndex = 0;
            m_isAllStory = true;

            PlayAllStory();
        };

        // With resume data saved, the talks of the current difficulty are scanned for the first
        // one IsCheckRuneDriverTalk matches. Both cursor indices are left on the last index
        // checked.
        if(Singleton<GlobalDataManager>.I.m_CommonSaveData.IsHaveRuneDriverTalkSaveData())
        {
            var data = m_Owner.AreaTalk.talkDataModeArray.Find(o => o.mode == (int)m_currentDiffculty);
            AreaTalkModel.TalkData target = null;

            bool haveData = false;
            for(int i = 0; i < data.talkDataArray.Count; i++)
            {
                target = data.talkDataArray[i];

                m_storyIndex = m_nextStoryIndex = i;

                if(target == null)
                {
                    continue;
                }

                if(Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckRuneDriverTalk(target.scriptName, m_areaInfo.areaId, (int)m_currentDiffculty))
                {
                    haveData = true;
                    break;
                }
            }

            // Yes resumes from the matched index. No restarts from index 0 through onStart. Either
            // way, the saved resume data is then reset to -1, -1 and an empty script name.
            if(target != null && haveData == true)
            {
                string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TALK_RESTART);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result r) =>
                {
                    if(r == Dialog.Result.Yes)
                    {
                        m_isAllStory = true;
                        PlayAllStory();
                    }
                    else
                    {
                        onStart.Invoke();
                    }

                    Singleton<GlobalDataManager>.I.m_CommonSaveData.runeDriverAreaId = -1;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.runeDriverDifficulty = -1;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.runeDriverTalkScript = string.Empty;

                }, false);
            }
            else
            {
                onStart.Invoke();
            }
        }
        else
        {
            onStart.Invoke();
        }
    }

    // ユーザ名入力イベント.
    void InputUserName(UI_Talk talk)
    {
        // 名前変更済みならスキップ.
        if(Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            // A player whose name is already changed skips this step by advancing the talk;
            // otherwise nothing is done here.
            talk.Next();
            return;
        }
    }

    void OpenRewardChara(UI_Talk.OpenRewardCharaRequest request)
    {
        // The reward character step is skipped by advancing the talk when one is given.
        UI_Talk talk = request.talk;
        if(talk != null)
        {
            talk.Next();
        }
    }

    /// <summary>
    /// Plays a cut scene inside a talk. The BGM is set or stopped even when no talk is given. The
    /// talk and both UI cameras are hidden, the SE is played, and the cut scene is loaded,
    /// instantiated and played. Sleep is disabled while it runs.
    /// </summary>
    void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
    {
        // 再生するBGMの指定がない場合、BGMを停止
        if(request.bgmIndex == SoundManager.BGM.None)
        {
            Singleton<SoundManager>.I.StopBGM(0f);
        }
        else
        {
            Singleton<SoundManager>.I.Play(request.bgmIndex);
        }


        string pathCutScene = request.pathCutScene;
        UI_Talk talk = request.talk;
        if(talk == null) return;

        // 演出中は表示を消しておく
        talk.gameObject.SetActive(false);
        Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
        Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);

        // 演出中のSE
        if(request.isSpitSE)
        {
            Singleton<SoundManager>.I.PlaySplitSE(request.seName, true);
        }
        else
        {
            Singleton<SoundManager>.I.PlaySE(request.seName, true);
        }

        // カットシーン再生
        Object obj = Singleton<ResourceManager>.I.Load(pathCutScene);
        GameObject cutScene = GameObject.Instantiate(obj) as GameObject;
        Singleton<CutSceneManager>.I.Play(cutScene, null, true);

        // もしアクションポイントのファイル名が設定されていたら追加する
        if(!string.IsNullOrEmpty(request.actionFile))
        {
            Singleton<CutSceneManager>.I.SetActionObjectTable(request.actionFile);
        }

        // カメラが邪魔してること示す(下にずらす)
        cutScene.transform.localPosition = Vector3.down * 2000.0f;

        // スリープさせない
        Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0.0f);

        // On completion, the looping SE is stopped and the cameras are restored. The sleep timeout
        // is set to 30 s, the cut-scene resource is unloaded, and the talk is shown and advanced.
        Singleton<CutSceneManager>.I.onComplete = ()=>
        {
            // 再生し終えたらトークを再開
            Singleton<SoundManager>.I.StopSELoop();
            Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
            Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
            Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30.0f);
            Singleton<ResourceManager>.I.Unload(pathCutScene, this);
            talk.gameObject.SetActive(true);
            talk.Next();
        };
    }
}
