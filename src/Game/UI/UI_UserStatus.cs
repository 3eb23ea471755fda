/*
 * Shows a user's profile panel: name, comment, rank and BP progress, invite code, leader card art
 * and emblem. Open copies the passed info and status into labels and sliders and requests the
 * leader image asynchronously. It also sets the invite and emblem groups from flags on the global
 * player info. OnButton routes presses by object name to editors and dialogs, which are created as
 * children and destroyed in their close callbacks. The emblem texture is tracked through
 * m_EmblemPath: SetEmblemImage requests it, and UnloadEmblemPath (also run in OnDestroy) releases
 * it.
 */
using UnityEngine;
using System;

/// <summary>
/// ユーザーステータスUI
/// </summary>
public class UI_UserStatus : MonoBehaviour
{

	#region SerializeField

	// 名前
	[SerializeField]
	UILabel m_LabelName;
	// コメント
	[SerializeField]
	UILabel m_LabelComment;
	// 最終ログイン日時
	[SerializeField]
	UILabel m_LabelLastLogin;


	// リーダーのカードイラスト
	[SerializeField]
	UITexture m_TextureLeader;

	// ランク名表示
	[SerializeField]
	UILabel m_LabelBpRankName;
	// 現在の戦団ランク
	[SerializeField]
	UILabel m_LabelRank;
	// 戦団ランク成長率ゲージ
	[SerializeField]
	UISlider m_SliderRank;
	// 戦団ランク次のレベルまでの値
	[SerializeField]
	UILabel m_LabelRankAt;
	// BPトータル
	[SerializeField]
	UILabel m_LabelBpTotal;
	// BP成長度ゲージ
	[SerializeField]
	UISlider m_SliderBP;
	// BPネクストの値
	[SerializeField]
	UILabel m_LabelBpAt;
	// 一週間の最大獲得BP
	[SerializeField]
	UILabel m_LabelBpWeekly;
	// 最大所持カード数
	[SerializeField]
	UILabel m_LabelStatusCardMax;

	// 招待コード
	[SerializeField]
	UILabel m_LabelInviteCode;
	// ユーザーID
	[SerializeField]
	UILabel m_LabelUserID;

	// 自身のステータス
	[SerializeField]
	GameObject m_GroupMyself;
	// 自分以外のステータス
	[SerializeField]
	GameObject m_GroupFriend;
	// 招待のグループ
	[SerializeField]
	GameObject m_GroupInvite;
	// エンブレムグループ
	[SerializeField]
	GameObject m_GroupEmblem;

	// 背景画像
	[SerializeField]
	UISprite m_SpriteBG;

	// エンブレムのテクスチャ
	[SerializeField]
	UITexture m_TextureEmblem;
	// エンブレムの編集ボタン
	[SerializeField]
	GameObject m_EmblemEditButton;
	[SerializeField]
	GameObject m_EmblemNotEditButton;
	[SerializeField]
	GameObject m_GroupOKButton;
	[SerializeField]
	UILabel m_LabelNoEmblem;
	#endregion

	#region Menember variables

	/// <summary>
	/// Set by Open and called only from the back button; it may be null.
	/// </summary>
	private System.Action m_OnClose;

	/// <summary>
	/// Kept so the emblem check in Open and the brigade info button reuse the data of the user
	/// being shown.
	/// </summary>
	private UserInfoModel.Param m_UserInfo;
	private UserStatusModel.Param m_UserStatus;
	/// <summary>
	/// Path of the last leader image that finished loading. It is set only inside the load
	/// callback, so a failed or still pending load does not block a later Open from requesting it
	/// again.
	/// </summary>
	private string m_LastPath = string.Empty;

	/// <summary>
	/// A non-empty value means an emblem was requested through ResourceManager with this component
	/// as owner and must be released by UnloadEmblemPath.
	/// </summary>
	private string m_EmblemPath = string.Empty;

	#endregion

	private void OnDestroy()
	{
		UnloadEmblemPath();
	}

	/// <summary>
	/// オープン
	/// </summary>
	public void Open(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus, System.Action onClose)
	{
		m_OnClose = onClose;

		m_UserInfo = userInfo;
		m_UserStatus = userStatus;
		m_LabelName.text = userInfo.name;
		m_LabelComment.text = userInfo.comment;
		m_LabelBpRankName.text = userStatus.bpName;
		m_LabelBpTotal.text = userStatus.bp.ToString("#,0");
		m_LabelInviteCode.text = userInfo.inviteCode;
		m_LabelRank.text = userStatus.level.ToString();
		// Shows the distance to the next rank as threshold minus current, with "#,0" separators:
		// expNext 15000 and exp 12300 show "2,700".
		m_LabelRankAt.text = (userStatus.expNext - userStatus.exp).ToString("#,0");
		m_SliderRank.value = userStatus.ExpProgress01;
		m_LabelBpAt.text = (userStatus.bpNext - userStatus.bp).ToString("#,0");
		m_SliderBP.value = userStatus.BpProgress01;

		//リーダーのカードの設定
		string path = leader.GetImagePath(CardModel.Param.ImageKind.Bust);
		// If the path matches the last loaded image, the texture is kept and nothing is requested;
		// otherwise the old image is hidden until the new one arrives.
		if(m_LastPath != path)
		{
			m_TextureLeader.mainTexture = null;
			m_TextureLeader.gameObject.SetActive(false);

			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
				{
					Texture2D texture = (asset.asset as Texture2D);
					if (texture == null)
					{
						return;
					}
					// The widget can be destroyed before the async load completes, and Unity's
					// null check catches that.
					if (m_TextureLeader != null)
					{
						m_TextureLeader.mainTexture = texture;
						m_TextureLeader.gameObject.SetActive(true);
					}

					m_LastPath = path;
				});
		}

		m_GroupInvite.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag);

		// With the emblem feature closed, the emblem group is hidden, and the invite group,
		// background height and OK button are moved into a shorter layout.
		if (!Singleton<GlobalDataManager>.I.m_Player.info.IsOpenEmblemFlag)
		{
			m_GroupEmblem.gameObject.TrySetActive(false);
			m_GroupInvite.transform.localPosition = new Vector3(0.0f, -200.0f, 0.0f);
			m_SpriteBG.height = 400;
			m_GroupOKButton.transform.localPosition = Vector3.zero;
		}
		else if(!string.IsNullOrEmpty(m_UserInfo.emblemAsset))
		{
			SetEmblemImage(EmblemModel.Info.GetLargeImagePath(m_UserInfo.emblemAsset));
		}
		else
		{
			m_LabelNoEmblem.gameObject.TrySetActive(true);
		}

		// In a coop lobby the edit button is swapped for one that only opens a message dialog (the
		// "Button Emblem Not Edit" case).
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsInLobby())
		{
			m_EmblemEditButton.gameObject.TrySetActive(false);
			m_EmblemNotEditButton.gameObject.TrySetActive(true);
		}
	}

	/// <summary>
	/// ボタンが押された時の処理
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Cases match GameObject names, so renaming a button in the prefab leaves its press
		// unhandled.
		switch (buttonObj.name)
		{
			// 戻る
			case "Button Back":
				if (m_OnClose != null)
				{
					m_OnClose();
				}
				break;

			// ユーザー名変更
			case "Button Name Edit":
				// The close callback reads the new name from the global player info, not from
				// m_UserInfo, then destroys the editor.
				GameObject updateNameObj = Instantiate(Resources.Load("UI/Prefabs/UI_UpdateName")) as GameObject;
				updateNameObj.transform.parent = transform;
				updateNameObj.transform.localPosition = Vector3.zero;
				updateNameObj.transform.localScale = Vector3.one;
				updateNameObj.transform.localRotation = Quaternion.identity;
				var updateName = updateNameObj.GetComponent<UI_UpdateName>();
				updateName.Open(
					() =>
					{
						// 名前の更新
						m_LabelName.text = Singleton<GlobalDataManager>.I.m_Player.info.name;
						// 破棄
						Destroy(updateNameObj);
					}
				);
				break;

			// 自己紹介文の変更
			case "Button Comment Edit":
			// Tapping the comment frame opens the same editor as the edit button.
			case "Frame Comment":
				var go = Instantiate(Resources.Load("UI/Prefabs/UI_UpdateComment")) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localScale = Vector3.one;
				go.transform.position = Vector3.zero;
				var updateComment = go.GetComponent<UI_UpdateComment>();
				updateComment.Setup(m_LabelComment.text);
				updateComment.m_OnClose = (result) =>
				{
					// A null result leaves the label unchanged; the editor is destroyed either
					// way.
					if (result != null)
					{
						// 更新
						m_LabelComment.text = result.comment;
					}

					// 破棄
					GameObject.Destroy(updateComment.gameObject);
				};
				break;

			// 戦団情報
			case "Button Brigade Info":
				if (Singleton<OutGameManager>.IsValid())
				{
					// The brigade screen takes a PlayerModel.Param, so one is built from the info
					// and status given to Open; without an OutGameManager the press does nothing.
					PlayerModel.Param playerParam = new PlayerModel.Param();
					playerParam.info = m_UserInfo;
					playerParam.status = m_UserStatus;
					Singleton<OutGameManager>.I.Menu.OpenBrigadeInfo(playerParam);
				}
				break;

			// エンブレム編集
			case "Button Emblem Edit":
				UI_EmblemList emblemList = UI_Util.CreateUI<UI_EmblemList>(transform, "Emblem/UI_EmblemList");
				emblemList.Open((isUpdate, info) =>
				{
					// Only an update with info changes the emblem: an asset loads its large image,
					// and no asset releases the current one and shows the no-emblem label. The
					// list is destroyed in every case.
					if (isUpdate && info != null)
					{
						if (info.HasEmblemAsset)
						{
							SetEmblemImage(info.LargeImagePath);
						}
						else
						{
							UnloadEmblemPath();
							m_LabelNoEmblem.gameObject.TrySetActive(true);
						}
					}
					GameObject.Destroy(emblemList.gameObject);
				});
				break;

			case "Button Emblem Not Edit":
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMBLEM_NOT_EDIT),
					(_) => { }, false);
				break;
		}
	}

	/// <summary>
	/// エンブレムのロードを破棄
	/// </summary>
	private void UnloadEmblemPath()
	{
		// The texture is cleared before the release so the widget holds no released asset, and the
		// path is reset so SetEmblemImage treats the next path as new.
		m_TextureEmblem.mainTexture = null;
		if (!string.IsNullOrEmpty(m_EmblemPath) && Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(m_EmblemPath, this);
		}
		m_EmblemPath = string.Empty;
	}

	/// <summary>
	/// エンブレム画像の設定
	/// </summary>
	private void SetEmblemImage(string path)
	{
		m_LabelNoEmblem.gameObject.TrySetActive(false);
		// Same path: nothing reloads, only the no-emblem label is hidden. A new path releases the
		// old resource before the new one is recorded, so at most one emblem is held.
		if (m_EmblemPath != path)
		{
			m_TextureEmblem.gameObject.TrySetActive(false);
			UnloadEmblemPath();
			m_EmblemPath = path;

			// An empty path leaves the emblem cleared and hidden.
			if (!string.IsNullOrEmpty(path))
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
				{
					// this == null is Unity's test for a destroyed component, so a load finishing
					// after the panel is gone changes nothing.
					if(this == null || asset == null)
					{
						return;
					}
					Texture2D texture = (asset.asset as Texture2D);
					if (texture != null)
					{
						m_TextureEmblem.mainTexture = texture;
						m_TextureEmblem.gameObject.TrySetActive(true);
					}
				});
			}
		}
	}
}
