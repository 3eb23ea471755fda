/*
 * Options screen component that copies the volume settings from the shared ConfigModel into three
 * sliders on Open, sends slider changes to SoundManager every frame while active, and on Close
 * saves application data and fires a one-shot close callback. The selection buttons sit in
 * parallel arrays indexed like the config enums. OnButton maps a clicked object to its array
 * index, writes that index into the matching config field, and relights every array through
 * SetSelected. Open must run before the buttons are used, because it sets isInGame, which hides
 * the out-game-only section and blocks graphics-mode changes in game.
 */
using UnityEngine;
using System;

/// <summary>
/// オプション(設定)画面. 音量・左右持ち・ミニマップ/フレンドアイコンの位置などを変更する.
/// インゲーム(ポーズメニュー)とアウトゲーム(メニュー)の両方から開かれる.
/// </summary>
public class UI_Option : MonoBehaviour
{
	private const string SPRITE_SELECT_ON	= "btn_common_yes";
	private const string SPRITE_SELECT_OFF	= "btn_common2_disable";

	[SerializeField]
	private UISlider	bgmSlider;
	[SerializeField]
	private UISlider	seSlider;
	[SerializeField]
	private UISlider	voiceSlider;

	// 0:右 1:左 (ConfigModel の R, L の並び)
	[SerializeField]
	private UISprite[]	handednessButtons	= new UISprite[2];
	[SerializeField]
	private UISprite[]	miniMapButtons		= new UISprite[2];
	[SerializeField]
	private UISprite[]	friendIconButtons	= new UISprite[2];

	// アウトゲームでのみ変更できる項目(グラフィック品質など)
	[SerializeField]
	private GameObject	outGameOnlyRoot;
	[SerializeField]
	private UISprite[]	graphicsModeButtons	= new UISprite[3];

	/// <summary>
	/// Set by Open; while true, OnButton ignores the graphics-mode buttons.
	/// </summary>
	private bool		isInGame			= false;
	private System.Action	onClose			= null;

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="isInGame">インゲームから開いたか</param>
	/// <param name="onClose">閉じた時</param>
	public void Open(bool isInGame, System.Action onClose)
	{
		this.isInGame = isInGame;
		this.onClose = onClose;

		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		bgmSlider.value		= config.volumeBgm;
		seSlider.value		= config.volumeSe;
		voiceSlider.value	= config.volumeVoice;

		if (outGameOnlyRoot != null)
		{
			outGameOnlyRoot.SetActive(!isInGame);
		}

		gameObject.SetActive(true);
		UpdateButtons();
	}

	/// <summary>
	/// 閉じる. 設定を保存して onClose を呼ぶ
	/// </summary>
	public void Close()
	{
		Singleton<SoundManager>.I.ChangeBGMVolume(bgmSlider.value);
		Singleton<SoundManager>.I.ChangeSEVolume(seSlider.value);
		Singleton<SoundManager>.I.ChangeVoiceVolume(voiceSlider.value);
		Singleton<GlobalDataManager>.I.SaveApplicationData();

		// The field is cleared before the call, so a second Close does not repeat the callback,
		// and a callback that reopens the screen keeps its new onClose.
		System.Action callback = onClose;
		onClose = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void Update()
	{
		// スライダーの値をその場で反映
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		// SoundManager is called only for channels whose slider differs from the value stored in
		// the config.
		if (config.volumeBgm != bgmSlider.value)
		{
			Singleton<SoundManager>.I.ChangeBGMVolume(bgmSlider.value);
		}
		if (config.volumeSe != seSlider.value)
		{
			Singleton<SoundManager>.I.ChangeSEVolume(seSlider.value);
		}
		if (config.volumeVoice != voiceSlider.value)
		{
			Singleton<SoundManager>.I.ChangeVoiceVolume(voiceSlider.value);
		}
	}

	// 選択中の項目のボタンを点灯
	private void UpdateButtons()
	{
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		SetSelected(handednessButtons, (int)config.handednessType);
		// The lit index comes from IsMiniMapLeft: true lights the L index and false lights the R
		// index.
		SetSelected(miniMapButtons, config.IsMiniMapLeft ? (int)ConfigModel.Param.MiniMapPos.L : (int)ConfigModel.Param.MiniMapPos.R);
		SetSelected(friendIconButtons, config.IsFriendIconLeft ? (int)ConfigModel.Param.FriendIconPos.L : (int)ConfigModel.Param.FriendIconPos.R);
		SetSelected(graphicsModeButtons, (int)config.graphicsMode);
	}

	private void SetSelected(UISprite[] buttons, int index)
	{
		// Only the sprite at index is lit, so an index of -1 or one past the array end leaves
		// every button off; null entries are skipped.
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
			{
				buttons[i].spriteName = (i == index) ? SPRITE_SELECT_ON : SPRITE_SELECT_OFF;
			}
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		int index;

		// The arrays are searched in this order and the first match wins. The index found is cast
		// straight to the enum, so handednessButtons[1] becomes HandednessType 1, which the field
		// comment marks as left.
		if ((index = Array.FindIndex(handednessButtons, b => b != null && b.gameObject == buttonObj)) >= 0)
		{
			config.handednessType = (ConfigModel.Param.HandednessType)index;
		}
		else if ((index = Array.FindIndex(miniMapButtons, b => b != null && b.gameObject == buttonObj)) >= 0)
		{
			config.miniMap = (ConfigModel.Param.MiniMapPos)index;
		}
		else if ((index = Array.FindIndex(friendIconButtons, b => b != null && b.gameObject == buttonObj)) >= 0)
		{
			config.friendIcon = (ConfigModel.Param.FriendIconPos)index;
		}
		else if (!isInGame && (index = Array.FindIndex(graphicsModeButtons, b => b != null && b.gameObject == buttonObj)) >= 0)
		{
			config.graphicsMode = (ConfigModel.Param.GraphicsModeType)index;
		}
		else
		{
			// Unmatched objects, including graphics buttons while in game, return with no sound
			// and no refresh.
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
		UpdateButtons();
	}

	private void OnButtonClose(GameObject buttonObj)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel);
		Close();
	}
}
