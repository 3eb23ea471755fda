/*
 * Shows a character's bust image and name, and destroys its own object when any UI_Widget on that
 * object reports that its animation has finished. Awake subscribes to each of those widgets.
 * UpdateData takes the name from the player's stock card with that ID, or leaves it blank when
 * there is none. It sets the texture only when the asynchronous load returns a usable asset.
 */
using UnityEngine;

/// <summary>
/// キャラクターの画像と名前を表示する (演出が終わったら消える)
/// </summary>
public class UI_CharaName : MonoBehaviour
{
	[SerializeField] private UITexture m_CharaTexture = null;	// キャラ画像
	[SerializeField] private UILabel m_NameLabel = null;		// キャラ名

	void Awake()
	{
		foreach (UI_Widget widget in GetComponents<UI_Widget>())
		{
			widget.callbackAnimeFinished += OnCallbackAnimeFinished;
		}
	}

	/// <summary>
	/// キャラIDから表示を更新する
	/// </summary>
	public void UpdateData(int charaId)
	{
		var card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.cardId == charaId);
		m_NameLabel.text = (card != null) ? card.name : string.Empty;

		Singleton<ResourceManager>.I.LoadAsyncRequest(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, charaId), this, delegate(AssetModel asset) {
			if (asset == null || asset.asset == null) {
				return;
			}
			m_CharaTexture.mainTexture = asset.asset as Texture2D;
		});
	}

	/// <summary>
	/// 演出終了で自分を消す
	/// </summary>
	public void OnCallbackAnimeFinished(UI_Widget widget)
	{
		Destroy(gameObject);
	}
}
