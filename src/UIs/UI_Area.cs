/*
 * Runs the area map screen's tutorial prompts, camera zoom, opening screen effect and character
 * walk, as one part of UI_Area whose fields (m_MapInfo, m_AreaLocations, m_CurrentLocationNo and
 * others) carry the state the methods share. The tutorial methods open a talk dialog once per
 * saved flag and put a finger pointer prefab on the button the player should press next.
 * MapInAnimation and MapOutAnimation tween the 3D camera and the horizon with iTween and share
 * m_hasCompletedZoom as a lock, so only one zoom runs at a time. m_doesNeedMapInAnimation is set
 * by SetupMapInAnimationFirst and cleared by MapInAnimationFirst, and it decides whether the
 * opening zoom and the screen effect play. WalkCharacter turns a location id into an index, builds
 * a route from each location's previous-location link through GetLocationPath, and tweens the
 * character along it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class UI_Area : UIController
{
    //
    // チュートリアル関連メソッド
    //
    void TutorialFriendTalkEvent()
    {
        // The talk opens only while the helper-select tutorial step is active and the
        // "quest_helper" flag is not yet saved. The flag is written only in the close callback
        // below, so a talk that is never closed will show again next time.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsHelperSelectTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_helper"))
        {
            // CreateSimpleTalk destroys any talk that is still open before it builds this one, so
            // m_SimpleTalk always holds at most one dialog.
            UI_SimpleTalk st = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();

            // 短いトーク その１
            {
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_0);
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);
            }

            // 短いトーク その２
            {
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_1);
                // Both pages use the same speaker id, so the two messages read as one character
                // talking.
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);
            }

            // On close the flag is saved first, then DestroySimpleTalk removes the dialog and
            // clears m_SimpleTalk.
            st.Open( openInfo, () =>
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("quest_helper");
                DestroySimpleTalk();
            });
        }
    }

    void TutorialDeckTalkEvent()
    {
        // This follows the same once-only pattern as the helper talk, keyed on the deck-select
        // step and the "quest_deck" flag, with a single page.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_deck"))
        {
            UI_SimpleTalk st = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();

            {
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_GOTO_QUEST);
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);
            }


            st.Open( openInfo, () =>
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("quest_deck");
				DestroySimpleTalk ();
            });
        }
    }

    /// <summary>
    /// The pointer prefab is parented under the given object and its local position is zeroed, so
    /// it sits on that object's origin. The caller owns the returned object and must Destroy it.
    /// </summary>
    GameObject CreateFinger(GameObject parent)
    {
        //指
        GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    void TutorialMapFinger()
    {
        // During the quest tutorial the pointer goes on the last entry of m_AreaLocations. The
        // other finger methods compare m_CurrentLocationNo against this same index. The count
        // check keeps an empty list from being indexed at -1.
        if(Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() && m_AreaLocations.Count > 0)
        {
            m_AreaLocations[m_AreaLocations.Count-1].CreateTutorialFinger( m_MapInfo.m_Buttons, 5 );
        }
    }

    void TutorialLocationFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial())
        {
            // The old pointer is destroyed and cleared before a new one is made, so repeated calls
            // never leave two pointers on screen.
            if (m_FingerObjLocation != null)
            {
                Destroy(m_FingerObjLocation);
                m_FingerObjLocation = null;
            }

            if (m_LocationInfo.m_QuestListItems.Count > 0)
            {
                // On the last location the pointer goes on the first quest row; anywhere else it
                // goes on the back button, which leads the player away from the wrong location.
                if (m_CurrentLocationNo == m_AreaLocations.Count - 1)
                {
                    m_FingerObjLocation = CreateFinger(m_LocationInfo.m_QuestListItems[0].gameObject);
                }
                else
                {
                    m_FingerObjLocation = CreateFinger(m_LocationInfo.m_BtnBack.gameObject);
                }
            }
        }
    }

    void TutorialFriendFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial())
        {
            if (m_FingerObjFriend != null)
            {
                Destroy(m_FingerObjFriend);
                m_FingerObjFriend = null;
            }

            if (m_FriendInfo.m_FriendListItems.Count > 0)
            {
                // These lines keep only the quests of the current location, in list order, so
                // qr[0] is that location's first quest. This step expects at least one matching
                // quest.
                var qs = m_LocationInfo.m_Quests.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
                var qr = qs.ToList();

                // The pointer goes on the first helper only when the player is on the last
                // location and has picked that location's first quest; in every other case it goes
                // on the back button.
                if (m_CurrentLocationNo == m_AreaLocations.Count - 1 &&
                    Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == qr[0].questId)
                {
                    m_FingerObjFriend = CreateFinger(m_FriendInfo.m_FriendListItems[0].GetGameObject());
                }else{
                    m_FingerObjFriend = CreateFinger(m_FriendInfo.m_BtnBack.gameObject);
                }
            }
        }
    }

    void TutorialDeckFinger()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial())
        {
            if (m_FingerObjDeck != null)
            {
                Destroy(m_FingerObjDeck);
                m_FingerObjDeck = null;
            }

            // The same filter as in TutorialFriendFinger; qr[0] again needs a quest in the current
            // location.
            var qs = m_LocationInfo.m_Quests.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
            var qr = qs.ToList();

            // The same condition as the friend pointer, but a match points at the deck OK button
            // instead of the first helper.
            if (m_CurrentLocationNo == m_AreaLocations.Count - 1 &&
                Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == qr[0].questId)
            {
                m_FingerObjDeck = CreateFinger(m_DeckInfo.m_ButtonOK.gameObject);
            }else{
                m_FingerObjDeck = CreateFinger(m_DeckInfo.m_BtnBack.gameObject);
            }
        }
    }


    //専用トーク
    UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Any earlier talk is closed first, so the returned component is the only live dialog.
        DestroySimpleTalk();

        GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        // Setting the parent keeps the world transform, so the scale is reset to one afterwards.
        // The position is left as the prefab placed it.
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();

        return m_SimpleTalk;
    }

    void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Any index wraps into the three view modes by modulo; for example, 4 % 3 gives mode 1. Every
    /// quest row gets that mode, and the wrapped value is returned so the caller can store it
    /// instead of the raw index.
    /// </summary>
    int ChangeQuestViewMode(int modeIndex)
    {
        UI_QuestListItem.ViewMode mde = (UI_QuestListItem.ViewMode)(modeIndex % 3);
        for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; ++i)
        {
            UI_QuestListItem item = m_LocationInfo.m_QuestListItems[ i ];
            item.ChangeViewMode( mde );
        }

        return (int)mde;
    }

    //エリアカメラズーム、ピンチ対応用
    void OnPinch( PinchInfo info )
    {
        // The pinch magnitude is signed. Above +threshold the camera zooms out, and below
        // -threshold it zooms in. Values inside the band do nothing, and both branches are skipped
        // while UseCameraControl is true.
        float magnitude = info.magnitude;
        if( magnitude > m_MapInfo.m_PinchThreshold )
        {
            if( m_MapInfo.UseCameraControl == false )
            {
                MapOutAnimation( 1.0f, 0.0f, iTween.EaseType.linear );
            }
        }
        else if( magnitude < -m_MapInfo.m_PinchThreshold )
        {
            if( m_MapInfo.UseCameraControl == false )
            {
                MapInAnimation( 1.0f, 0.0f, iTween.EaseType.linear );
            }
        }
    }

    void SetupMapInAnimationFirst()
    {
        // With camera control on, no opening zoom is prepared and m_doesNeedMapInAnimation keeps
        // its current value.
        if( m_MapInfo.UseCameraControl == true )
        {
            return;
        }
        // This flag tells ShowScreenEffectProcess and MapInAnimationFirst that the opening zoom-in
        // is still pending.
        m_doesNeedMapInAnimation = true;

        Vector3 cameraPosition = m_MapInfo.m_3DCamera.transform.localPosition;
        // The start pose is the zoomed-out view: the camera keeps its x, sits at y 0 and z -1000,
        // and has no rotation. When the area has zoom params, the zoom-out y and z replace those
        // values, and its x becomes the pitch.
        Vector3 newCameraPosition = new Vector3(cameraPosition.x, 0f, -1000f);
        Quaternion newCameraRotation = Quaternion.Euler(Vector3.zero);

        if (m_MapInfo.HasCameraZoomParam)
        {
            newCameraPosition.y = m_MapInfo.CameraZoomOutParam.y;
            newCameraPosition.z = m_MapInfo.CameraZoomOutParam.z;
            newCameraRotation = Quaternion.Euler(new Vector3(m_MapInfo.CameraZoomOutParam.x, 0, 0));
        }
        // 地平線は特に特殊なパラメータはない
        Vector3 horizonPosition = m_MapInfo.m_Holizon.transform.localPosition;
        // The horizon is raised to y 128 here. MapInAnimation later tweens it to y 0, and
        // MapOutAnimation tweens it to y 256.
        Vector3 newHorizonPosition = new Vector3(
            horizonPosition.x, 128f,
            m_MapInfo.m_Holizon.transform.localPosition.z);

        m_MapInfo.m_3DCamera.transform.localPosition = newCameraPosition;
        m_MapInfo.m_3DCamera.transform.localRotation = newCameraRotation;
        m_MapInfo.m_Holizon.transform.localPosition = newHorizonPosition;
    }

    void ShowScreenEffectProcess(Action onComplete)
    {
        // 早期に抜けるなら、即座に完了扱い
        AreaExtendData.BasicParam.UIEnvironmentScreenEffect envScreenEffect = m_MapInfo.EnvScreenEffect;
        // The callback fires at once unless the opening zoom is pending and the area's screen
        // effect is of type ZOOM, so callers can chain on it without checking.
        if (m_doesNeedMapInAnimation == false ||
            envScreenEffect == null ||
            (AreaExtendData.BasicParam.UIEnvironmentScreenEffect.EffectType)envScreenEffect.effectType != AreaExtendData.BasicParam.UIEnvironmentScreenEffect.EffectType.ZOOM)
        {
            Util.SafeInvoke(onComplete);
            return;
        }

        // The root's position is saved, then the root, camera and horizon are put at a fixed pose.
        // WaitForEnvScreenEffect later tweens the root back to the saved position.
        Vector3 currentCameraPosition = m_MapInfo.m_3DRoot.transform.localPosition;
        m_MapInfo.m_3DRoot.transform.localPosition = Vector3.zero;

        m_MapInfo.m_3DCamera.transform.localPosition = new Vector3(0f, -512f, -1900f);
        m_MapInfo.m_3DCamera.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        m_MapInfo.m_Holizon.transform.localPosition = Vector3.zero;

        float targetPositionX = 1;
        float dropDuration = 0.8f;
        // effectValue is read as a comma list. When it has at least two parts, the first replaces
        // targetPositionX and the second replaces dropDuration; otherwise the defaults 1 and 0.8
        // stay. float.Parse throws on text that is not a number in the current culture.
        if (string.IsNullOrEmpty(envScreenEffect.effectValue) == false)
        {
            string[] paramArray = envScreenEffect.effectValue.Split(',');
            if (paramArray.Length >= 2)
            {
                targetPositionX = float.Parse(paramArray[0]);
                dropDuration = float.Parse(paramArray[1]);
            }
        }
        // targetPositionX is passed as the coroutine's tween time, and dropDuration as the wait
        // that starts once the tween starts.
        StartCoroutine(WaitForEnvScreenEffect(onComplete, currentCameraPosition, targetPositionX, dropDuration));
    }

    private System.Collections.IEnumerator WaitForEnvScreenEffect(Action onComplete, Vector3 pos, float moveDuration, float waitDuration)
    {
        // The loop polls once per frame and goes on only when EnvScreenEffectController converts
        // to false.
        while ((bool)m_MapInfo.EnvScreenEffectController)
        {
            yield return null;
        }

        iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash(
            "x", pos.x, "y", pos.y, "z", pos.z,
            "islocal", true, "easetype", iTween.EaseType.linear, "time", moveDuration));

        // The wait starts when the move tween starts, not when it ends, so onComplete fires before
        // the root arrives if waitDuration is shorter than moveDuration.
        yield return new WaitForSeconds(waitDuration);

        Util.SafeInvoke(onComplete);
    }

    /// <summary>
    /// This method shows the area menu, web links, event buttons and event status, then starts the
    /// opening zoom-in if one is pending.
    /// </summary>
    void MapInAnimationFirst(Action onComplete = null)
    {
        float cameraZoomOutTime = 1.2f;
        float cameraZoomOutDelay = 0.4f;

        // この時点では、現在選ばれているリストをめくれないので、
        // 一旦自前で計算して選ばれているエリア定義ラベルを作成する
        {
            // A seen-key is built per area and difficulty; for example, area 12 on Hard gives
            // "area_in_camera_12_hard". A difficulty outside the three cases leaves the suffix
            // empty. On the first visit the key is saved and the slower 1.2 s zoom runs after 0.4
            // s; on later visits the zoom takes 0.72 s after a 0.2 s delay.
            string difficultyType = string.Empty;
            switch ((AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue)
            {
                case AreaModel.Param.Difficulty.Normal:
                    difficultyType = "norm";
                    break;

                case AreaModel.Param.Difficulty.Hard:
                    difficultyType = "hard";
                    break;

                case AreaModel.Param.Difficulty.Nightmare:
                    difficultyType = "nitm";
                    break;

                default:
                    break;
            }

            int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
            string areaIdentifier = string.Format("area_in_camera_{0}_{1}", areaId, difficultyType);
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(areaIdentifier))
            {
                cameraZoomOutTime = 0.72f;
                cameraZoomOutDelay = 0.2f;
            }
            else
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(areaIdentifier);
            }
        }

        // When the opening zoom is pending, the menu, web links and event buttons wait 0.4 s, so
        // they appear while the camera moves; otherwise they show at once.
        float menuOpenDelay = 0f;        
        if(m_doesNeedMapInAnimation == true)
        {
            menuOpenDelay = 0.4f;
        }

        // The menu's buttons are disabled in the show-complete callback, after the 0.5 s show has
        // finished.
        m_MapInfo.m_AreaMenu.Show(0.5f, menuOpenDelay, ()=>
        {
            m_MapInfo.m_AreaMenu.SetButtonEnable(false);
        });
        m_MapInfo.m_AreaMenu.ResetMenu(CreateSliderMenuContext());

        m_MapInfo.m_AreaBalloon.gameObject.SetActive(true);

        if (m_MapInfo.m_LinkToWebList != null)
            m_MapInfo.m_LinkToWebList.Show(menuOpenDelay);

        // イベントリストの表示
        if (m_AreaEventUIList != null)
        {
            m_AreaEventUIList.SetEventButtonPosition(menuOpenDelay);
        }

        if (m_eventStatus != null)
        {
            m_eventStatus.Show(true);
        }

        // The callback fires at once when camera control is on or no zoom is pending. Otherwise
        // the flag is cleared before the zoom starts, so the opening zoom runs only once.
        if( m_MapInfo.UseCameraControl == true || m_doesNeedMapInAnimation == false )
        {
            Util.SafeInvoke( onComplete );
            return;
        }
        m_doesNeedMapInAnimation = false;

        // If another zoom still holds the lock, MapInAnimation returns early and onComplete is
        // never called.
        MapInAnimation( cameraZoomOutTime, cameraZoomOutDelay, iTween.EaseType.easeInOutSine, onComplete );
    }

    private UI_AreaMenu.Context CreateSliderMenuContext()
    {
        AreaExtendData.SliderMenuParam sliderParam = m_MapInfo.GetSliderMenuParam();
        UI_AreaMenu.Context returnValue = new UI_AreaMenu.Context();
        // showUIOff is false when the area has no slider menu param.
        returnValue.showUIOff = sliderParam != null && sliderParam.showUIOff;
        return returnValue;
    }

    void MapInAnimation( float sec = 1.0f, float delay = 0.0f, iTween.EaseType easetype = iTween.EaseType.linear, Action onComplete = null )
    {
        // m_hasCompletedZoom is the lock shared with MapOutAnimation. A request that arrives while
        // a zoom tween is running is dropped. The lock is released only by the move tween's
        // oncomplete.
        if (!m_hasCompletedZoom)
        {
            return;
        }
        m_hasCompletedZoom = false;

        // The caller's callback is wrapped so the lock is released after it runs, whether or not
        // one was given.
        Action onCompleteFunc = delegate
        {
            if (onComplete != null)
            {
                onComplete();
            }

            m_hasCompletedZoom = true;
        };

		int cameraZoomInY = -450;
        int cameraZoomInZ = -400;
        int cameraZoomInX = -45;
        int specifyZoomInY = -250;
        int specifyZoomInZ = -520;
        int specifyZoomInX = 340;

        // The target pose comes from three tiers, and each later tier overrides the earlier ones.
        // First come the hard-coded values, which differ for specify areas. Next come the
        // Inspector zoom-in params for y, z and pitch. Last comes the area master's nearCamera,
        // which sets all six values.
        bool isSpecifyArea = m_MapInfo.IsSpecifyArea;

        //最終的なカメラ位置
        float px = 0.0f;
        float py = isSpecifyArea ? specifyZoomInY : cameraZoomInY;
        float pz = isSpecifyArea ? specifyZoomInZ : cameraZoomInZ;

        //最終的なカメラ角度
        float rx = isSpecifyArea ? specifyZoomInX : cameraZoomInX;
		float ry = 0.0f;
		float rz = 0.0f;

        // Inspector の Root/Common で設定可能か (v1)
        if( m_MapInfo.HasCameraZoomParam == true )
        {
            Vector3 param = m_MapInfo.CameraZoomInParam;
            py = param.y;
            pz = param.z;
            rx = param.x;
        }

        // エリアマスタから取得できるか (v2)
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle != null)
        {
            // The rotate tween below calls OnUpdateCameraMove on every update, so the sunlight
            // alpha follows the camera pitch during the zoom.
            Vector3 pos = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.nearCamera.pos;
            Vector3 rot = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.nearCamera.rot;
            px = pos.x;
            py = pos.y;
            pz = pos.z;
            rx = rot.x;
            ry = rot.y;
            rz = rot.z;
        }

        // カメラ位置
        iTween.MoveTo( m_MapInfo.m_3DCamera.gameObject, iTween.Hash( 
            "x",  px, "y",  py, "z",  pz,
            "islocal", true, "easetype", easetype, "delay", delay, "time", sec, 
            "oncomplete", onCompleteFunc ) 
        );

        // カメラ回転
        iTween.RotateTo( m_MapInfo.m_3DCamera.gameObject, iTween.Hash( 
            "x", rx, "y", ry, "z", rz,
            "islocal", true, "easetype", easetype, "delay", delay, "time", sec,
            "onupdate", "OnUpdateCameraMove", "onupdatetarget", gameObject) 
        );

        // 地平線
        iTween.MoveTo( m_MapInfo.m_Holizon.gameObject, iTween.Hash( "y", 0, 
            "islocal", true, "easetype", easetype, "delay", delay, "time", sec ) 
        );
    }

    void MapOutAnimation( float sec = 1.0f, float delay = 0.0f, iTween.EaseType easetype = iTween.EaseType.linear )
    {
        // The zoom-out defaults are centered at z -800 with no rotation. The Inspector params and
        // then the area master's distantCamera override them, in the same order as MapInAnimation.
        float px = 0.0f;
        float py = 0.0f;
        float pz = -800.0f;

        float rx = 0.0f;
        float ry = 0.0f;
        float rz = 0.0f;

        // Inspector の Root/Common で設定可能か (v1)
        if( m_MapInfo.HasCameraZoomParam == true )
        {
            py  = m_MapInfo.CameraZoomOutParam.y;
            pz  = m_MapInfo.CameraZoomOutParam.z;
            rx  = m_MapInfo.CameraZoomOutParam.x;
        }

        // These values are worked out before the lock check, so a request that is dropped here
        // still reads the zoom params but starts no tween.
        if (!m_hasCompletedZoom)
        {
            return;
        }
        m_hasCompletedZoom = false;

        System.Action onComplete = () =>
        {
            m_hasCompletedZoom = true;
        };

        // エリアマスタから取得できるか (v2)
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle != null)
        {
            Vector3 pos = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.distantCamera.pos;
            Vector3 rot = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.distantCamera.rot;
            px = pos.x;
            py = pos.y;
            pz = pos.z;
            rx = rot.x;
            ry = rot.y;
            rz = rot.z;
        }

        // カメラ位置
        iTween.MoveTo( m_MapInfo.m_3DCamera.gameObject, iTween.Hash( 
            "x", px, "y", py, "z", pz, 
            "islocal", true, "easetype", easetype, "delay", delay, "time", sec ,
            "oncomplete", onComplete) 
        );

        // カメラ回転
        iTween.RotateTo( m_MapInfo.m_3DCamera.gameObject, iTween.Hash( 
            "x", rx, "y", ry, "z", rz,
            "islocal", true, "easetype", easetype, "delay", delay, "time", sec,
            "onupdate", "OnUpdateCameraMove", "onupdatetarget", gameObject ) 
        );

        // 地平線
        iTween.MoveTo( m_MapInfo.m_Holizon.gameObject, iTween.Hash( "y", 256, 
            "islocal", true, "easetype", easetype, "delay", delay, "time", sec ) 
        );
    }

    /// <summary>
    /// The coroutine checks once per frame, at frame end, until the location image has a texture,
    /// and has no timeout. onComplete runs on the same frame the texture first appears.
    /// </summary>
    public IEnumerator WaitLocationTextureLoad( Action onComplete )
    {
        while( m_LocationInfo.m_TextureImage.mainTexture == null )
        {
            yield return new WaitForEndOfFrame();
        }

        onComplete();
    }

	/// <summary>
	/// This delays onComplete until the end of the current frame.
	/// </summary>
	private IEnumerator WaitOneFrame( Action onComplete )
	{
		yield return new WaitForEndOfFrame();
		onComplete();
	}

    /// <summary>
    /// isEnabled is polled once per frame, and onComplete runs on the first frame it returns true.
    /// If the condition is already true, the callback still runs only when the coroutine first
    /// steps.
    /// </summary>
    private IEnumerator WaitForEnabled(Func<bool> isEnabled, Action onComplete)
    {
        while (isEnabled() == false)
        {
            yield return null;
        }
        onComplete();
    }

    void MoveCameraToCurrentLocation(Action onComplete)
    {
        // m_CurrentLocationNo must be a valid index into m_AreaLocations.
        StartCoroutine(MoveCameraToPosition(m_AreaLocations[m_CurrentLocationNo].transform.localPosition, onComplete));
    }

    IEnumerator MoveCameraToPosition( Vector3 pos, Action onComplete = null )
    {
        // The root moves opposite to the location so the location ends up at m_Ofs. For example,
        // pos (300,100,0) with m_Ofs (100,0,0) gives a root target of (-200,-100,0).
        Vector3 tpos = (pos - m_Ofs) * ( -1.0f );

        iTween.MoveTo( m_MapInfo.m_3DRoot.gameObject, iTween.Hash( 
            "position", tpos, "islocal", true, "time", m_CameraTime, "delay", m_CameraDelay, 
            "onupdate", new Action<float>((rate) =>
            {
                // clipOffset is kept equal to the negated root position on every tween update, and
                // once more on completion, so the last frame matches too.
                m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
            }),
            "oncomplete", new Action(() =>
            {
                m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
            })
        ) );

        // The coroutine waits for the tween's total time plus delay rather than using the tween
        // callback, then calls onComplete if one was given.
        yield return new WaitForSeconds( m_CameraTime + m_CameraDelay );

        if( onComplete != null )
        {
            onComplete();
        }
    }

    void OnUpdateCameraMove()
    {
        if( m_Sunlight == null )
            return;

        // DeltaAngle maps the euler pitch into -180..180, so 350 becomes -10. The alpha is then
        // |rx| / 45; for example, a pitch of -45 gives 1 and a pitch of 0 gives 0. Pitches beyond
        // 45 give an alpha above 1.
        float rx = Mathf.DeltaAngle( 0.0f, m_MapInfo.m_3DCamera.transform.localRotation.eulerAngles.x );
        m_Sunlight.GetComponent<Sunlight>().alpha = Mathf.Abs( rx ) / 45.0f;
    }

    /// <summary>
    /// The method walks prevLocationId links back from startNo and from endNo, finds the first
    /// index both chains share, and joins the start chain up to that junction with the end chain
    /// from there. For example, if 1's prev is 0, 2's prev is 1 and 3's prev is 1, then start 2 and
    /// end 3 give path1 [2,1,0] and reversed path2 [0,1,3]. The junction is 1, so the result is
    /// [2,1] + [1,3], which Distinct turns into [2,1,3].
    /// </summary>
    IList GetLocationPath( int startNo, int endNo )
    {
        // 探索開始
        var path1 = new List<Int32>();
        var path2 = new List<Int32>();

        // lid2no maps each locationId to its index in m_AreaLocations. Locations without a param
        // are left out, and a duplicate locationId makes Add throw.
        var lid2no = new Dictionary<int, int>();
        for ( int i = 0; i < m_AreaLocations.Count; i++ ) 
        {
            var location = m_AreaLocations[i];
            if ( location.LocationParam == null ) continue;
            lid2no.Add(location.LocationParam.locationId, i);
        }

        // start
        var trg = startNo;
        // The chain always begins with startNo itself. It stops at a location with no param, at a
        // prev id outside this area, or after startNo + 1 steps at most.
        for ( int i = 0; i <= startNo; i++ ) 
        {
            path1.Add(trg);
            if ( m_AreaLocations[trg].LocationParam == null ) break;
            var prevLocationId = m_AreaLocations[trg].LocationParam.prevLocationId;
            if ( lid2no.ContainsKey(prevLocationId) ) {
                trg = lid2no[prevLocationId];
            } else {
                break;
            }
        }

        // end
        trg = endNo;
        for ( int i = 0; i <= endNo; i++ ) 
        {
            path2.Add(trg);
            if ( m_AreaLocations[trg].LocationParam == null ) break;
            var prevLocationId = m_AreaLocations[trg].LocationParam.prevLocationId;
            if ( lid2no.ContainsKey(prevLocationId) ) {
                trg = lid2no[prevLocationId];
            } else {
                break;
            }
        }

        // Reversing makes the end chain run from its root toward endNo, so it can follow the start
        // chain.
        path2.Reverse();
        // ルートとして採用する値
        int path1Start = 0;
        int path1End = path1.Count-1;
        int path2Start = 0;
        int path2End = path2.Count-1;

        // 同じ値があったら、そこを採用する
        for ( int i = 0; i < path1.Count; i++ ) 
        {
            // The first path1 entry that also appears in path2 is the junction nearest the start.
            // If the chains share nothing, both are kept whole and simply joined.
            var p1 = path1[i];
            if( path2.Contains(p1) == true )
            {
                path1End = path1.IndexOf(p1);
                path2Start = path2.IndexOf(p1);
                break;
            }
        }



        // Distinct removes the junction index, which appears at the end of the first range and the
        // start of the second.
        return path1.GetRange(path1Start,path1End-path1Start+1).Concat(path2.GetRange(path2Start,path2End-path2Start+1)).Distinct().ToList();
    }

    public void WalkCharacter( int locationId )
    {
        // Each location is paired with its index, and the first one whose locationId matches is
        // used. An unknown id, or locations with no param, leave everything unchanged.
        var locations = m_AreaLocations.Select( (areaLocation,i) => new { location=areaLocation, index=i } );
        var loc = locations.FirstOrDefault(lv => lv.location.LocationParam != null && lv.location.LocationParam.locationId == locationId );
        if ( loc != null ) {
            // 移動先のlocationが発見できた場合
            int index = loc.index;

            // The walk starts from the old index before m_CurrentLocationNo changes. The animation
            // then stops on the old location and plays on the new one.
            WalkCharacter( m_CurrentLocationNo, index );
            m_AreaLocations[ m_CurrentLocationNo ].StopAnimation();
            m_CurrentLocationNo = index;
            m_AreaLocations[ m_CurrentLocationNo ].PlayAnimation();
        }
    }

    //キャラクター歩かせる
    void WalkCharacter( int startNo, int endNo )
    {
        // Nothing moves when there is no character or when start and end are the same.
        if( m_MapInfo.m_Character == null )
        {
            return;
        }

        if( startNo == endNo )
        {
            return;
        }

        // 巡回移動ルートの作成
        m_MapInfo.m_TweenPath.nodes = new List<Vector3>();
        // A negative startNo means the character appears rather than walks. The path is two
        // identical nodes on the end location, so the tween places the character there.
        if ( startNo < 0 ) {
            // 出現移動
            m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[ endNo ].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
            m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[ endNo ].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
        }else{
            // 通常移動
            var path = (List<Int32>)GetLocationPath( startNo, endNo );
            for (int i = 0 ; i < path.Count ;i++ )
            {
                var no = path[i];
                var vec = m_AreaLocations[ no ].transform.localPosition;
                if ( no == startNo || no == endNo ) {
                    vec = vec + m_MapInfo.m_TestCharaPosAdjust;
                }
                m_MapInfo.m_TweenPath.nodes.Add(vec);
            }
        }


        // 移動速度は一定でいきたいので
        // test用に上げたものに一致するようにしておく
        // 向き補正が入らない歩行の場合、何度回っても向き補正は発生しないようにする
        float slant = m_MapInfo.CharaSlant;
        // The map's slant is used unless the quest list's changeUnitInfo has a modelId above 0, in
        // which case that unit's slant replaces it.
        QuestListModel.ChangeUnitInfo changeUnitInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.changeUnitInfo;
        if (changeUnitInfo.modelId > 0)
        {
            slant = changeUnitInfo.characterSlant;
        }

        // iTweenは、onUpdateを毎フレーム常に呼ぶとは限らないので、前回どこにいたかを覚えておくことで、移動方向を逆算する
        Vector3 oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;

        // １マス移動での、座標による向き補正
        iTween.MoveTo(m_MapInfo.m_CharacterAdjust.gameObject, iTween.Hash(        // ここは出現移動も通常移動も共通
            "path" , iTweenPath.GetPath( "Path" ), "speed" , m_TestCharaWalkSpeed, 
            "islocal", true, "movetopath", false, "easetype", iTween.EaseType.linear,
            "onstart", new Action(() =>
            {
                // The run motion starts when the tween starts, including for the appear move.
                m_MapInfo.m_Character.PlayMotionRun();
            }),
            // 歩行中の進行方向の補正
            "onupdate", new Action(() =>
            {
                float y;

                // The heading comes from the change in position since the last update. A zero
                // change returns early and keeps both the previous facing and oldPosition.
                Vector3 currentPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;

                Vector3 vec = currentPosition - oldPosition;
                if (vec.sqrMagnitude <= 0)
                {
                    // 移動していないなら、何もしない
                    return;
                }

                // Atan2 gives the heading in degrees in the x-y plane, and the 90 offset turns it
                // into a turn about the down axis. For example, a move along +x gives 0 - 90 =
                // -90, and a move along +y gives 0.
                float angle = Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
                y = angle - 90f;

                // The tilt about x is applied on top of the turn, so the slant stays the same
                // whichever way the character faces.
                m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis( slant, Vector3.right ) * Quaternion.AngleAxis( y, Vector3.down );

                oldPosition = currentPosition;
            }),
            "oncomplete", new Action(() =>
            {
                // On arrival the character always turns to face 180 degrees, keeps the same slant,
                // and switches to idle.
                float angle = 180f;

                
                m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis( slant, Vector3.right ) * Quaternion.AngleAxis( angle, Vector3.down );
                m_MapInfo.m_Character.PlayMotionIdle();
            })
        ) );
    }

    void InputUserName(UI_Talk talk)
    {
        // A player who has already changed their name goes straight on to the next talk page.
        // Otherwise the name input opens, and the talk moves on only when the input closes.
        if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            talk.Next();
        }
        else
        {
            // Any name input left over from an earlier call is destroyed first, so only one exists
            // at a time.
            if (m_InputUserName != null)
            {
                Destroy(m_InputUserName.gameObject);
                m_InputUserName = null;
            }

            //名前変更画面初期化
            GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_InputUserName")) as GameObject;
            go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform; ;
            go.transform.localScale = Vector3.one;
            go.transform.position = Vector3.zero;
            m_InputUserName = go.GetComponent<UI_InputUserName>();

            // The close handler destroys the input and clears the field before it advances the
            // talk.
            m_InputUserName.m_OnClose = delegate
            {
                if (m_InputUserName != null)
                {
                    Destroy(m_InputUserName.gameObject);
                    m_InputUserName = null;
                }

                talk.Next();
            };
        }
    }

    private void OpenRewardChara( UI_Talk.OpenRewardCharaRequest request )
    {
        // キャラ獲得演出を開く
        UnitModel.Param param = new UnitModel.Param();
        param.Card = request.card;
        param.Weapon = null;
        string message = request.message;

        GameObject add_obj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaRewardChara")) as GameObject;
        add_obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        add_obj.transform.localPosition = Vector3.zero;
        add_obj.transform.localScale = Vector3.one;
        add_obj.transform.localRotation = Quaternion.identity;
        UI_AreaRewardChara comp = add_obj.GetComponent<UI_AreaRewardChara>();

        UI_Talk m_Talk = request.talk;
        if ( m_Talk == null ) 
            return;

        // The talk, background, location view and top and bottom menus are hidden while the reward
        // overlay is open. The close callback destroys the overlay and restores them, but shows
        // m_CommonBG only when HideLocationBg is false. It then makes the talk visible and
        // advances it.
        m_Talk.gameObject.SetActive(false);
        m_CommonBG.SetActive(false);
        m_PlaceLocation.SetActive(false);
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        comp.Open(param, message, () =>
        {
            Destroy(add_obj);
            m_CommonBG.SetActive(!HideLocationBg);
            m_PlaceLocation.SetActive(true);
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_Talk.gameObject.SetActive(true);
            m_Talk.Next();
        });
    }
}
