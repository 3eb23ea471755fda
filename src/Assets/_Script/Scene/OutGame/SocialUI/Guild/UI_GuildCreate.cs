/*
 * Builds a guild creation form. Open resets every field through InitializeView and shows the
 * crystal cost from the player's guild data. Buttons edit the flag, the acceptance type and the
 * country, while the name, description and required rank come from labels. The create button
 * validates those inputs, asks for confirmation and calls RequestCreateGuild; its success path
 * updates the player's crystals and guild id, refreshes helper data and then runs
 * ShowCreateGuildLogo. FrontalCollider, set for the request, stays on through that success path
 * until the completion dialog is dismissed, and each error case clears it itself.
 */
using UnityEngine;
using System;
using App.Network;
using Message;

public class UI_GuildCreate : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private UILabel m_CreateNameLabel;

	[SerializeField]
	private GameObject m_CreateFlagImageObj;

	[SerializeField]
	private UILabel m_CreateDescriptionLabel;

	[SerializeField]
	private UILabel m_AcceptTypeLabel;

	[SerializeField]
	private UILabel m_NeedRankLabel;

	[SerializeField]
	private UILabel m_CountryLabel;

	[SerializeField]
	private UILabel m_CostValueLabel;

	/// <summary>
	/// This panel's close callback is invoked after the completion dialog.
	/// </summary>
	[SerializeField]
	private UI_NewGuild m_NewGuildObj;

	private UI_GuildFlag m_GuildFlag;
	/// <summary>
	/// All three indices start at 1 in InitializeView and change only through the flag editor
	/// callback.
	/// </summary>
	private int m_FlagColor;
	private int m_FlagDesign;
	private int m_FlagAccessory;
	private GuildInfoModel.GuildAcceptType m_AcceptType;
	private int m_NeedRank;
	private int m_Country;

	private GuildShowMyGuildModel.Param m_MyGuildShowInfo;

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

	/// <summary>
	/// UI_ギルドを開く
	/// </summary>
	/// <param name="myGuildShowInfo">ギルド情報</param>
	public void Open(GuildShowMyGuildModel.Param myGuildShowInfo)
	{
		// InitializeView runs first and sets the cost label to "0", which the next lines overwrite
		// with jewelNumForCreate.
		InitializeView();

		m_MyGuildShowInfo = myGuildShowInfo;

		// ギルド作成必要クリスタル
		m_CostValueLabel.text = m_MyGuildShowInfo.jewelNumForCreate.ToString();
	}

	public void InitializeView()
	{
		// フラグ
		if (m_GuildFlag == null)
		{
			// The flag is created once and reused on later Opens; only its data is reset below.
			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			obj.transform.parent = m_CreateFlagImageObj.transform;
			obj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			obj.transform.localPosition = Vector3.zero;
			m_GuildFlag = obj.GetComponent<UI_GuildFlag>();
		}


		m_CreateNameLabel.text = string.Empty;
		m_CreateDescriptionLabel.text = string.Empty;
		m_CostValueLabel.text = "0";

		m_FlagColor = 1;
		m_FlagDesign = 1;
		m_FlagAccessory = 1;
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);

		m_AcceptType = GuildInfoModel.GuildAcceptType.Public;
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);

		m_NeedRank = 1;
		m_NeedRankLabel.text = m_NeedRank.ToString();

		// The default country comes from the static GuildInfoHelper value that
		// UI_Guild.RequestMyGuildInfo fills and UI_Guild.Close resets, so after that Close it
		// reads 0.
		m_Country = GuildInfoHelper.m_CountryDefaultValue;
		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_Country);
	}

	/// <summary>
	/// UI_ギルドを閉じる
	/// </summary>
	public void Close()
	{
	}

	/// <summary>
	/// ギルド作成をリクエスト
	/// </summary>
	public void RequestCreateGuild(System.Action onComplete)
	{
		GuildCreateSendParam guildCreateSendParam = new GuildCreateSendParam();

		// The request carries the client's current crystal count alongside the form fields; the
		// acceptance type is sent as its integer value.
		guildCreateSendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		guildCreateSendParam.name = m_CreateNameLabel.text;
		guildCreateSendParam.description = m_CreateDescriptionLabel.text;
		guildCreateSendParam.acceptType = (int)m_AcceptType;
		guildCreateSendParam.needRank = m_NeedRank;
		guildCreateSendParam.country = m_Country;
		guildCreateSendParam.flagColor = m_FlagColor;
		guildCreateSendParam.flagDesign = m_FlagDesign;
		guildCreateSendParam.flagAccessory = m_FlagAccessory;

		UIManager.I.CommonUI.FrontalCollider = true;

		NetworkManager.I.Request<GuildCreateSendParam, GuildCreateModel>(GuildCreateModel.URL, guildCreateSendParam, (ret) =>
		{
			// Error.None alone is not enough. Only result.success == 1 updates crystals and guild
			// id; any other value clears FrontalCollider without a message.
			switch (ret.Error)
			{
				case App.Network.Error.None:
					// 通信成功

					if (ret.result.success == 1)
					{
						// クリスタル情報
						Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;

						// ギルドID
						Singleton<GlobalDataManager>.I.m_Player.status.guildId = ret.result.guildInfo.id;

						// メニューの更新
						if (Singleton<OutGameManager>.IsValid())
						{
							Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
						}

						// onComplete runs after the helper-info refresh returns, whatever error it
						// reports, and FrontalCollider stays set for the logo step.
						Singleton<OutGameManager>.I.RequestUpdateHelperInfos((err) =>
						{
							onComplete();
						});
					}
					else
					{
						UIManager.I.CommonUI.FrontalCollider = false;
					}

					break;

				// A crystal shortage offers the purchase screen under the system GUI camera. That
				// screen is destroyed when it closes and creation is not retried, so the player
				// must press create again.
				case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
				case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
					{
						// クリスタルが足りません
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), result =>
								{
									if (result == Dialog.Result.Yes)
									{
										//クリスタル販売画面遷移
										var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
										obj.transform.parent = UIManager.I.SystemGUICamera.transform;
										obj.transform.localScale = new Vector3(1f, 1f, 1f);
										obj.transform.localPosition = Vector3.zero;

										UI_Purchase purchase = obj.GetComponent<UI_Purchase>();

										purchase.m_OnClose = bPurchased =>
										{
											//戻る
											Destroy(purchase.gameObject);
										};

									}
								}, false);

						UIManager.I.CommonUI.FrontalCollider = false;
						break;
					}

				// These two server rejections show the server's own error text in an OK dialog.
				case Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:
				case Error.ERR_GUILD_NEED_RANK_MAX_OVER:
					// 前提エリアと必要ランクのエラー系を統合
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);

					UIManager.I.CommonUI.FrontalCollider = false;
					break;


				case App.Network.Error.ERR_GUILD_ALREADY_EXIST:
					{
						string message;

						message = Singleton<MessageManager>.I.GetMessage(Common_msg.ERR_GUILD_ALREADY_EXIST);
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);

						UIManager.I.CommonUI.FrontalCollider = false;


						break;
					}

				// For any other error, Yes resends with the same onComplete and No switches to the
				// Fatal scene.
				default:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestCreateGuild(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

					UIManager.I.CommonUI.FrontalCollider = false;
					break;
			}
		});
	}

	#endregion //Methods

	#region Events

	/// <summary>
	/// ギルドフッラグを編集するボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnClickFlagEditButton(GameObject buttonObj)
	{
		// The editor opens under this form with the current indices, and its callback feeds
		// OnSelectEditFlagButton.
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_EditGuildFlag")) as GameObject;
		prefab.transform.parent = gameObject.transform;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		UI_EditGuildFlag uiFlag = prefab.GetComponent<UI_EditGuildFlag>();
		uiFlag.m_OnSelect = OnSelectEditFlagButton;
		uiFlag.Open(m_FlagColor, m_FlagDesign, m_FlagAccessory);
	}

	/// <summary>
	/// ギルドフラッグを編集から適用ボタンボタンが押された時	
	/// </summary>
	/// <param name="flagColor">フラグカラーのインデックス</param>
	/// <param name="flagDesign">フラグデザインのインデックス</param>
	/// <param name="flagAccessory">フラグアクセサリーのインデックス</param>
	private void OnSelectEditFlagButton(int flagColor, int flagDesign, int flagAccessory)
	{
		m_FlagColor = flagColor;
		m_FlagDesign = flagDesign;
		m_FlagAccessory = flagAccessory;
		// SetData takes accessory, design, color, the reverse of the editor's Open(color, design,
		// accessory); keep the orders straight when changing either.
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);
	}

	/// <summary>
	/// ギルドの加入種別前へボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnAcceptTypePrevButton(GameObject buttonObj)
	{
		// This is the same wrap-around cycle as the search panel: Prev from Public goes to
		// Private, and others step down by one.
		if (m_AcceptType == GuildInfoModel.GuildAcceptType.Public)
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Private;
		}
		else
		{
			m_AcceptType -= 1;
		}

		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	/// <summary>
	/// ギルドの加入種別、次へボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnAcceptTypeNextButton(GameObject buttonObj)
	{
		// Next from Private wraps back to Public.
		if (m_AcceptType == GuildInfoModel.GuildAcceptType.Private)
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Public;
		}
		else
		{
			m_AcceptType += 1;
		}

		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	/// <summary>
	/// ギルドの国名選択
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnSelectCountryButton(GameObject buttonObj)
	{
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountry")) as GameObject;
		// Unlike the search panel, this picker is parented directly under the form.
		prefab.transform.parent = this.gameObject.transform;
		prefab.transform.localScale = Vector3.one;

		// 真ん中に配置
		prefab.transform.localPosition = Vector3.zero;

		UI_GuildSelectCountry selectCountry = prefab.GetComponent<UI_GuildSelectCountry>();
		selectCountry.m_OnSelect = OnSelectCountryListItemButton;
		selectCountry.Open();
	}

	/// <summary>
	/// ギルドの作成ボタン
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	private void OnCreateButton(GameObject buttonObj)
	{
		// Checks run in this order: empty trimmed name, name rules, description rules, then
		// required rank. The first failure shows its message and stops.
		string name = m_CreateNameLabel.text.Trim();

		if (name == null || name.Length <= 0)
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_NAME_INPUT_ERROR_EMPTY);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		if (!GuildInfoHelper.CheckGuildName(name))
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_NAME_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		string description = m_CreateDescriptionLabel.text.Trim();

		if (!GuildInfoHelper.CheckGuildDescription(description))
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_DESCRIPTION_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		// TryParse writes into m_NeedRank, so rank text that is not a number sets it to 0 before
		// the dialog shows.
		if (!int.TryParse(m_NeedRankLabel.text, out m_NeedRank))
		{
			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
			});
			return;
		}

		string createMessage = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_CONFIRM);
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, createMessage, (Dialog.Result sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				// ShowCreateGuildLogo is passed as onComplete, so the logo plays only after a
				// successful create and helper refresh.
				RequestCreateGuild(ShowCreateGuildLogo);
			}
		});
	}

	private void ShowCreateGuildLogo()
	{
		// The logo sits on the overlay GUI camera. The jingle starts at once, while the completion
		// dialog waits for the logo's trigger.
		GameObject logoObj = (GameObject)Instantiate(Resources.Load ("Logo/Prefabs/logo_guildcreated"));
		Logo logo = logoObj.GetComponent<Logo>();
		logo.transform.parent = UIManager.I.OverlaySystemGUICamera.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localRotation = Quaternion.identity;
		LogoTrigger trigger = logoObj.GetComponent <LogoTrigger>();
		trigger.onComplete = () => {

			string message;
			message = Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_GUILD_COMPLETE);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
				// Where UI_Guild.ChangeStatus created the UI_NewGuild panel, this callback runs
				// UI_Guild.Close and destroys the whole guild screen.
				m_NewGuildObj.m_OnClose(true);

				UIManager.I.CommonUI.FrontalCollider = false;
			});
		};
		SoundManager.I.Play(SoundManager.JINGLE.Areaclear, false);
	}

	/// <summary>
	/// ギルドの国名選択
	/// </summary>
	/// <param name="countryId">国ID</param>
	private void OnSelectCountryListItemButton(int countryId)
	{
		m_Country = countryId;

		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_Country);
	}

	#endregion //Events

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// The previous talk object is destroyed and the new one is stored in m_SimpleTalk, so each
		// call replaces the one before.
		DestroySimpleTalk();

		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;

		obj.transform.parent = parent.transform;
		obj.transform.localScale = new Vector3(1f, 1f, 1f);

		this.m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

		return this.m_SimpleTalk;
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
