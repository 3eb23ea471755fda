/*
 * Shows a monster thumbnail with optional new and question-mark markers and a tap button. Callers
 * chain the Set methods and then call Setup, which loads the texture either by async request or by
 * direct load, with this component as owner. Awake sets hidden markers, no tap, requests on and
 * the default size, so settings only take effect when made after Awake.
 */
using UnityEngine;
using System;

/** キャラアイコン. */
public class UI_MonsterIcon : MonoBehaviour
{
	public static int IconDefaultSize = 128; // 元アイコンのピクセルサイズ.
	
	[SerializeField] private UITexture m_Icon          = null; // アイコン画像スプライト.
	
	[SerializeField] private UIButton m_Button          = null; // ボタン.
	[SerializeField] private BoxCollider m_ButtonCollider = null; // ポタンのコライダー.

	[SerializeField] private GameObject m_NewIcon       = null; // NEW!アイコンオブジェクト.
	[SerializeField] private GameObject m_HatenaIcon    = null; // ？アイコンオブジェクト.

	private Action<UI_MonsterIcon> m_TapHandler = null; // アイコンを押した時のイベント.
	private QuestModel.Param.MonsterInfo m_MonsterInfo;
	
	private bool m_RequestEnable = false; // リクエストを行うか否か.
	private bool m_Hatena        = false;
	
	public void Setup()
	{
		// With no monster info or a negative id nothing changes, and the previous texture stays.
		if (m_MonsterInfo == null || m_MonsterInfo.id < 0)
		{
			return;
		}

		string path = AssetModel.Monster.GetThumbnailAssetPath(m_MonsterInfo.id);
		m_Icon.mainTexture = null;
		// Clears the texture and releases what this icon owns before the new load starts.
		Singleton<ResourceManager>.I.Unload(this);

		// With m_Hatena set, the icon is left empty after the clear above.
		if(!m_Hatena)
		{
			if(m_RequestEnable == true)
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(path, this,
				(asset) =>
				{
					// The callback may run later, and only a loaded non-null asset is applied.
					if(asset != null && asset.asset)
					{
						m_Icon.mainTexture = asset.asset as Texture2D;
					}
				}, true, false, true);
			}
			else
			{
				Texture2D tex = Singleton<ResourceManager>.I.Load(path) as Texture2D;
				if(tex)
				{
					m_Icon.mainTexture = tex;
				}
			}
		}
	}

	private void Awake()
	{
		SetHatena(false);
		SetNewIcon(false);
		SetTapEnable(false);
		
		// デフォルトではリクエストを行う.
		SetRequestEnable(true);
		// デフォルトでは大きく設定.
		SetIconSize(IconDefaultSize);
	}
	private void OnDestroy()
	{
		m_Icon.mainTexture = null;
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	public QuestModel.Param.MonsterInfo GetMonsterInfo()
	{
		return m_MonsterInfo;
	}
	
	public UI_MonsterIcon SetMonsterInfo(QuestModel.Param.MonsterInfo monster)
	{
		m_MonsterInfo = monster;
		return this;
	}
	
	public UI_MonsterIcon SetNewIcon(bool newIcon)
	{
		m_NewIcon.SetActive(newIcon);
		return this;
	}
	
    /**
	 * 修正後のピクセルサイズを指定してアイコンサイズを変更する.
	 **/
	public UI_MonsterIcon SetIconSize(int pixelSize)
	{
		// Scale is relative to the 128-pixel source: 64 gives scale 0.5 and a collider of 64 by
		// 64.
		float scale = (float)pixelSize / IconDefaultSize;
		transform.SetLocalScale(scale, scale, 1f);
		m_ButtonCollider.size = new Vector3(pixelSize, pixelSize, 1.0f);
		return this;
	}

	/** ボタンの有効を設定する. */
	public UI_MonsterIcon SetTapEnable(bool tapEnable)
	{
		m_Button.enabled        = tapEnable;
		m_ButtonCollider.enabled = tapEnable;
		return this;
	}
	
	/** タップイベントのハンドラの設定. */
	public UI_MonsterIcon SetTapHandler(Action<UI_MonsterIcon> tapHandler)
	{
		m_TapHandler = tapHandler;
		return this;
	}

	/** リクエストを行うかの設定. */
	public UI_MonsterIcon SetRequestEnable(bool requestEnable)
	{
		m_RequestEnable = requestEnable;
		return this;
	}
	
	/** ?アイコン設定. */
	public UI_MonsterIcon SetHatena(bool hatena)
	{
		m_Hatena = hatena;
		return this;
	}

	// ボタン.
	private void OnButton()
	{
		// Passes this icon so one handler can serve many icons.
		Util.SafeInvoke(m_TapHandler, this);
	}
}
