/*
 * Guild edit hub. Open caches the guild, member list, battle status and own role, builds the flag
 * preview once, copies editable settings into working fields and shows menus by role. Flag, accept
 * type and country edits change only those fields until OnEditButton validates and sends them.
 * Member actions store a MemberAction and open the member list, and the selection handler
 * dispatches on that action. Every server action goes through ConfirmAndRequest and Request: a
 * Yes/No confirm, then a blocking request with retry or fatal exit on error. After that come an
 * optional success action, a completion message and Close(true).
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;
using Message;

/// <summary>
/// ギルド編集ハブ（ギルド情報の編集・メンバーの管理・解散・脱退）
/// </summary>
public class UI_EditGuild : MonoBehaviour
{
	/// <summary>メンバー一覧で選んだメンバーに行う操作</summary>
	private enum MemberAction
	{
		Dismiss,			// 除名
		AppointMaster,		// ギルマス任命
		AppointSubMaster,	// 副ギルマス任命・解任
	}

	#region Fields

	[SerializeField]
	private GameObject m_FlagImageObj;

	[SerializeField]
	private UILabel m_NameLabel;

	[SerializeField]
	private UILabel m_DescriptionLabel;

	[SerializeField]
	private UILabel m_AcceptTypeLabel;

	[SerializeField]
	private UILabel m_NeedRankLabel;

	[SerializeField]
	private UILabel m_CountryLabel;

	[SerializeField]
	private GameObject m_EditMenuObj;		// ギルマス・副ギルマスだけが使うメニュー

	[SerializeField]
	private GameObject m_MasterMenuObj;		// ギルマスだけが使うメニュー（解散・ギルマス任命）

	[SerializeField]
	private UI_EditGuildMember m_EditMember;	// メンバー一覧

	/// <summary>
	/// Called by Close with the change flag just before the hub destroys itself.
	/// </summary>
	public Action<bool> m_OnClose;

	/// <summary>
	/// Cached by Open; the guild id from here goes into every request.
	/// </summary>
	private GuildInfoModel.Param m_GuildInfo;
	private List<UserGuildInfoModel.Param> m_UserGuildList;
	private GuildInfoHelper.GuildEventStatus m_EventStatus;
	private UserGuildInfoModel.UserGuildRole m_GuildRole;

	private UI_GuildFlag m_GuildFlag;
	/// <summary>
	/// Working copies of the flag parts, filled by Open and the flag editor and sent only by
	/// OnEditButton.
	/// </summary>
	private int m_FlagColor;
	private int m_FlagDesign;
	private int m_FlagAccessory;
	/// <summary>
	/// Working accept type, rank and country; the buttons and the country picker change these
	/// without contacting the server.
	/// </summary>
	private GuildInfoModel.GuildAcceptType m_AcceptType;
	private int m_NeedRank;
	private int m_Country;

	/// <summary>
	/// Set by OpenMemberList and read by OnSelectMember to pick which request a chosen member
	/// triggers.
	/// </summary>
	private MemberAction m_MemberAction;

	#endregion

	#region Methods

	/// <summary>
	/// ギルド編集ハブを開く
	/// </summary>
	/// <param name="guildInfo">ギルド基本情報</param>
	/// <param name="userGuildList">ギルドメンバー</param>
	/// <param name="eventStatus">ギルド合戦の状態</param>
	/// <param name="guildRole">自分の役職</param>
	public void Open(GuildInfoModel.Param guildInfo, List<UserGuildInfoModel.Param> userGuildList, GuildInfoHelper.GuildEventStatus eventStatus, UserGuildInfoModel.UserGuildRole guildRole)
	{
		m_GuildInfo = guildInfo;
		m_UserGuildList = userGuildList;
		m_EventStatus = eventStatus;
		m_GuildRole = guildRole;

		// Created only once per hub; a second Open reuses the same flag object.
		if (m_GuildFlag == null)
		{
			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			obj.transform.parent = m_FlagImageObj.transform;
			obj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			obj.transform.localPosition = Vector3.zero;
			m_GuildFlag = obj.GetComponent<UI_GuildFlag>();
		}

		m_FlagColor = guildInfo.flagColor;
		m_FlagDesign = guildInfo.flagDesign;
		m_FlagAccessory = guildInfo.flagAccessory;
		// SetData takes accessory, design, color, the reverse of the field order above.
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);

		m_NameLabel.text = guildInfo.name;
		m_DescriptionLabel.text = guildInfo.description;

		// Stored as an int on the guild info and cast to the enum so the buttons can cycle it.
		m_AcceptType = (GuildInfoModel.GuildAcceptType)guildInfo.acceptType;
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);

		m_NeedRank = guildInfo.needRank;
		m_NeedRankLabel.text = m_NeedRank.ToString();

		m_Country = guildInfo.country;
		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_Country);

		// Example: a SubMaster sees the edit menu but not the master menu; an ordinary member sees
		// neither.
		bool isMaster = (m_GuildRole == UserGuildInfoModel.UserGuildRole.Master);
		m_EditMenuObj.SetActive(isMaster || m_GuildRole == UserGuildInfoModel.UserGuildRole.SubMaster);
		m_MasterMenuObj.SetActive(isMaster);

		// Callbacks are rebound on each Open, and the list stays hidden until a member action
		// opens it.
		m_EditMember.m_OnBack = CloseMemberList;
		m_EditMember.m_OnUserListItem = OnSelectMember;
		m_EditMember.gameObject.SetActive(false);
	}

	/// <summary>
	/// ギルド編集ハブを閉じる
	/// </summary>
	/// <param name="isChanged">ギルドの情報が変わったか（呼び出し元で表示を作り直す）</param>
	public void Close(bool isChanged)
	{
		if (m_OnClose != null)
		{
			m_OnClose(isChanged);
		}
		// Object.Destroy is deferred to the end of the frame, so code following the callback in
		// this frame still sees the hub.
		Destroy(gameObject);
	}

	private void OpenMemberList(MemberAction action)
	{
		// Stored before the list opens so the selection handler knows which action to apply.
		m_MemberAction = action;
		m_EditMember.gameObject.SetActive(true);
		m_EditMember.Open(m_UserGuildList, m_EventStatus);
	}

	private void CloseMemberList()
	{
		m_EditMember.Close();
		// List items are destroyed on close, so each open rebuilds them from the cached member
		// list.
		m_EditMember.DestroyUserGuildListItem();
		m_EditMember.gameObject.SetActive(false);
	}

	/// <summary>
	/// 確認ダイアログで「はい」ならリクエストし、成功したら完了文言を出してハブを閉じる（呼び出し元が表示を作り直す）
	/// </summary>
	private void ConfirmAndRequest<TSend, TModel>(string confirmMessage, string url, TSend sendParam, Common_msg completeMessage, Action onSuccess) where TModel : BaseModel
	{
		// Any answer other than Yes does nothing and the hub stays open.
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMessage, (Dialog.Result sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				Request<TSend, TModel>(url, sendParam, completeMessage, onSuccess);
			}
		});
	}

	private void Request<TSend, TModel>(string url, TSend sendParam, Common_msg completeMessage, Action onSuccess) where TModel : BaseModel
	{
		// Blocks input while the request is pending; the response clears it before checking for
		// errors.
		UIManager.I.CommonUI.FrontalCollider = true;

		NetworkManager.I.Request<TSend, TModel>(url, sendParam, (ret) =>
		{
			UIManager.I.CommonUI.FrontalCollider = false;

			if (ret.Error != Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// Retry resends the same parameters with the same messages and success
						// action; No leaves for the fatal scene.
						Request<TSend, TModel>(url, sendParam, completeMessage, onSuccess);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// Runs before the completion message, so for disband and leave the player's guild id
			// is already cleared when the message appears.
			if (onSuccess != null)
			{
				onSuccess();
			}

			string message = Singleton<MessageManager>.I.GetMessage(completeMessage);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
				// Any answer closes the hub with isChanged true so the caller rebuilds its
				// display.
				Close(true);
			});
		});
	}

	/// <summary>
	/// ギルドを抜けた（解散した）ので自分のギルド情報を外す
	/// </summary>
	private void LeaveGuild()
	{
		// Set to 0; the top menu is refreshed only when OutGameManager is valid.
		Singleton<GlobalDataManager>.I.m_Player.status.guildId = 0;

		if (Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		}
	}

	#endregion //Methods

	#region Events

	/// <summary>
	/// ギルドフラッグを編集するボタン
	/// </summary>
	private void OnClickFlagEditButton(GameObject buttonObj)
	{
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_EditGuildFlag")) as GameObject;
		// Parented under the hub; the editor starts from the working flag values, and its
		// selection only updates the preview and fields.
		prefab.transform.parent = gameObject.transform;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		UI_EditGuildFlag uiFlag = prefab.GetComponent<UI_EditGuildFlag>();
		uiFlag.m_OnSelect = OnSelectEditFlagButton;
		uiFlag.Open(m_FlagColor, m_FlagDesign, m_FlagAccessory);
	}

	private void OnSelectEditFlagButton(int flagColor, int flagDesign, int flagAccessory)
	{
		m_FlagColor = flagColor;
		m_FlagDesign = flagDesign;
		m_FlagAccessory = flagAccessory;
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);
	}

	/// <summary>
	/// ギルドの加入種別、前へボタン
	/// </summary>
	private void OnAcceptTypePrevButton(GameObject buttonObj)
	{
		// Cycles backward: Public wraps to Private, and any other value steps to the previous enum
		// value.
		m_AcceptType = (m_AcceptType == GuildInfoModel.GuildAcceptType.Public) ? GuildInfoModel.GuildAcceptType.Private : m_AcceptType - 1;
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	/// <summary>
	/// ギルドの加入種別、次へボタン
	/// </summary>
	private void OnAcceptTypeNextButton(GameObject buttonObj)
	{
		// Cycles forward: Private wraps to Public, and any other value steps to the next one.
		m_AcceptType = (m_AcceptType == GuildInfoModel.GuildAcceptType.Private) ? GuildInfoModel.GuildAcceptType.Public : m_AcceptType + 1;
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	/// <summary>
	/// ギルドの国名選択
	/// </summary>
	private void OnSelectCountryButton(GameObject buttonObj)
	{
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountry")) as GameObject;
		prefab.transform.parent = gameObject.transform;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		UI_GuildSelectCountry selectCountry = prefab.GetComponent<UI_GuildSelectCountry>();
		// The picker's choice updates only the working country and its label.
		selectCountry.m_OnSelect = (int countryId) =>
		{
			m_Country = countryId;
			m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_Country);
		};
		selectCountry.Open();
	}

	/// <summary>
	/// ギルド情報の編集を適用するボタン
	/// </summary>
	private void OnEditButton(GameObject buttonObj)
	{
		// The description is trimmed before validation, and the trimmed text is what gets sent.
		string description = m_DescriptionLabel.text.Trim();
		if (!GuildInfoHelper.CheckGuildDescription(description))
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_DESCRIPTION_INPUT_ERROR), null);
			return;
		}
		// Need rank is read back from its label; on a failed parse TryParse leaves m_NeedRank at 0
		// and nothing is sent.
		if (!int.TryParse(m_NeedRankLabel.text, out m_NeedRank))
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_NEED_RANK_INPUT_ERROR), null);
			return;
		}

		// Sends every working value together, so unchanged settings go back as Open loaded them.
		GuildEditSendParam sendParam = new GuildEditSendParam();
		sendParam.guildId = m_GuildInfo.id;
		sendParam.description = description;
		sendParam.acceptType = (int)m_AcceptType;
		sendParam.needRank = m_NeedRank;
		sendParam.country = m_Country;
		sendParam.flagColor = m_FlagColor;
		sendParam.flagDesign = m_FlagDesign;
		sendParam.flagAccessory = m_FlagAccessory;

		// No success action here; the completion dialog closes the hub with isChanged true.
		ConfirmAndRequest<GuildEditSendParam, GuildEditModel>(
			Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_EDIT_CONFIRM),
			GuildEditModel.URL, sendParam, Common_msg.GUILD_EDIT_GUILD_COMPLETE, null);
	}

	/// <summary>メンバー除名ボタン</summary>
	private void OnClickDismissMembersButton(GameObject buttonObj)
	{
		OpenMemberList(MemberAction.Dismiss);
	}

	/// <summary>ギルマス任命ボタン</summary>
	private void OnClickAppointMasterButton(GameObject buttonObj)
	{
		OpenMemberList(MemberAction.AppointMaster);
	}

	/// <summary>副ギルマス任命ボタン</summary>
	private void OnClickAppointSubMasterButton(GameObject buttonObj)
	{
		OpenMemberList(MemberAction.AppointSubMaster);
	}

	/// <summary>
	/// メンバー一覧でメンバーを選んだ
	/// </summary>
	private void OnSelectMember(UserGuildInfoModel.Param member)
	{
		int targetUserId = member.guildInfo.userId;
		// The name is inserted into each confirm message below.
		string name = member.userInfo.name;

		// 自分自身は対象にしない
		if (targetUserId == Singleton<GlobalDataManager>.I.m_Player.info.id)
		{
			return;
		}

		// Role is stored as an int and cast; only the sub master branch uses it.
		UserGuildInfoModel.UserGuildRole role = (UserGuildInfoModel.UserGuildRole)member.guildInfo.role;

		switch (m_MemberAction)
		{
		case MemberAction.Dismiss:
			{
				// Dismiss uses the same withdraw request as leaving, but with the chosen member as
				// target.
				GuildWithdrawSendParam sendParam = new GuildWithdrawSendParam();
				sendParam.guildId = m_GuildInfo.id;
				sendParam.targetUserId = targetUserId;
				ConfirmAndRequest<GuildWithdrawSendParam, GuildWithdrawModel>(
					Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_WITHDRAW_MEMBER_CONFIRM, name),
					GuildWithdrawModel.URL, sendParam, Common_msg.GUILD_DISMISS_GUILD_COMPLETE, null);
			}
			break;

		case MemberAction.AppointMaster:
			{
				GuildDelegateGuildMasterSendParam sendParam = new GuildDelegateGuildMasterSendParam();
				sendParam.guildId = m_GuildInfo.id;
				sendParam.targetUserId = targetUserId;
				ConfirmAndRequest<GuildDelegateGuildMasterSendParam, GuildDelegateGuildMasterModel>(
					Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_DELEGATE_GUILD_MASTER_CONFIRM, name),
					GuildDelegateGuildMasterModel.URL, sendParam, Common_msg.GUILD_DELEGATE_GUILD_MASTER_COMPLETE, null);
			}
			break;

		case MemberAction.AppointSubMaster:
			// One button toggles sub master: choosing the master shows an error, a sub master is
			// removed, and anyone else is appointed.
			if (role == UserGuildInfoModel.UserGuildRole.Master)
			{
				// ギルマスは副ギルマスにできない
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_APPOINT_MASTER_TO_SUBMASTER_ERROR), null);
			}
			else if (role == UserGuildInfoModel.UserGuildRole.SubMaster)
			{
				// 副ギルマスを選んだら解任
				GuildRemoveGuildSubMasterSendParam sendParam = new GuildRemoveGuildSubMasterSendParam();
				sendParam.guildId = m_GuildInfo.id;
				sendParam.targetUserId = targetUserId;
				ConfirmAndRequest<GuildRemoveGuildSubMasterSendParam, GuildRemoveGuildSubMasterModel>(
					Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_REMOVE_GUILD_SUBMASTER_CONFIRM, name),
					GuildRemoveGuildSubMasterModel.URL, sendParam, Common_msg.GUILD_REMOVE_GUILD_SUBMASTER_COMPLETE, null);
			}
			else
			{
				GuildDelegateGuildSubMasterSendParam sendParam = new GuildDelegateGuildSubMasterSendParam();
				sendParam.guildId = m_GuildInfo.id;
				sendParam.targetUserId = targetUserId;
				ConfirmAndRequest<GuildDelegateGuildSubMasterSendParam, GuildDelegateGuildSubMasterModel>(
					Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_DELEGATE_GUILD_SUBMASTER_CONFIRM, name),
					GuildDelegateGuildSubMasterModel.URL, sendParam, Common_msg.GUILD_DELEGATE_GUILD_SUBMASTER_COMPLETE, null);
			}
			break;
		}
	}

	/// <summary>
	/// ギルド解散ボタン（ギルマスのみ）
	/// </summary>
	private void OnClickDisbandButton(GameObject buttonObj)
	{
		// On success LeaveGuild clears the player's guild before the completion message.
		GuildDisbandSendParam sendParam = new GuildDisbandSendParam();
		sendParam.guildId = m_GuildInfo.id;
		ConfirmAndRequest<GuildDisbandSendParam, GuildDisbandModel>(
			Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_DISBAND_CONFIRM),
			GuildDisbandModel.URL, sendParam, Common_msg.GUILD_DISBAND_GUILD_COMPLETE, LeaveGuild);
	}

	/// <summary>
	/// ギルド脱退ボタン
	/// </summary>
	private void OnClickLeaveButton(GameObject buttonObj)
	{
		// ギルマスは脱退できない（任命するか解散する）
		if (m_GuildRole == UserGuildInfoModel.UserGuildRole.Master)
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_WITHDRAW_MASTER_ERROR), null);
			return;
		}

		// Leaving is a withdraw with the player's own id as target, followed by LeaveGuild on
		// success.
		GuildWithdrawSendParam sendParam = new GuildWithdrawSendParam();
		sendParam.guildId = m_GuildInfo.id;
		sendParam.targetUserId = Singleton<GlobalDataManager>.I.m_Player.info.id;
		ConfirmAndRequest<GuildWithdrawSendParam, GuildWithdrawModel>(
			Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_WITHDRAW_CONFIRM),
			GuildWithdrawModel.URL, sendParam, Common_msg.GUILD_WITHDRAW_GUILD_COMPLETE, LeaveGuild);
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	private void OnBackButton(GameObject buttonObj)
	{
		// Closes with isChanged false, so the caller keeps its current display.
		Close(false);
	}

	#endregion //Events
}
