/*
 * Plays a screen warp transition. It spawns a warp particle effect with a sound, captures the
 * scene from a given camera into a small render texture shown on a screen renderer, and runs a
 * Tornade animation on that renderer before calling back. Play first loads the start and end
 * sounds and effects in one request, then runs the forward sequence. PlayReverse runs the end
 * sequence. OnDestroy releases the capture texture and unloads the resources requested under this
 * object.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App.Network;

/// <summary>
/// WARPエフェクトを管理するポストエフェクト
/// </summary>
public class WarpPostEffect : MonoBehaviour
{
	/// <summary>
	/// WarpPostEffectの生成
	/// </summary>
	/// <returns>WarpPostEffect</returns>
	public static WarpPostEffect Create()
	{
		// Instantiates the prefab at PREFAB_PATH from Resources and resets its local transform
		// before returning its WarpPostEffect component.
		GameObject obj = GameObject.Instantiate( Resources.Load( PREFAB_PATH ) ) as GameObject;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;
		return obj.GetComponent< WarpPostEffect >();
	}

	/// <summary>
	/// MEMO:実際にエフェクトになる画面を撮影し、マテリアルにする
	/// </summary>
	/// <remarks>撮影用のカメラが必要。レンダリングされなくて撮影できない場合があるので、カメラを追加して撮影する</remarks>
	/// <param name="captureCamera">撮影するカメラ</param>
	/// <param name="onStartPostEffect">ポストエフェクトのスタート</param>
	/// <param name="onComplete">終了</param>
	public void Play( Camera captureCamera, Action onStartPostEffect, Action onComplete )
	{
		List< string > paths = new List<string>()
		{
			AssetModel.Sound.GetAssetPath( WARP_SE_NAME_START ),
			AssetModel.Effect.GetAssetPath( WARP_EFFECT_ID_START ),
			
			AssetModel.Sound.GetAssetPath( WARP_SE_NAME_END ),
			AssetModel.Effect.GetAssetPath( WARP_EFFECT_ID_END ),
		};
		this.LoadResources( paths, () =>
		{
			this.StartCoroutine( 
				this.PlayEffect( false, captureCamera, WARP_EFFECT_ID_START, WARP_SE_NAME_START, onStartPostEffect, onComplete ) );
			
		} );
	}

	/// <summary>
	/// MEMO:逆再生
	/// </summary>
	/// <param name="captureCamera">Capture camera.</param>
	/// <param name="onStartPostEffect">On start post effect.</param>
	/// <param name="onComplete">On complete.</param>
	public void PlayReverse( Camera captureCamera, Action onStartPostEffect, Action onComplete )
	{
		// Unlike Play, this loads nothing; the end sound and effect are among the assets that Play
		// requests.
		this.StartCoroutine( 
			this.PlayEffect( true, captureCamera, WARP_EFFECT_ID_END, WARP_SE_NAME_END, onStartPostEffect, onComplete ) );
	}


	/// <summary>
	/// 必要なリソースのダウンロード
	/// </summary>
	/// <param name="paths">大量にリソースパスを指定することにより、ローディング最適化</param>
	/// <param name="onComplete">ローディング完了後に呼ばれるコールバック</param>
	private void LoadResources( List< string > paths, Action onComplete )
	{
		Singleton< ResourceManager >.I.LoadAsyncRequest( paths, this, delegate( AssetsModel ret )
		{
			switch (ret.Error)
			{
				case Error.None:
					onComplete.Invoke();
					break;
					
				default:
					// Yes retries the whole batch with the same paths and callback. Any other
					// answer clears the location warp effect flag and goes to the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result ans)
					                                          {
						if (ans == Dialog.Result.Yes)
						{
							LoadResources( paths, onComplete );
						}
						else
						{
							Singleton<GlobalDataManager>.I.IsDuringLocationWarpEffect = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, true, false, true );
	}

	private IEnumerator PlayEffect( bool isReverse, Camera captureCamera, int effectId, string seName, Action onStartPostEffect, Action onComplete )
	{
		// In reverse, the screen is captured before the end effect spawns. Going forward, the
		// start effect and sound play for WARP_EFFECT_WAIT_TIME (0.5 s) before the capture is
		// taken.
		if(isReverse)
		{
			yield return StartCoroutine( this.Capture(captureCamera) );
		}

		var warpEffect = this.CreateWarpEffect(effectId);

		Singleton< SoundManager >.I.PlaySplitSE( seName );

		if(!isReverse)
		{
			yield return new WaitForSeconds(WARP_EFFECT_WAIT_TIME);
			yield return StartCoroutine(this.Capture(captureCamera));
		}

		// onStartPostEffect runs once the captured image is on screen. The warp effect is
		// destroyed only when the Tornade animation finishes, just before onComplete.
		onStartPostEffect();

		var tornadeComponent = m_screen.gameObject.AddComponent<Tornade>();
		tornadeComponent.Play(isReverse, () =>
		{
			Singleton<EffectManager>.I.Destroy(warpEffect, true);
			onComplete();
		});
	}
	

	/// <summary>
	/// キャプチャしてテクスチャをマテリアルに登録する
	/// </summary>
	private IEnumerator Capture( Camera capCamOriginal )
	{
		yield return null;

		//各デバイスによって解像度が違うのでリサイズする
		var screenWidth = Singleton<UIManager>.I.ScreenWidth;
		var screenHeight = Singleton<UIManager>.I.ScreenHeight;
		// Stretches the screen renderer's X scale to the screen aspect, taking its Z scale as the
		// base.
		var rate = screenWidth / screenHeight;
		m_screen.transform.SetLocalScaleX(m_screen.transform.localScale.z*rate);

		// RenderTextureのサイズを決める・・・戦闘中はエフェクトを沢山再生するので、負荷軽減の為解像度を小さくしておく
		m_captureCamera.transform.position = capCamOriginal.transform.position;
		// The capture camera copies the given camera's pose and culling mask, with the Default
		// layer added.
		m_captureCamera.transform.rotation = capCamOriginal.transform.rotation;		
		//使わないカメラは画面に映さない
		m_captureCamera.cullingMask = capCamOriginal.cullingMask;
		// 使わないエフェクトのマスクを外す(デフォルトのみ)
		m_captureCamera.cullingMask |= 1 << LayerMask.NameToLayer("Default");
		m_captureCamera.gameObject.SetActive(true);
		// A 256x512 RGB565 temporary texture keeps the capture small; OnDestroy releases it.
		m_captureCamera.targetTexture = RenderTexture.GetTemporary( 256, 512 , 8, RenderTextureFormat.RGB565 );
		//一応重くならないように
		m_captureCamera.targetTexture.antiAliasing = 1;
		// Waiting one frame lets the capture camera render into the texture before the texture is
		// shown.
		yield return null;
		// 画面を撮影してマテリアルに登録
		m_screen.material.mainTexture = m_captureCamera.targetTexture;
		m_screen.material.color = Color.white;
		// Once the capture camera is turned off below, the texture stops updating and keeps the
		// captured frame on the screen renderer.
		m_screen.gameObject.SetActive(true);
		
		// 問題ない場合だけ表示する
		m_camera.gameObject.SetActive(true);

		// 撮影用カメラを消去しておく
		m_captureCamera.gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// WARPエフェクトを生成
	/// </summary>
	/// <returns>EffectController</returns>
	private EffectController CreateWarpEffect(int effectId)
	{
		// WARPのエフェクト生成
		EffectController effect = Singleton< EffectManager >.I.Create( effectId, m_effectRoot );
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
		return effect;
	}
	
	
	/// <summary>
	/// キャプチャ画面を削除
	/// </summary>
	private void OnDestroy()
	{
		// テクスチャ削除
		RenderTexture.ReleaseTemporary( m_captureCamera.targetTexture );
		
		// マテリアルを削除
		m_screen.material.mainTexture = null;
		
		// リソース削除
		if ( Singleton<ResourceManager>.IsValid() )
		{
			// Unloads everything loaded with this object as owner, but only while the resource
			// manager singleton still exists.
			Singleton<ResourceManager>.I.Unload( this );
		}
	}


	// 画面を撮影してマテリアルにする用のオブジェクト
	[SerializeField] private Renderer m_screen;
	// 描画用のカメラ
	[SerializeField] private Camera m_camera;
	// エフェクトのルート
	[SerializeField] private Transform m_effectRoot;
	// 画角を撮影する用のカメラ(POP時しか使わないので、普段はカリングしておく)
	[SerializeField] private Camera m_captureCamera;


	//--------------------------
	// constant
	//--------------------------
	private const string PREFAB_PATH = "UI/Prefabs/WarpPostEffect";
	
	//--------------------------
	// Warpエフェクト
	//--------------------------
	private const int WARP_EFFECT_ID_START = 15102;
	private const int WARP_EFFECT_ID_END = 15103;

	private const string WARP_SE_NAME_START = "dl_area_warp_s";
	private const string WARP_SE_NAME_END = "dl_area_warp_e";

	
	/// <summary> ポストエフェクト再生からWARPエフェクト再生までの時間(Animationが読み込み直されるタイミングを遅らせて誤魔化す) </summary>
	private const float WARP_EFFECT_WAIT_TIME = 0.5f;
}
