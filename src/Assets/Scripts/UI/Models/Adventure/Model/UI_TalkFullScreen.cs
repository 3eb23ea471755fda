using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UI_TalkFullScreen : UI_Talk
{

	protected const int CHARACTER_DEPTH_PRIORITY_TOP = 15;
	protected const int CHARACTER_DEPTH_PRIORITY_MIDOL = 14;
	protected const int CHARACTER_DEPTH_PRIORITY_LOW = 13;

	[SerializeField] protected GameObject m_MenuWindowRoot = null;
	[SerializeField] protected GameObject m_LogWindowRoot = null;
	[SerializeField] protected UIPanel m_LogRoot = null;
	[SerializeField] protected GameObject m_EmotionAdjustRoot = null;
	[SerializeField] protected Transform m_TalkMenuRoot = null;

	protected UI_TalkMenu m_TalkMenu;

	protected List<UI_TalkListItem> m_LogListItems = new List<UI_TalkListItem>();

	private const string CHARACTER_SMALL_FOOTER = "_tanuki";
	private const string CHARACTER_SHORT_FOOTER = "_s";
	private const string CHARACTER_MIDDLE_FOOTER = "_m";
	private const string CHARACTER_TALL_FOOTER = "_l";
	protected const string SOUND_RESOURCE_KEY = "Sound";
	protected const string CUTSCENE_RESOURCE_KEY = "CutScene";
	protected const string CUTIN_RESOURCE_KEY = "OutGame/Talk/Cutin";

	public UI_TalkFullScreen() { }

	public override bool IsFullScreen()
	{
		return true;
	}

	public override void Update()
	{
		if (m_LogWindowRoot.activeInHierarchy)
		{
			return;
		}

		if (!m_MenuWindowRoot.activeInHierarchy)
		{
			return;
		}

		base.Update();
	}

	public override void Open(string fileName, GameObject owner)
	{
		for (int i = 0; i < m_LogListItems.Count; i++)

		{
			Destroy(m_LogListItems[i].gameObject);

		}

		m_LogListItems.Clear();

		CreateTakMenu();

		base.Open(fileName, owner);
	}

	protected override void CreateRenderTexture()
	{
		DestroyRenderTexture();

		bgRenderTexture = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
	}

	protected override void SetCharacterTexture(Target target, TalkCharaType charaType, Texture texture, bool isSlide)
	{
		// Lストーリーモードユニットのサイズチェック
		if (texture.name.EndsWith(CHARACTER_SMALL_FOOTER))
		{
			charaType = TalkCharaType.CATORA;
		}
		else if (texture.name.EndsWith(CHARACTER_TALL_FOOTER))
		{
			charaType = TalkCharaType.HIGH;
		}
		else if (texture.name.EndsWith(CHARACTER_SHORT_FOOTER))
		{
			charaType = TalkCharaType.SMALL;
		}
		else if (texture.name.EndsWith(CHARACTER_MIDDLE_FOOTER))
		{
			charaType = TalkCharaType.NORMAL;
		}
		else
		{
			charaType = TalkCharaType.DEFAULT;
		}
		switch (target)
		{
			case Target.L:
			case Target.ALL:
			case Target.LR:
				m_TextureL.mainTexture = texture;
				m_EmoItemL.SetPositionByCharaType(charaType);
				break;
		}
		if (target == Target.C || target == Target.ALL)
		{
			m_TextureC.mainTexture = texture;
			m_EmoItemC.SetPositionByCharaType(charaType);
		}
		switch (target)
		{
			case Target.R:
			case Target.ALL:
			case Target.LR:
				m_TextureR.mainTexture = texture;
				m_EmoItemR.SetPositionByCharaType(charaType);
				break;
		}
	}

	public override void FocusDepth(Target target, bool isEnable)
	{
		if (!isEnable)
		{
			return;
		}
		switch (target)
		{
			case Target.ALL:

				if (m_TextureR != null)
				{
					m_TextureR.depth = CHARACTER_DEPTH_PRIORITY_MIDOL;
				}
				if (m_TextureC != null)
				{
					m_TextureC.depth = CHARACTER_DEPTH_PRIORITY_TOP;
				}
				if (m_TextureL != null)
				{
					m_TextureL.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}

				break;
			case Target.C:

				if (m_TextureR != null)
				{
					m_TextureR.depth = CHARACTER_DEPTH_PRIORITY_MIDOL;
				}
				if (m_TextureC != null)
				{
					m_TextureC.depth = CHARACTER_DEPTH_PRIORITY_TOP;
				}
				if (m_TextureL != null)
				{
					m_TextureL.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}

				break;
			case Target.L:

				if (m_TextureR != null)
				{
					m_TextureR.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}
				if (m_TextureC != null)
				{
					m_TextureC.depth = CHARACTER_DEPTH_PRIORITY_MIDOL;
				}
				if (m_TextureL != null)
				{
					m_TextureL.depth = CHARACTER_DEPTH_PRIORITY_TOP;
				}

				break;
			case Target.R:

				if (m_TextureR != null)
				{
					m_TextureR.depth = CHARACTER_DEPTH_PRIORITY_TOP;
				}
				if (m_TextureC != null)
				{
					m_TextureC.depth = CHARACTER_DEPTH_PRIORITY_MIDOL;
				}
				if (m_TextureL != null)
				{
					m_TextureL.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}

				break;
			case Target.LR:

				if (m_TextureR != null)
				{
					m_TextureR.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}
				if (m_TextureC != null)
				{
					m_TextureC.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}
				if (m_TextureL != null)
				{
					m_TextureL.depth = CHARACTER_DEPTH_PRIORITY_LOW;
				}

				break;
		}
	}

	public override void FocusFirst(Target target)
	{

	}

	public override void Next()
	{
		if (m_LogWindowRoot.activeInHierarchy)
		{
			CloseBackLog();
		}

		base.Next();
	}

	void OpenBackLog()
	{
		if (m_CutinList.Count > 0)
		{
			return;
		}

		if (m_EmoItemB != null)
			m_EmoItemB.gameObject.SetActive(false);
		if (m_EmoItemC != null)
			m_EmoItemC.gameObject.SetActive(false);
		if (m_EmoItemR != null)
			m_EmoItemR.gameObject.SetActive(false);
		if (m_EmoItemL != null)
			m_EmoItemL.gameObject.SetActive(false);

		m_MenuWindowRoot.SetActive(false);
		m_LogWindowRoot.SetActive(true);

		AlignedBackLog();
	}

	void CloseBackLog()
	{
		if (m_EmoItemB != null)
			m_EmoItemB.gameObject.SetActive(true);
		if (m_EmoItemC != null)
			m_EmoItemC.gameObject.SetActive(true);
		if (m_EmoItemR != null)
			m_EmoItemR.gameObject.SetActive(true);
		if (m_EmoItemL != null)
			m_EmoItemL.gameObject.SetActive(true);

		m_MenuWindowRoot.SetActive(true);
		m_LogWindowRoot.SetActive(false);
	}

	void UnloadPreloadTextures(List<string> paths)
	{
		var unloadPaths = new List<string>();
		for (int i = 0; i < paths.Count; i++)
		{
			if (!paths[i].Contains(SOUND_RESOURCE_KEY) && !paths[i].Contains(CUTIN_RESOURCE_KEY) && !paths[i].Contains(CUTSCENE_RESOURCE_KEY))
			{
				unloadPaths.Add(paths[i]);
			}
		}

		Singleton<ResourceManager>.I.Unload(unloadPaths, this);

		Util.GCCollect();
	}

	protected override void OnAddTalkListItem(UI_TalkListItem talkItem)
	{
		// プロローグは飛ばす
		if (talkItem.mTalkType != TalkType.PROLOGUE)
		{
			GameObject obj = (GameObject)Instantiate(talkItem.gameObject);

			UI_TalkListItem item = obj.GetComponent<UI_TalkListItem>();
			item.Setup(talkItem);
			item.ShowImmediate();
			item.SetupLogMode();

			m_LogListItems.Add(item);
			obj.transform.parent = m_LogRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			UpdateLogTalkItemsAlignPos();
		}

		ClearTalkList();

		base.OnAddTalkListItem(talkItem);

		// プロローグは遠くに飛ばす
		if (talkItem.mTalkType == TalkType.PROLOGUE)
		{
			talkItem.transform.localPosition = new Vector3(0, 500f, 0f);
		}
	}

	protected virtual void UpdateLogTalkItemsAlignPos()
	{
		int lastIndex = m_LogListItems.Count - 1;
		if (lastIndex <= 0)
		{
			return;
		}

		Vector3 currentPos = new Vector3(0, 588, 0f);
		int prevItemHeight = m_LogListItems[lastIndex].GetItemSize();

		m_LogListItems[lastIndex].AlignedLocalPosition = currentPos;

		for (int i = (lastIndex - 1); i >= 0; --i)
		{
			Vector3 pos = currentPos + Vector3.down * prevItemHeight;

			m_LogListItems[i].AlignedLocalPosition = pos;
			prevItemHeight = m_LogListItems[i].GetItemSize();
			currentPos = pos;
		}
	}

	void AlignedBackLog()
	{
		foreach (var itme in m_LogListItems)
		{
			itme.transform.localPosition = itme.AlignedLocalPosition;
		}
		m_LogRoot.GetComponent<UIScrollView>().ResetPosition();
	}

	protected virtual void CreateTakMenu()
	{
		if (m_TalkMenu == null)
		{
			GameObject talkMenuRoot = Instantiate(Resources.Load("UI/Prefabs/UI_TalkMenu")) as GameObject;
			talkMenuRoot.transform.parent = m_TalkMenuRoot;
			talkMenuRoot.transform.localScale = Vector3.one;
			talkMenuRoot.transform.localPosition = new Vector3(0, 560f, 0f);
			m_TalkMenu = talkMenuRoot.GetComponent<UI_TalkMenu>();
		}
		m_TalkMenu.Setup(this);
	}

	protected override void OnButton(GameObject button)
	{
		switch (button.name)
		{
			case "Log":
				OpenBackLog();
				break;
			case "Hide":
				m_MenuWindowRoot.SetActive(false);
				break;
			case "Auto":
				m_IsAutoProcess = !m_IsAutoProcess;
				m_AutoLabel.SetActive(m_IsAutoProcess || m_IsAuto);
				if (m_IsAutoProcess)
				{
					m_TalkMenu.Close();
				}
				break;
			case "Button Back Talk":
				CloseBackLog();
				break;
			case "Sprite Window BG":
				if (m_LogRoot.gameObject.activeInHierarchy)
				{
					break;
				}
				if (!m_MenuWindowRoot.gameObject.activeInHierarchy)
				{
					m_MenuWindowRoot.gameObject.SetActive(true);
					break;
				}
				RequestNextCommand(true);
				break;
			default:
				base.OnButton(button);
				break;
		}
	}

	protected override void OnButtonSkip()
	{
		ApplyEmotion(Target.ALL, EmoType.NONE);
		ClearCutinList();
		ClearEffectList();
		m_HasTalkSkiped = true;
		//	スキップボタン非有効化
		UIButton skipButton = m_SkipButton.GetComponent<UIButton>();
		skipButton.enabled = false;

		Singleton<TransitionManager>.I.ColorOut(Color.black, 0.0f, 0.3f, null, () =>
		{
			var commands = m_Commands.Skip(m_CommandIndex).ToArray();
			if (commands != null && commands.Length > 0)
			{
				Command_BGM bgmCommand = null;

				foreach (var command in commands)
				{
					ApplyEmotion(Target.ALL, EmoType.NONE);

					if (command is Command_BGM)
					{
						bgmCommand = (Command_BGM)command;
					}
					else if (!command.Skip())
					{
						break;
					}

					m_CommandIndex++;
				}

				if (bgmCommand != null)
				{
					bgmCommand.Play();
					bgmCommand = null;
				}
			}

			if (m_CommandIndex >= m_Commands.Count)
			{
				Singleton<TransitionManager>.I.ColorIn(Color.black, 0.0f, 0.3f,
				()=> 
				{
					Close();
				},
				null);
			}
			else
			{
				//	スキップボタンの再有効化
				UIButton skipButton1 = m_SkipButton.GetComponent<UIButton>();
				skipButton1.enabled = true;

				Singleton<TransitionManager>.I.ColorIn(Color.black, 0.0f, 0.3f,null,null);
			}
		}, false);
	}

	public override void Close()
	{
		m_TextureC.mainTexture = null;
		m_TextureR.mainTexture = null;
		m_TextureL.mainTexture = null;

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}

		base.Close();
	}
}
