/*
 * One limit-break cost button. Start routes the button message to itself, hides the item texture,
 * and loads the item image asynchronously, showing the texture once the image arrives. It displays
 * the required and held counts. When stock is short it shows a dark overlay and pulses the stock
 * label between the stock colour and red. A click forwards this button to the owning detail panel.
 */
using UnityEngine;

public class UI_UnitEnhanceLimitBreakRuneButton : MonoBehaviour
{
	public UI_UnitEnhanceLimitBreakDetail detail;
	public SkillTreeListModel.ExceedCost cost;

	public UISprite bg;

	[SerializeField]
	private UITexture item;
	[SerializeField]
	public UILabel num;

	[SerializeField]
	private UISprite black;
	[SerializeField]
	public UILabel stockNum;
	[SerializeField]
	public UILabel labelTimeInfo;

	//―― Unity CallBacks ――//
	public void Start()
	{
		// Routing UIButtonMessage to this object lets OnClick below receive clicks.
		this.GetComponent<UIButtonMessage>().target = this.gameObject;

		this.item.gameObject.SetActive(false);

		Singleton<ResourceManager>.I.LoadAsyncRequest(ItemModel.GetImagePath(this.cost.iId), this, (asset) =>
		{
			// The texture may be gone if the button is destroyed before the load completes, so it
			// is checked.
			if (this.item != null)
			{
				this.item.mainTexture = asset.asset as Texture2D;
			}

			if (this.item != null)
			{
				this.item.gameObject.SetActive(true);
			}
		});

		this.num.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_EXCEED_RUNE_REQ_NUM), this.cost.num);

		ItemModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => { return i.iId == this.cost.iId; });
		// A missing stock entry counts as zero held.
		int stock = param == null ? 0 : param.num;

		stockNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_EXCEED_RUNE_HOLD_NUM), stock);

		// Equal stock counts as enough. Example: holding 5 with a cost of 5 hides the overlay.
		if (stock >= cost.num)
		{
			black.gameObject.SetActive(false);
			stockNum.color = UI_UnitEnhanceTree.stockStringColor;
		}
		else
		{
			black.gameObject.SetActive(true);
			TweenColor tc = stockNum.gameObject.AddComponent<TweenColor>();
			tc.from = UI_UnitEnhanceTree.stockStringColor;
			tc.to = Color.red;
			tc.style = UITweener.Style.PingPong;
			tc.duration = 1f;
		}

		labelTimeInfo.color = UI_UnitEnhanceTree.stockStringColor;
		labelTimeInfo.text = cost.timeInfo;
	}

	public void Update()
	{
	}

	public void OnClick()
	{
		if (detail != null)
		{
			detail.LimitBreak(this);
		}
	}
}
