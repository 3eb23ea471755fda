/*
 * Plays a tutorial. A title fades in over 0.75 s, holds for 5 s and fades out over 0.75 s, then
 * text pages are typed out one at a time, each with an optional image. Named iTween tweens ("in",
 * "wait", "out", "body") run each step, and OnButton uses those names to finish the running step
 * or move to the next page. m_State decides whether taps act on the title or the body. The first
 * page's image is requested while the title plays, and the completion callback runs after the last
 * page.
 */
using UnityEngine;

public class UI_Tutorial : MonoBehaviour {

	public enum State{
		Title,
		Body
	}

	[System.Serializable]
	public class OpenInfo{
		public string m_Title = string.Empty;
		public System.Collections.Generic.List<PageInfo> m_PageInfos = new System.Collections.Generic.List<PageInfo>();
	}

	[System.Serializable]
	public class PageInfo{
		public string m_Image = string.Empty;
		public string m_Body = string.Empty;
		/// <summary>
		/// Default balloon position for pages that do not set one.
		/// </summary>
		public Vector2 m_WindowPos = new Vector2(0f, -460f);
	}

	[SerializeField] private UISprite m_SpriteTitleBG;
	[SerializeField] private UILabel m_LabelTitle;
	[SerializeField] private UISprite m_SpriteBodyBG;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UISprite m_SpriteBodyNext;
	[SerializeField] private UITexture m_TextureImage;

	public OpenInfo m_OpenInfo;

	private System.Action m_OnComplete;
	private State m_State;
	/// <summary>
	/// Holds the last requested path, so the first page image requested in Open is not requested
	/// again by OpenPage(0).
	/// </summary>
	private string m_LastPath = string.Empty;

	private int m_Page;
	private string m_Body;

	/// <summary>
	/// Passed as iTween's speed for the body tween, so a longer body takes longer to type.
	/// </summary>
	public float m_TestBodySpeed = 20f;

	public void Open(OpenInfo openInfo, System.Action onComplete){
		m_OpenInfo = openInfo;

		m_OnComplete = onComplete;
		
		// タイトルアニメ
		System.Action<float> onTitleUpdate = delegate(float v) {
			var color = m_SpriteTitleBG.color;
			color.a = v;
			m_SpriteTitleBG.color = color;
		};
		System.Action onTitleOutComplete = delegate() {
			// タイトルを完全に透明にする
			onTitleUpdate(0f);
			
			// タイトル部分は見えなくした状態で
			m_State = State.Body;
			
			// ぺージ開始
			OpenPage(0);
		};
		System.Action onTitleWaitComplete = delegate() {
			iTween.ValueTo(gameObject, iTween.Hash("name","out", "from",1, "to",0, "time",0.75f, "onupdate",onTitleUpdate, "oncomplete",onTitleOutComplete));
		};
		System.Action onTitleInComplete = delegate() {
			// タイトル見えた状態を保持する
			onTitleUpdate(1f);
			
			// 見えておきたい時間値であれでfrom,toの値は参考に、オンアップデートは空、コンプリートは次へ
			iTween.ValueTo(gameObject, iTween.Hash("name","wait", "from",0, "to",1, "time",5f, "onupdate","dummy", "oncomplete",onTitleWaitComplete));
		};
		
		// タイトルの開始

		// テキストの反映
		m_LabelTitle.text = openInfo.m_Title;

		// 見えない状態にして
		onTitleUpdate(0f);

		// アニメーションする
		iTween.ValueTo(gameObject, iTween.Hash("name","in", "from",0, "to",1, "time",0.75f, "onupdate",onTitleUpdate, "oncomplete",onTitleInComplete));
		
		// 見えない状態にしておく
		m_SpriteBodyBG.gameObject.SetActive(false);
		m_TextureImage.gameObject.SetActive(false);

		// 初回ページ用の画像 読み込みを始める
		if(0 < openInfo.m_PageInfos.Count)
		{
			RequestImage( openInfo.m_PageInfos[0].m_Image );
		}

		// Taps during the title act on the title tweens until the fade-out completion switches
		// this to Body.
		m_State = State.Title;
	}

	public void OpenPage(int page){
		m_Page = page;

		if (m_Page < m_OpenInfo.m_PageInfos.Count){

			PageInfo pageInfo = m_OpenInfo.m_PageInfos[m_Page];

			m_SpriteBodyBG.gameObject.SetActive(true);

			// 吹き出しの位置を変更
			m_SpriteBodyBG.transform.localPosition	= pageInfo.m_WindowPos;

			// テキストイベント
			m_Body = pageInfo.m_Body;
			System.Action<float> onBodyUpdate = delegate(float v) {
				// The tween value is cut to a character count, e.g. 7.9 shows the first 7
				// characters; the next arrow appears only once all are shown.
				int vInt = (int)v;
				m_LabelBody.text = m_Body.Substring(0, vInt);
				m_SpriteBodyNext.gameObject.SetActive(vInt >= m_Body.Length);
			};
			System.Action onBodyComplete = delegate() {
				// 終わるまでタップで流し切る
				onBodyUpdate(m_Body.Length);
			};

			// 見えない状態から初期化しておく
			onBodyUpdate(0f);

			// テキストアニメ開始
			iTween.StopByName(gameObject, "body");
			iTween.ValueTo(gameObject, iTween.Hash("name","body", "from",0, "to",m_Body.Length, "speed",m_TestBodySpeed, "onupdate",onBodyUpdate, "oncomplete",onBodyComplete));

			// 画像の反映
			m_TextureImage.gameObject.SetActive(!string.IsNullOrEmpty(pageInfo.m_Image));
			RequestImage( pageInfo.m_Image );
		}else{
			// A page index past the end finishes the tutorial.
			if(m_OnComplete != null){
				m_OnComplete();
			}
		}
	}
	
	public void RequestImage(string fileName){
		// 拡張子は勝手に付けるポリシー
		string path = string.Format("Tutorial/{0}.png", fileName);

		// 直前と同じなら戻ろうぜ
		if(m_LastPath == path)
		{
			return;
		}
		m_LastPath = path;

		// 非表示にしておいてからリクエストを発行する
		m_TextureImage.mainTexture = null;
		m_TextureImage.gameObject.SetActive(false);

		// パスが空
		if( string.IsNullOrEmpty(fileName) )
		{
			return;
		}

		// 画像の読み込み
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset){
			if (m_TextureImage != null) {
				m_TextureImage.mainTexture = asset.asset as Texture2D;
				m_TextureImage.gameObject.SetActive(true);
			}
		});
	}

	#region button_callback
	public void OnButton(GameObject buttonObj){
		switch(buttonObj.name){
		case "BG Collider":
		default:
			switch(m_State){
			case State.Title:
				// A tap completes whichever title tween is running, and its oncomplete starts the
				// next step at once.
				if (iTween.IsRunningByName(gameObject, "in")){
					iTween.StopAndCompleteByName(gameObject, "in");
				}else if (iTween.IsRunningByName(gameObject, "wait")){
					iTween.StopAndCompleteByName(gameObject, "wait");
				}else if (iTween.IsRunningByName(gameObject, "out")){
					iTween.StopAndCompleteByName(gameObject, "out");
				}
				break;
			case State.Body:
				// The first tap finishes the typing; the next tap opens the following page.
				if (iTween.IsRunningByName(gameObject, "body")){
					// 終わるまでタップで流し切る
					iTween.StopAndCompleteByName(gameObject, "body");
				}else{
					//次ページ
					OpenPage(m_Page+1);
				}
				break;
			}
			break;
		}
	}
	#endregion 
}
