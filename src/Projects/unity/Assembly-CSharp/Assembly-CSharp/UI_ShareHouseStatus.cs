/*
 * Shows the status view of the share-house screen. Open starts a coroutine that requests the
 * status and stores it in GlobalDataManager. It then fills the graph, value labels, icons and
 * per-character heart bars. Next it loads the character textures and the hero texture
 * asynchronously and waits for both. The help button opens a notification page built from the
 * stored status.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_ShareHouseStatus : UI_ShareHouseSnsViewBase
{
    [SerializeField]
    protected StatusGraph m_graph;
    [SerializeField]
    protected UILabel[] m_status;

	[SerializeField]
	protected UISprite[] m_StatusIcon;
	[SerializeField]
	protected UILabel[] m_statusMax;
	[SerializeField]
	protected UIProgressBar[] m_charaHartBar;
	[SerializeField]
	public UITexture[] charaImages;
	[SerializeField]
	public UISprite[] charaHartMax;
	[SerializeField]
	public UITexture heroImage;

	private Action m_OnClose;

	[SerializeField]
	private float m_AnimationTime = 0.8f;

	/// <summary>
	/// 画面を閉じるか閉じないかを判断する.
	/// </summary>
	public override bool CanClose()
	{
		return true;
	}

	public void Open(Action onClose)
    {
		m_OnClose = onClose;
		StartCoroutine( _Open());
    }

	private IEnumerator _Open()
	{
		// 全体のステータス取得
		ShareHouseStatusModel.Param param = null;
		bool isFinished = false;
		ShareHouseStatusModel.RequestStatus((ShareHouseStatusModel.Param data) =>
		{
			isFinished = true;
			param = data;
		}
		);

		// 取得完了まで待機
		while (!isFinished)
		{
			yield return null;
		}

		if( param == null )
		{
			// With no status returned, the coroutine ends and the view stays unfilled.
			yield break;
		}

        Singleton<GlobalDataManager>.I.SetSharehouseStatus(param);

		// 全体ステータスを設定
		var statusValueList = param.playerStatus.Select(o => {return (float)o.value / (float)o.valueMax;}).ToArray();
		m_graph.Setup(statusValueList,m_AnimationTime);

		// The label, max and icon arrays are indexed by playerStatus, so they need at least that
		// many entries.
		for(int i = 0; i < param.playerStatus.Length;i++)
		{
			m_status[i].gameObject.SetActive(true);
			m_status[i].text = param.playerStatus[i].value.ToString();
			m_statusMax[i].gameObject.SetActive(true);
			// Max is shown in its own label, so the display reads "30" next to "/60".
			m_statusMax[i].text = "/" + param.playerStatus[i].valueMax.ToString();
			m_StatusIcon[i].gameObject.SetActive(true);
			m_StatusIcon[i].SetSprite(param.playerStatus[i].icon);

		}

		// キャラクターの親愛度設定
		for(int i = 0; i < param.characters.Length; i++)
		{
			m_charaHartBar[i].gameObject.SetActive(true);
			m_charaHartBar[i].value = (float)param.characters[i].heart / (float)param.characters[i].heartMax;

			// 親愛度満タン時は+判定をだす
			charaHartMax[i].gameObject.SetActive(true);
			// The full-heart mark stays visible only when heart has reached heartMax.
			charaHartMax[i].gameObject.SetActive(param.characters[i].heart >= param.characters[i].heartMax);
		}

		var charaPaths = param.characters.Select(o=> o.GetTextureAssetPath()).ToList();
		// loadCount starts at the number of character paths. The batch callback lowers it once per
		// character image, and the hero load adds one and later removes one. For example, 3 paths
		// and 3 images go 3, then 4, then 0.
		int loadCount = charaPaths.Count;
		Singleton<ResourceManager>.I.LoadAsyncRequest(charaPaths,this, (AssetsModel assets) =>
		{
			for(int i = 0; i < charaImages.Length; i++)
			{
				loadCount--;
				charaImages[i].gameObject.SetActive(true);
				charaImages[i].mainTexture = assets.results[charaPaths[i]].asset as Texture2D;
			}
		}
		, true, false, true);
		
        loadCount++;
		var heroPath = param.GetStatusTextureAssetPath();
		Singleton<ResourceManager>.I.LoadAsyncRequest(heroPath,this, (AssetModel asset) =>
{
		loadCount--;
		heroImage.gameObject.SetActive(true);
		heroImage.mainTexture = asset.asset as Texture2D;
		}
		, true, false, true);
		
	// Ends once both callbacks have run and the count has dropped to zero or below.
	while(loadCount > 0)
	{
		yield return null;
		}
	}
	
	void OnClose(GameObject button)
	{
		Util.SafeInvoke(m_OnClose);
    }

	private void OnClickHelp(GameObject button)
	{
		// Does nothing unless the manager, a stored status and a help key all exist.
		if (Singleton<GlobalDataManager>.IsValid() == false)
		{
			return;
		}

		if (Singleton<GlobalDataManager>.I.ShareHouseStatus == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.ShareHouseStatus.statusHelp))
		{
			return;
		}

		var url = GlobalDataManager.GetNotificationUrl(Singleton<GlobalDataManager>.I.ShareHouseStatus.statusHelp);
		Singleton<NotificationManager>.I.Open(url, null);

	}
}
