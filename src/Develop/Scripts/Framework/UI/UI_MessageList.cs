/*
 * Builds one message item per chat entry under a parent and stacks them downward, placing each
 * item below the previous one by that item's background height.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_MessageList : MonoBehaviour
{
	[SerializeField] private GameObject m_MessageListItemParent;
	private List<int> m_height = new List<int>();
	private List<GameObject> m_MessageList = new List<GameObject>();
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void MessageListItemCreate(Chat.ChatModel chatModel)
	{
		// A null param or chatInfo is replaced with an empty one, so the model itself is changed
		// and the loop creates nothing.
		if (chatModel.param == null) chatModel.param = new Chat.ChatModel.Param();
		if (chatModel.param.chatInfo == null) chatModel.param.chatInfo = new List<Chat.ChatInfo>();
		for(int i = 0; i < chatModel.param.chatInfo.Count; i++)
		{
			GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_MessageListItem")) as GameObject;
			item.transform.parent = m_MessageListItemParent.transform;
			item.name = i.ToString();
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			m_MessageList.Add(item);
			UI_MessageListItem uiMessageListItem = item.GetComponent<UI_MessageListItem>();
			uiMessageListItem.SetUp(chatModel.param.chatInfo[i]);
			int height = uiMessageListItem.ChatBgSprite.height;
			m_height.Add(height);
			if (i != 0)
			{
				// Each item sits at the previous item's y minus the previous item's height. For
				// example, heights 100 and 120 put item 1 at -100 and item 2 at -220.
				item.transform.localPosition +=	new Vector3(0f, -m_height[i-1]+m_MessageList[i-1].transform.localPosition.y, 0f);
			}
		}
	}
}
