/*
 * Shows a quest's status badges, loops a bouncing New badge animation with iTween, and loads a
 * stamp prefab into m_stampRoot. SetQuestStatus turns on the badge for the status and starts the
 * loop for New quests. OnEnable restarts the loop through RePlayNewAnimation while the New badge
 * is active. BeginLoadStampPrefab loads asynchronously and replaces any earlier stamp when the
 * asset arrives.
 */
using UnityEngine;

public class UI_PortalLocationListItemBase : MonoBehaviour
{
    [SerializeField] private UISprite m_SpriteNewBG;
    [SerializeField] private UISpriteAnimation m_SpriteNewShine;
    [SerializeField] private UISprite m_SpriteCleared;
    [SerializeField] private UISprite m_SpriteClearedQuestion;
    [SerializeField]
    private GameObject m_stampRoot;
    private GameObject m_Stamp;
    public void SetQuestStatus(QuestModel.Param.Status questStatus)
    {
        // Each status shows at most one badge and hides the rest; any status not listed hides all
        // four.
        switch (questStatus)
        {
            case QuestModel.Param.Status.New:
                m_SpriteNewBG.gameObject.SetActive(true);
                m_SpriteNewShine.gameObject.SetActive(true);

                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);


                NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
                break;
            case QuestModel.Param.Status.ClearedComplete:
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(true);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
                break;
            case QuestModel.Param.Status.ClearedHalfway:
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(true);
                break;
            default:
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
                break;
        }
    }

    public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
    {
        // Stopping the tween named NewAnimation first keeps restarts from stacking loops on the
        // same object.
        iTween.StopByName(obj, "NewAnimation");

        var startScale = new Vector3(1.25f, 0.5f, 1.0f);

        // After the elastic grow, this resets the shine animation, waits 1.75 s, snaps back to the
        // squashed start scale in 0.01 s and calls NewAnimation again. Each cycle lasts about 0.75
        // + 1.75 + 0.01 = 2.51 s and repeats until stopped.
        var loopTweenCallback = new System.Action(delegate ()
        {
            spriteAnimation.Reset();

            var callback = new System.Action(() => {
                NewAnimation(obj, spriteAnimation);
            });

            iTween.ScaleTo(obj, iTween.Hash(
                new object[] {
                    "name"     , "NewAnimation",
                    "scale"    , startScale,
                    "islocal"  , true,
                    "time"     , 0.01f,
                    "delay"    , 1.75f,
                    "oncomplete", callback
                }));
        });

        // Starts squashed to 1.25 on x and 0.5 on y, then springs to full size.
        obj.transform.localScale = startScale;

        iTween.ScaleTo(obj, iTween.Hash(
            new object[] {
                "name"     , "NewAnimation",
                "scale"    , Vector3.one,
                "islocal"  , true,
                "time"     , 0.75f,
                "easetype" , iTween.EaseType.easeOutElastic,
                "oncomplete", loopTweenCallback
            }));
    }

    public void RePlayNewAnimation()
    {
        if (m_SpriteNewBG.gameObject.activeSelf == false)
        {
            return;
        }

        NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
    }
    protected string GetBoostCampaignIconName(int gameType)
    {
        // Game type 0 maps to the four icon; every other value maps to the two icon.
        var result = "icn_mulch_quest_two";
        if(gameType == 0)
        {
            result = "icn_mulch_quest_four";
        }
        return result;
    }

    public void BeginLoadStampPrefab(CoopQuestModel.Mission location)
    {
        if (string.IsNullOrEmpty(location.stampAsset)) return;
        Singleton<ResourceManager>.I.LoadAsyncRequest(location.GetStampPath(), this, (asset) =>
        {
            if (asset == null) return;
            if (asset.asset == null) return;

            // The this == null test uses Unity's destroyed-object comparison, so a stamp arriving
            // after the item is destroyed is dropped.
            if (this == null || gameObject == null) return;

            if(m_Stamp != null)
            {
                Destroy(m_Stamp);
                m_Stamp = null;
            }

            m_Stamp = Instantiate(asset.asset) as GameObject;
            // Passing false keeps the prefab's local transform relative to the new parent instead
            // of its world position, and the position is then zeroed.
            m_Stamp.transform.SetParent(m_stampRoot.transform, false);
            m_Stamp.transform.localPosition = Vector3.zero;
            ConvertStampPosSingleToMulti(m_Stamp);
        }, true, false, true);
    }

    private void ConvertStampPosSingleToMulti(GameObject obj)
    {
        if(obj != null)
        {
            // Only the first child's local x is scaled by 0.84, so x = 100 becomes 84 while y and
            // z stay unchanged.
            Transform t = obj.transform.GetChild(0);
            if(t != null)
            {
                Vector3 pos = t.localPosition;
                pos.x *= 0.84f;
                t.localPosition = pos;
            }
        }
    }

    private void OnEnable()
    {
        RePlayNewAnimation();
    }
}
