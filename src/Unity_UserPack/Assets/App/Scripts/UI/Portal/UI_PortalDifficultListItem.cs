/*
 * Renders one difficulty row of the quest list: a quest count label, a difficulty display, a
 * status badge and an optional campaign tag texture, and forwards taps to m_OnButton. Setup stores
 * the values and redraws everything in a fixed order, so SetCampaignIconName has to run before
 * Setup for the tag to appear. A New status also starts a repeating scale animation on the badge.
 */
using UnityEngine;

public class UI_PortalDifficultListItem : MonoBehaviour
{	
	#region SerializeField
	
	[SerializeField] private UILabel m_LabelHead;
	[SerializeField] private UILabel m_LabelStar;
	[SerializeField] private UILabel m_LabelQuestNum;
	[SerializeField] private UISprite m_SpriteQuestState;
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private UISprite m_SpriteNewBG;
	[SerializeField] private UISpriteAnimation m_SpriteNewShine;
	[SerializeField] private UISprite m_SpriteCleared;
	[SerializeField] private UI_DifficultInfo m_DifficultInfo;
    // クエスト情報のイベントタグを表示
    [SerializeField] private UITexture m_TextureBoostCampaign;

    /// <summary>
    /// Resource path of the campaign tag; it stays empty until SetCampaignIconName receives a
    /// non-empty name, and Setup does not clear it.
    /// </summary>
    private string m_campaignIconName = string.Empty;

    #endregion
	
	#region Variables
	
	public System.Action<UI_PortalDifficultListItem> m_OnButton;

    private int m_Difficulty;
    public int Difficulty
    {
        get
        {
            return m_Difficulty;
        }
        set
        {
            m_Difficulty = value;
        }
    }

    public int GetHeight()
    {
        return m_SpriteBG.height;
    }

    /// <summary>
    /// Stored as an int because the int Setup overload writes it directly; QuestStatus casts it
    /// back on each read.
    /// </summary>
    private int m_QuestStatus;
    public QuestModel.Param.Status QuestStatus
    {
        get
        {
            return (QuestModel.Param.Status) m_QuestStatus;
        }
    }
	
	public int m_QuestNumTotal;
	public int m_QuestNumCleared;
	
	#endregion
	
	#region Private/Protected
	
	private void UpdateQuestLabel()
	{
		if(m_LabelStar != null)
		{
			m_LabelStar.gameObject.SetActive(false);
		}
		
		if(m_DifficultInfo != null)
		{
			m_DifficultInfo.SetDifficulty(m_Difficulty);
		}
		
		// クエスト数
		if(m_LabelQuestNum != null)
		{
			// Example: with 3 of 5 quests cleared, the label reads the localized quest word
			// followed by 3/5.
			m_LabelQuestNum.text = string.Format("{0} {1}/{2}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_QUEST_LABEL),m_QuestNumCleared,m_QuestNumTotal);
		}

		if(m_LabelHead != null)
		{
			m_LabelHead.text = string.Empty;
		}
	}
	
	private void UpdateQuestStatusSprite()
	{
		// ClearedHalfway and ClearedComplete share the cleared badge; any status other than these
		// and New hides all badges.
		switch(QuestStatus)
		{
		case QuestModel.Param.Status.New:
			m_SpriteNewBG.gameObject.SetActive(true);
			m_SpriteNewShine.gameObject.SetActive(true);
			m_SpriteCleared.gameObject.SetActive(false);
			NewAnimation();
			break;
		case QuestModel.Param.Status.ClearedHalfway:
		case QuestModel.Param.Status.ClearedComplete:
			m_SpriteNewBG.gameObject.SetActive(false);
			m_SpriteNewShine.gameObject.SetActive(false);
			m_SpriteCleared.gameObject.SetActive(true);
			break;
		default:
			m_SpriteNewBG.gameObject.SetActive(false);
			m_SpriteNewShine.gameObject.SetActive(false);
			m_SpriteCleared.gameObject.SetActive(false);
			break; 
		}
	}
	
	#endregion

	
	#region Public

	public void Setup(int difficulty, QuestModel.Param.Status questStatus, int questNumTotal, int questNumCleared)
	{
        Setup(difficulty, (int)questStatus, questNumTotal, questNumCleared);
	}

    /// <summary>
    /// InitBoostCampaign must come before LoadBoostCampaign so the tag is hidden when no texture
    /// loads, and the status sprite comes last because a New status starts the animation.
    /// </summary>
    public void Setup(int difficulty, int questStatus, int questNumTotal, int questNumCleared)
	{
		m_Difficulty = difficulty;
		m_QuestStatus = questStatus;
		m_QuestNumTotal = questNumTotal;
		m_QuestNumCleared = questNumCleared;
		InitBoostCampaign();
		UpdateQuestLabel();
		LoadBoostCampaign();
		UpdateQuestStatusSprite();
	}

	public void NewAnimation()
	{
		if(QuestStatus == QuestModel.Param.Status.New)
		{
			NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
		}		
	}

	/// <summary>
	/// Snaps obj to a wide, flat scale and springs it back to normal over 0.75 s, then waits 1.75
	/// s, snaps to the start scale again and calls itself, resetting the shine animation each
	/// cycle. Stopping the tween named NewAnimation first keeps repeated calls from stacking loops
	/// on the same object.
	/// </summary>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		iTween.StopByName(obj, "NewAnimation");
		Vector3 startScale = new Vector3(1.25f,0.5f, 1f);
		System.Action method = () =>
		{
			spriteAnimation.Reset();
			System.Action completeMethod = () =>
			{
				NewAnimation(obj, spriteAnimation);
			};
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation","scale", startScale, "islocal", true, "time", 0.01f, "delay", 1.75f, "oncomplete",completeMethod));
		};
		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation","scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete",method));
	}


	#endregion
	
	#region Input
	
	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		default: break;
		}
		
		// Passes this row so the listener can read its Difficulty.
		if(m_OnButton != null)
		{
			m_OnButton(this);
		}
	}

    #region Boost Campaign
    /// <summary>
    /// イベントブーストキャンペーン 初期化
    /// </summary>
    private void InitBoostCampaign()
    {
        m_TextureBoostCampaign.gameObject.SetActive(false);
        m_TextureBoostCampaign.mainTexture = null;
    }

    /// <summary>
    /// ブーストキャンペーンをロード
    /// </summary>
    private void LoadBoostCampaign()
    {
        // If nothing loads, the tag stays hidden as InitBoostCampaign left it.
        Texture texture = Singleton<ResourceManager>.I.Load(m_campaignIconName) as Texture;
        if (texture == null)
        {
            return;
        }

        m_TextureBoostCampaign.mainTexture = texture;
        m_TextureBoostCampaign.gameObject.SetActive(true);
    }

    public void SetCampaignIconName(string iconName)
    {
        if (string.IsNullOrEmpty(iconName))
        {
            return;
        }

        // Null or empty names are ignored, which keeps any path set earlier.
        m_campaignIconName = AssetModel.CoopQuest.GetCampaignIconAssetPath(iconName);
    }
    #endregion
    #endregion
}
