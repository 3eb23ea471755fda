/*
 * Loads stamp images and sound bundles through ResourceManager and passes the results to
 * StampManager. It also builds on-screen stamp objects from a pool kept in
 * StampManager.stampObjects. PreloadRequest derives each stamp's asset paths and loads them,
 * optionally retrying after a dialog until every image is cached, and then calls back. CreateStamp
 * reuses the stamp already shown for the same player, then any disabled stamp, and only then
 * instantiates the prefab. Each new stamp takes a depth three above the previous one. Once the
 * depth passes stampMaxDepth, all pooled stamps are shifted down toward stampBaseDepth and
 * numbering continues above the highest enabled stamp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// スタンプを作るためのスクリプト
/// 作ったスタンプはすぐに表示はしないので、
/// 呼び出し元で表示してください
/// </summary>
public class StampMaker : MonoBehaviour {

	private readonly string DIR_PATH = "Stamp/Icon/";
	private string prefabPath = "UI/Prefabs/UI_StampObject";
	private GameObject stampPrefab;
	
	public int stampBaseDepth = 100;
	public int stampMaxDepth = 130;
	private int stampDepth = 100;

	void Awake(){
		// Without this prefab, CreateStamp returns null once no pooled stamp can be reused.
		stampPrefab = Resources.Load(prefabPath) as GameObject;
	}

	/// <summary>
	/// プリロードを独立して行う場合:コルーチン起動まで
	/// </summary>
	public void PreloadRequest(List<StampData.Param> stampList, Action onComplete, bool isRetry = false)
	{
		this.StartCoroutine(DownloadStampBundles( stampList, onComplete, isRetry ));
	}

	/// <summary>
	/// 無い画像をAPIに問い合わせてダウンロードす
	/// </summary>
	public IEnumerator LoadAsync()
	{
		// 所持スタンプの画像を読み込む
		List<StampData.Param> stampList = Singleton<StampManager>.IsValid() ? Singleton<StampManager>.I.GetMyStampList() : null;
		List<string> paths = new List<string>();
		if (stampList != null)
		{
			stampList.ForEach(o => paths.Add(o.imageFilePath));
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel asset) => {

			if (Singleton<StampManager>.IsValid())
			{
				Singleton<StampManager>.I.AddStampData(asset, stampList);
			}
		}, true, false, true, false));
	}
	
	/// <summary>
	/// アンロード
	/// </summary>
	public void Unload(List<StampData.Param> stampList)
	{
		List<string> paths = new List<string>();
		foreach(StampData.Param param in stampList)
		{
			// Relies on imageFilePath having been set by DownloadStampBundles.
			paths.Add(param.imageFilePath);
		}

		Singleton<ResourceManager>.I.Unload(paths, this);
	}
	
	/// <summary>
	/// キャッシュ状況の確認
	/// </summary>
	/// <returns><c>true</c>, if stamp cached was ised, <c>false</c> otherwise.</returns>
	/// <param name="paths">Paths.</param>
	public bool IsStampCached(List<string> paths)
	{
		// An empty list counts as cached.
		int length = paths.Count;
		for(int i = 0; i < length; i++){
			if(!NetworkManager.IsCached(paths[i]))
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// スタンプの作成
	/// </summary>
	public StampObject CreateStamp( int id, StampObject.StampStyleName typeName, Player p = null )
	{
		//一番前の深度に合わせて、再生されている数を考えて表示する深度を求める
		if(stampMaxDepth < this.stampDepth)
		{
			this.AbsoluteDepthChange(this.stampBaseDepth);
			this.stampDepth = GetMaxDepth();
		}
		Texture2D tex = Singleton<StampManager>.I.GetStampTexture( id );

		StampObject stampObject = this.CreateStamp( p );

		stampObject.Init( typeName, p );
		stampObject.SetDepth(this.stampDepth);
		// Each stamp reserves three depth values, matching the baseDepth + 2 top used in
		// GetMaxDepth.
		this.stampDepth += 3;

		stampObject.ShowStamp( tex, id );

		return stampObject;

	}

	/// <summary>
	/// スタンプの画像のパスを取得
	/// </summary>
	/// <returns>The stamp image path.</returns>
	/// <param name="name">Name.</param>
	public string GetStampImagePath( string name )
	{
		return DIR_PATH + name + ".png";
	}

	private void AbsoluteDepthChange( int depth )
	{
		int minDepth = GetMinDepth();
		
		for(int i = 0; i < Singleton<StampManager>.I.stampObjects.Count; i++)
		{
			// Every pooled stamp is shifted by the same amount, the lowest enabled depth minus the
			// target, so their relative order is kept: with a lowest depth of 112 and a target of
			// 100, each moves down by 12.
			Singleton<StampManager>.I.stampObjects[i].SetDepth(Singleton<StampManager>.I.stampObjects[i].baseDepth - (minDepth - depth));
		}
	}

	private int GetMaxDepth()
	{
		// With no enabled stamps, both depth helpers fall back to stampBaseDepth.
		if(GetEnableStampCount() < 1)
		{
			return stampBaseDepth;
		}

		int maxDepth = stampBaseDepth;

		for(int i = 0; i < Singleton<StampManager>.I.stampObjects.Count; i++)
		{
			if(Singleton<StampManager>.I.stampObjects[i].isEnable &&
			   maxDepth < Singleton<StampManager>.I.stampObjects[i].baseDepth + 2)
			{
				maxDepth = Singleton<StampManager>.I.stampObjects[i].baseDepth + 2;
			}
		}

		return maxDepth;
	}

	private int GetMinDepth()
	{
		if(GetEnableStampCount() < 1)
		{
			return stampBaseDepth;
		}
		
		// Starting from stampMaxDepth means an enabled stamp above the max is not chosen as the
		// minimum.
		int minDepth = this.stampMaxDepth;
		
		for(int i = 0; i < Singleton<StampManager>.I.stampObjects.Count; i++)
		{
			if(Singleton<StampManager>.I.stampObjects[i].isEnable &&
			   minDepth > Singleton<StampManager>.I.stampObjects[i].baseDepth)
			{
				minDepth = Singleton<StampManager>.I.stampObjects[i].baseDepth;
			}
		}
		
		return minDepth;
	}

	private int GetEnableStampCount()
	{
		int count = 0;
		for(int i = 0; i < Singleton<StampManager>.I.stampObjects.Count; i++)
		{
			if(Singleton<StampManager>.I.stampObjects[i].isEnable)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// スタンプオブジェクトの生成
	/// </summary>
	/// <returns>The stamp.</returns>
	private StampObject CreateStamp(Player p)
	{

		Singleton<StampManager>.I.CheckStampValid();

		int maxSum = Singleton<StampManager>.I.stampObjects.Count;
		for(int i = 0; i < maxSum; i++)
		{
			// A non-null player keeps a single stamp that is reused for each new stamp it shows.
			if(Singleton<StampManager>.I.stampObjects[i].targetPlayer == p && null != p)
			{
				return Singleton<StampManager>.I.stampObjects[i];
			}
		}

		for(int i = 0; i < maxSum; i++)
		{
			// Next reuses the first disabled stamp from the pool.
			if(!Singleton<StampManager>.I.stampObjects[i].isEnable)
			{
				return Singleton<StampManager>.I.stampObjects[i];
			}
		}
		
		if((null != this.stampPrefab))
		{
			GameObject newStampObject = Instantiate(this.stampPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			StampObject stampObject = newStampObject.GetComponent<StampObject>() as StampObject;
			// A new stamp is set up and added to the pool, so the pool only grows.
			stampObject.Setup();
			Singleton<StampManager>.I.stampObjects.Add(stampObject);
			return stampObject;
		}
		return null;
	}

	/// <summary>
	/// 未所持のスタンプ情報をセットアップ
	/// プリロードリスト
	/// </summary>
	private IEnumerator DownloadStampBundles(List<StampData.Param> stampList, Action onComplete, bool isRetry = false)
	{
		List<string> imgPaths = new List<string>();
		List<string> sePaths = new List<string>();
		foreach( StampData.Param stamp in stampList )
		{
			// Writes the derived paths back into each Param; AddStampData later looks up the
			// loaded texture by imageFilePath.
			stamp.imageFilePath = GetStampImagePath( stamp.stampImg );
			imgPaths.Add(stamp.imageFilePath);

			// A sound path is added only for stamps that have an SE name.
			if( !String.IsNullOrEmpty(stamp.seName) ) 
			{
				stamp.seFilePath = AssetModel.Sound.GetAssetPath( stamp.seName );
				sePaths.Add(stamp.seFilePath);
			}
		}
		
		bool isError = false;
		bool isStampLoadFinish = false;

		do 
		{
			isStampLoadFinish = false;
			// The image request runs while the sound bundles load; the flag set by its callback is
			// then waited on.
			Singleton<ResourceManager>.I.LoadAsyncRequest(imgPaths, this, (imgAsset) => {
				if (Singleton<StampManager>.IsValid() ){
					Singleton<StampManager>.I.AddStampData(imgAsset, stampList);
				}
				isStampLoadFinish = true;
			}, true, false, true);
			
			yield return StartCoroutine(Singleton<SoundManager>.I.LoadSeBundles(sePaths));
			
			while(!isStampLoadFinish)
			{
				yield return null;
			}

			// リトライ
			if(isRetry) {
				// すべての画像がダウンロード済み？
				isError = !IsStampCached(imgPaths);

				// 未完了データがあればリトライ
				if(isError) {
					// ダイアログを表示
					bool waiting = true;
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						App.Network.Error.AssetLoadFailed,
						(s) => {
							if(s == Dialog.Result.Yes){
								waiting = false;
							}else{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
						);
					
					while(waiting)
					{
						yield return null;
					}
				}
			}
			else
			{
				// Without retry, the loop runs exactly once, whatever the outcome.
				isError = false;
				break;
			}
		} while (isError);
		
		// Runs only after the loop ends, so with retry enabled it waits until every image is
		// cached.
		onComplete.Invoke();
	}
}
