/*
 * One event entry in the series-event menu. Open loads its texture, fills the embedded difficulty
 * panel and the link label, and disables its colliders until the menu enables them. A tap
 * navigates by link type: it opens an area's event list, changes to the Area scene, or goes to the
 * JetTravel scene with the id stored in GlobalDataManager, then calls onClose. PlayFirstEffect
 * raises the texture and frame draw depth while its animation plays, then restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_SeriesEventMenuItemEvent : MonoBehaviour, ISeriesEventMenuItem {
    [SerializeField]
    private UITexture m_eventTexture;
    [SerializeField]
    private UISprite m_flameSprite;
    [SerializeField]
    private UI_EventDifficultyInfo m_difficultyUI;
    [SerializeField]
    private Animation m_firstEffectAnimation;
    [SerializeField]
    private UILabel m_linkButtonLabel;
    [SerializeField]
    private float m_firstEffectWaitTime = 0.3f;

    [SerializeField]
    private List<Collider> m_colliders;

    private SeriesEventModel.EventInfo.LinkType m_linkType;
    private int m_linkId;

    public System.Action onClose;

    public void Open(SeriesEventModel.IInfo info) {
        // Open expects an EventInfo; any other IInfo makes this cast null.
        SeriesEventModel.EventInfo eventInfo = info as SeriesEventModel.EventInfo;
        m_eventTexture.mainTexture = Singleton<ResourceManager>.I.Load(eventInfo.GetTexturePath()) as Texture2D;

        UI_EventDifficultyInfo ui = m_difficultyUI.GetComponent<UI_EventDifficultyInfo>();
        EventDifficultyInfo difficultyInfo = new EventDifficultyInfo(eventInfo.mode, eventInfo.modeAssetName, eventInfo.progress);
        ui.Setup(difficultyInfo);

        // The link type and id are kept for OnButton.
        m_linkType = (SeriesEventModel.EventInfo.LinkType)eventInfo.linkType;
        m_linkId = eventInfo.linkId;

        // RUNE_MEMORY links get the jet-travel label, and every other type gets the event label.
        m_linkButtonLabel.text = (m_linkType == SeriesEventModel.EventInfo.LinkType.RUNE_MEMORY)
            ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GOTO_JETTRAVEL)
            : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GOTO_EVENT);

        this.SetInputEnable(false);
    }

    public void OnButton() {
        switch (m_linkType) {
        case SeriesEventModel.EventInfo.LinkType.EVENT_LIST:
            // The event list opens only when the current out-game group is a UI_Area; otherwise
            // the tap just closes.
            var area = Singleton<OutGameManager>.I.CurrentGroup as UI_Area;
            if (area != null) {
                area.OpenEventList(m_linkId);
            }
            break;
        case SeriesEventModel.EventInfo.LinkType.AREA:
            // The target area id is stored in global data ahead of the scene change.
            Singleton<GlobalDataManager>.I.m_ChangeAreaId = m_linkId;
            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
            break;
        case SeriesEventModel.EventInfo.LinkType.RUNE_MEMORY:
            Singleton<GlobalDataManager>.I.m_RuneMemoryLocationId = m_linkId;
            SceneManager.ChangeOutGame(OutGameManager.Scene.JetTravel);
            break;
        }

        // Close runs for every link type, including values the switch does not handle.
        this.Close();
    }

    public void SetAtlas(UIAtlas atlas) {
        m_flameSprite.atlas = atlas;
        m_flameSprite.spriteName = "eflame";
    }

    public void Close() {
        if (onClose != null) {
            onClose();
        }
    }

    private void OnDestroy() {
        // The texture reference is dropped before Unload releases unused cached resources.
        m_eventTexture.mainTexture = null;

        // キャッシュを解放 (使われていないもののみ)
        if (Singleton<ResourceManager>.IsValid()) {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    public void SetInputEnable(bool enable) {
        int count = m_colliders.Count;
        for (int i = 0; i < count; i++) {
            m_colliders[i].enabled = enable;
        }
    }

    public IEnumerator PlayFirstEffect(System.Action onComplete) {
        // Raising depth by 5 draws this entry above its neighbours during the effect. Subtracting
        // the same amount afterwards restores the original depths.
        int addiitiveDepth = 5;
        m_eventTexture.depth += addiitiveDepth;
        m_flameSprite.depth += addiitiveDepth;
        yield return new WaitForSeconds(m_firstEffectWaitTime);

        m_firstEffectAnimation.Play();

        while (m_firstEffectAnimation.isPlaying) {
            yield return null;
        }

        yield return new WaitForSeconds(m_firstEffectWaitTime);

        m_eventTexture.depth -= addiitiveDepth;
        m_flameSprite.depth -= addiitiveDepth;
        
        // Callers must pass a non-null onComplete, since it is invoked directly.
        onComplete();
    }

    public void PlaySE() {
        Singleton<SoundManager>.I.PlaySplitSE("dl_serieseventitem");
    }
}
