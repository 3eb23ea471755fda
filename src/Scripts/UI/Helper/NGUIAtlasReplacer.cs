/*
 * Swaps the atlas of every UISprite and UIPopupList under this object, inactive ones included, for
 * the atlas that ExtendAtlasManager returns for the same atlas name, and records each swapped
 * name. Awake, OnEnable and Start all call the same one-shot initialisation, so whichever runs
 * first does the work and the others return at once. On destroy, each recorded name is released
 * back to the manager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UISpriteコンポーネントで使用しているUIAtlasをリアルタイムに差し替えます。
/// </summary>
public class NGUIAtlasReplacer : MonoBehaviour {
	/// <summary>
	/// 初期化済みフラグ
	/// </summary>
	private bool isInitialized = false;

	/// <summary>
	/// 差し替え済みパス
	/// </summary>
	private List<string> paths = new List<string>();

	private void Awake()
	{
		_Initialize();
	}

	private void OnEnable()
	{
		_Initialize();
	}

	private void Start()
	{
		_Initialize();
	}

	private void OnDestroy()
	{
		// IsValid is checked so teardown skips a manager that no longer exists. Names are released
		// once per recorded entry, so an atlas swapped on two widgets is released twice.
		if (Singleton<ExtendAtlasManager>.IsValid() && paths.Count > 0) {
			for (int i = 0; i < paths.Count; i++) {
				Singleton<ExtendAtlasManager>.I.ReleaseAtlas(paths[i]);
			}
			paths.Clear();
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void _Initialize()
	{
		if (isInitialized == true) {
			return;
		}
		var sprites = gameObject.GetComponentsInChildren<UISprite>(true);
		if (sprites != null && sprites.Length > 0) {
			for (int i = 0; i < sprites.Length; ++i) {
				// Widgets with no atlas, and atlases the manager has no replacement for, are left
				// unchanged and are not recorded.
				if (sprites[i].atlas == null) {
					continue;
				}
				var extendAtlas = Singleton<ExtendAtlasManager>.I.GetAtlas(sprites[i].atlas.name);
				if (extendAtlas == null) {
					continue;
				}
				sprites[i].atlas = extendAtlas;
				paths.Add(sprites[i].atlas.name);
					
			}
		}
		var popups = this.gameObject.GetComponentsInChildren<UIPopupList>(true);

		if (popups != null && popups.Length > 0) {
			for (int i = 0; i < popups.Length; ++i) {

				if (popups[i].atlas == null) {
					continue;
				}

				var extendAtlas = Singleton<ExtendAtlasManager>.I.GetAtlas(popups[i].atlas.name);

				if (extendAtlas == null) {
					continue;
				}

				popups[i].atlas = extendAtlas;
				paths.Add(popups[i].atlas.name);
			}
		}
		isInitialized = true;
		return;
	}
}
