/*
 * Shows a splash image sized to the screen, then hands it over to the shared system GUI so it can
 * be faded out later. When both server hosts are set, it asks the server which splash to show and
 * loads that image; otherwise the image already on the splash UI stays. Instance is set only after
 * that loading, so FadeIn does nothing until then. Afterwards it waits for the common scene and
 * the out-game manager, clones the splash UI under the system GUI layer and replaces SplashUI with
 * the clone. FadeIn then fades that clone over FADE_TIME and destroys everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Splash : MonoBehaviour {

	private const string ImagePath = "OutGame/Splash/Image/{0}.png";
	private const string DefaultSplash = "default";
	private const float FADE_TIME = 0.5f;

    // 静的メンバ

    public static Splash Instance;

    [SerializeField]
    public UIRoot Root;

	[SerializeField]
	public SplashObject SplashUI;

	protected void Start()
	{
		float ratio = (float)Screen.width / Screen.height;
		// Scales the height so narrow screens get a taller canvas: at 1080x2160 the ratio is 0.5,
		// giving 0.5625 / 0.5 * 1280 = 1440; at 720x1280 it gives 1280; wider screens fall back to
		// the 1280 floor.
		int fix_width = (int)(0.5625f / ratio * 1280);
		Root.manualHeight = Mathf.Max(1280, fix_width);
		this.SplashUI.SetSize( this.Root.manualHeight );
		StartCoroutine (this.StartProcess ());
	}

	// フェードアウト
	public static void FadeIn()
	{
		if (Instance != null) {
			Instance.StartCoroutine (Instance.FadeInProcess ());
		}
	}

	// フェード処理
	private IEnumerator FadeInProcess()
	{
		// フェード開始
		float start_time = Time.time;
		// Alpha falls linearly over FADE_TIME seconds: 0.25 s after the start, val is 0.5 and
		// alpha is 0.5.
		while (true) {
			
			// フェード中
			float val = (Time.time - start_time) / FADE_TIME;

			// フェード終了
			if (val >= 1.0f) {
				break;
			}

			// 透明度セット
			this.SplashUI.SetAlpha (1.0f - val);

			// 次のフレームまで待機
			yield return null;
		}

		// 透明度セット
		this.SplashUI.SetAlpha (0f);

		// 破棄
		Destroy (this.SplashUI.gameObject);
		// Clearing Instance makes any later FadeIn call a no-op.
		Destroy (this.gameObject);
		Instance = null;
	}

    // スタート処理
    private IEnumerator StartProcess()
    {
		// ネットワークの設定が済んでいるかどうか
		if (!string.IsNullOrEmpty(NetworkManager.APP_HOST) && !string.IsNullOrEmpty(NetworkManager.IMG_HOST)) {
			// Stays "default" when the request returns an error.
			string splashName = DefaultSplash;
			yield return StartCoroutine (
				Singleton<NetworkManager>.I.RequestCoroutine<SplashVersionModel> (
					SplashVersionModel.URL, 
					(ret) => {
						if(ret.Error == App.Network.Error.None) {
							splashName = ret.splash;
						}
					}));

			string imagePath = string.Format(ImagePath, splashName);

			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(new List<string>() { imagePath }, this, (assets) => {
				AssetModel asset;
				// The texture is replaced only when the asset was actually loaded.
				if(assets.results.TryGetValue(imagePath, out asset) && asset != null)
				{
					Texture2D tex = (Texture2D)asset.asset;
					this.SplashUI.SetTexture(tex);
				}
			}, true, false, false, false));
		}
		
		Instance = this;
        // スタートフレームをスキップしないと、スプラッシュシーンがやられて
        // Null例外でクラッシュする
        yield return null;

        if (!Singleton<SceneManager>.IsValid())
        {
			// Loads the Common scene additively only when no SceneManager singleton exists yet.
			Application.LoadLevelAdditive(SceneManager.Scene.Common.ToString());
        }

		//UIページのロードが終わるまで待つ
		while( !Singleton<OutGameManager>.IsValid() ){
			yield return null;
		}
		// The clone lives under the system GUI parent. The original is destroyed one frame later,
		// and the field is pointed at the clone, so FadeIn fades the visible copy.
		GameObject splash = (GameObject)Instantiate(this.SplashUI.gameObject);
		Util.SetLayerInChildren(splash.transform, "SystemGUI");
		splash.transform.SetParent( Singleton<UIManager>.I.SystemGUIParent.transform, false );
		yield return null;
		Destroy(this.SplashUI.gameObject);
		this.SplashUI = splash.GetComponent< SplashObject >();
    }
}
