/*
 * Runs the guild screen. On start, unless the parent has a UI_Board, it asks the server for the
 * player's own guild data, stores it, and builds either a not-joined panel or a joined panel under
 * m_Bg. The response also fills GuildInfoHelper's static country data and the player's guild
 * fields in GlobalDataManager; Close resets those statics. Every child panel created here gets a
 * close callback that runs Close, so closing any of them destroys this whole object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using Message;

public class UI_Guild : MonoBehaviour
{
	#region Fields
	[SerializeField]
	UISprite m_Bg;

	private enum JoinStatus
	{
		None = -1,
		NotJoin = 0,
		Join = 1
	};
	public Action<bool> m_OnClose;

	private JoinStatus m_JoinStatus;
	private GuildShowMyGuildModel.Param m_GuildShowInfo;

	private UI_SimpleTalk m_SimpleTalk;

	#endregion

	#region Operation

	void Awake()
	{
	}
	void OnDestroy()
	{
	}

	#endregion

	#region Methods

	IEnumerator Start()
	{
		// Only when the parent has no UI_Board does this screen load its own data; with a board,
		// Start does nothing.
		UI_Board board = gameObject.transform.parent.GetComponent<UI_Board>();
		if (board == null)
		{
			// The field starts at 0, which is NotJoin. Without this reset, ChangeStatus(NotJoin)
			// would see no change and show no panel for a player without a guild.
			m_JoinStatus = JoinStatus.None;

			bool bRequest = true;
			// The callback fires only after a successful response. A retry passes the same
			// callback on, so the loop below keeps waiting across retries.
			RequestMyGuildInfo(() =>
			{
				bRequest = false;
			});
			while (bRequest)
			{
				yield return new WaitForEndOfFrame();
			}
		}

	}

	/// <summary>
	/// ギルドリストアイテムを選択
	/// </summary>
	/// <param name="item">アイテム</param>
	private void OnSelectItem(UI_GuildListItem item)
	{
	}

	/// <summary>
	/// ギルドプロフィールを開く
	/// </summary>
	/// <param name="guildShowInfo">ギルド情報</param>
	/// <param name="guildObj">ギルドオブジェクト</param>
	public void OpenGuild(GuildShowModel.Param guildShowInfo, GameObject guildObj)
	{
		GameObject requestObj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendGuild")) as GameObject;
		UI_FriendGuild guild = requestObj.GetComponent<UI_FriendGuild>();
		requestObj.transform.parent = m_Bg.transform;
		requestObj.transform.localScale = new Vector3(1f, 1f, 1f);
		requestObj.transform.localPosition = Vector3.zero;

		guild.m_OnClose = isFinish =>
		{
			Close();
		};
		guild.Open(guildShowInfo, gameObject);
	}

	/// <summary>
	/// UI_ギルドを閉じる
	/// </summary>
	public void Close()
	{
		// The callback is cleared after its first call, so repeated Close calls from child panels
		// report only once.
		if (m_OnClose != null)
		{
			m_OnClose(true);
			m_OnClose = null;
		}

		m_GuildShowInfo = null;

		// These are the statics that RequestMyGuildInfo filled. UI_GuildCreate reads its default
		// country from them, so after this it sees 0.
		GuildInfoHelper.m_CountryInfoList = null;
		GuildInfoHelper.m_CountryDefaultValue = 0;


		// Unity's overloaded null check is true once the object is destroyed, so a second Close
		// does not destroy it again.
		if (this != null && this.gameObject != null)
		{
			DestroyImmediate(this.gameObject);
		}
	}

	private void ChangeStatus(JoinStatus joinStatus)
	{
		// Skipping an unchanged status stops a second panel of the same kind from being stacked
		// under m_Bg.
		if (m_JoinStatus == joinStatus)
		{
			return;
		}

		m_JoinStatus = joinStatus;

		GameObject requestObj;
		switch (joinStatus)
		{
			case JoinStatus.NotJoin:
				requestObj = Instantiate(Resources.Load("UI/Prefabs/UI_NewGuild")) as GameObject;
				requestObj.transform.parent = m_Bg.transform;
				requestObj.transform.localScale = new Vector3(1f, 1f, 1f);
				requestObj.transform.localPosition = Vector3.zero;

				UI_NewGuild notJoinGuild = requestObj.GetComponent<UI_NewGuild>();
				notJoinGuild.m_OnClose = isFinish =>
				{
					Close();
				};
				notJoinGuild.Open(m_GuildShowInfo, gameObject);
				break;
			case JoinStatus.Join:
				requestObj = Instantiate(Resources.Load("UI/Prefabs/UI_MyGuild")) as GameObject;
				requestObj.transform.parent = m_Bg.transform;
				requestObj.transform.localScale = new Vector3(1f, 1f, 1f);
				requestObj.transform.localPosition = Vector3.zero;

				UI_MyGuild joinGuild = requestObj.GetComponent<UI_MyGuild>();
				joinGuild.m_OnClose = isFinish =>
				{
					Close();
				};
				joinGuild.Open(m_GuildShowInfo, gameObject);
				break;
			default:
				break;
		}
	}

	public void RequestMyGuildInfo(System.Action onComplete)
	{
		// FrontalCollider is set for the request and cleared again on the error path and on the
		// joined path.
		UIManager.I.CommonUI.FrontalCollider = true;

		GuildShowMyGuildSendParam guildShowMyGuildSendParam = new GuildShowMyGuildSendParam();
		NetworkManager.I.Request<GuildShowMyGuildSendParam, GuildShowMyGuildModel>(GuildShowMyGuildModel.URL, guildShowMyGuildSendParam, (ret) =>
		{
			if(ret.Error != App.Network.Error.None)
			{
				// Yes resends the whole request with the same onComplete. No switches to the Fatal
				// out-game scene, and onComplete is not called.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
				{
					if(sel == Dialog.Result.Yes)
					{
						RequestMyGuildInfo(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				
				UIManager.I.CommonUI.FrontalCollider = false;
				return;
			}

			// ギルド情報
			m_GuildShowInfo = ret.result;

			GuildInfoHelper.m_CountryInfoList = ret.result.countryInfoList;
			GuildInfoHelper.m_CountryDefaultValue = ret.result.countryDefaultValue;

			// ギルド参加情報
			Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;

			// ギルド協力クエストボーナス
			Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;

			// ヘルパー情報 : ギルドID
			if(ret.result.guildInfo != null)
			{
				// The player's guildId mirrors the response: the guild's base id when a guild is
				// present, otherwise 0.
				Singleton<GlobalDataManager>.I.m_Player.status.guildId = ret.result.guildInfo.baseInfo.id;
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.status.guildId = 0;
			}


			// 初期表示判定
			if(m_GuildShowInfo.guildInfo == null)
			{
				// ギルド未加入
				ChangeStatus(JoinStatus.NotJoin);
				
			}
			else
			{
				// ギルド済み
				ChangeStatus(JoinStatus.Join);

				UIManager.I.CommonUI.FrontalCollider = false;
			}

			onComplete();
		});
	}

	#endregion //Methods

	#region Events

	private void OnButton( GameObject buttonObj )
	{
		// Buttons are matched by GameObject name; only "Button Close" is handled.
		switch ( buttonObj.name )
		{
			case "Button Close":
				Close();
				break;
		}
	}

	#endregion //Events

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Destroys any tracked talk object first, then parents a new instance under parent at unit
		// scale and returns its component.
		DestroySimpleTalk();

		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;

		obj.transform.parent = parent.transform;
		obj.transform.localScale = new Vector3(1f, 1f, 1f);

		return obj.GetComponent<UI_SimpleTalk>();
	}

	private void DestroySimpleTalk()
	{
		if (this.m_SimpleTalk != null)
		{
			Destroy(this.m_SimpleTalk.gameObject);
			this.m_SimpleTalk = null;
		}
	}
}
