/*
 * Drives one talk (story) row in a quest list, filled from one of four sources: a normal quest's
 * before or after talk, a co-op quest, an infinite-mode passed script, or a free-area talk. Each
 * Open overload stores the button callback and enables the button only when a callback exists,
 * then sets the name and code labels, the new mark and the talk name. Some overloads also restyle
 * the background, colors and side image. A click reports this item and the stored talk name back
 * through the callback. The new-mark animation is refreshed on every Open and whenever the object
 * is enabled.
 */
using UnityEngine;

public class UI_QuestListTalkItem : UI_QuestListItem
{
	public string TalkName
	{
		get
		{
			return m_TalkName;
		}
	}
	
	public bool IsNew
	{
		get
		{
			return m_IsNew;
		}
		set
		{
			m_IsNew = value;
		}
	}

	[SerializeField]
	private UITexture m_TextureRight;			// 右側の画像

	/// <summary>
	/// Receives this item and m_TalkName when the row is pressed; null makes the row unclickable.
	/// </summary>
	private System.Action<UI_QuestListTalkItem, string> m_OnButtonAction = null;
	/// <summary>
	/// Set by every Open overload and passed to the callback, so a click reports the talk of the
	/// most recent Open.
	/// </summary>
	private string		m_TalkName = null;		// 会話の名前(アクション発行時に利用)

	//-----------------------------------------------
	private void OnEnable()
	{
		// Restarts the new-mark animation each time the row becomes active, not only when Open
		// runs.
		NewAnimation();
	}

	//============================================================================
	/*!
	 *	@brief	ロックされたクエスト
	 */
	//============================================================================
	public override void SetLockedQuest(bool bLocked)
	{
		base.SetLockedQuest(bLocked);
		// A locked row never shows the new background, whatever state Open left it in.
		if (bLocked) {
			m_SpriteNewBG.gameObject.SetActive(false);
		}
	}

	//============================================================================
	/*!
	 *	@brief	開く
	 */
	//============================================================================
	public void Open(QuestModel.Param quest, string questCode, ItemType type, System.Action<UI_QuestListTalkItem, string> onButton = null)
	{
		m_Quest				= quest;
		m_QuestCode			= questCode;
		m_OnButtonAction	= onButton;
		// The collider and the button state are both switched, so a row without a callback neither
		// takes touches nor looks pressable.
		m_ButtonBG.collider.enabled = (m_OnButtonAction != null);
		m_ButtonBG.isEnabled = (m_OnButtonAction != null);
		m_ItemType			= type;
		
		// 画像配置系
		string		imagePath = null;
		Vector3		imageOffset = Vector3.zero;
		
		// QuestCodeが非表示設定になっている場合
		if (quest.IsHideQuestLabel == true) {
			m_LabelQuestCode.gameObject.SetActive(false);
		} else {
			m_LabelQuestCode.gameObject.SetActive(true);
			m_LabelQuestCode.text = m_QuestCode;
		}

		if ( type == ItemType.BeforeTalk )
		{
			m_LabelName.text	= quest.beforeTalkEventNameTitle;
			m_TalkName			= quest.beforeTalkEventName;			// 会話の名前を保持
			// A read flag of 0 means unread, so the row counts as new; any other value hides the
			// new mark.
			m_IsNew				= (quest.beforeRead == 0) ? true : false;

			// The save data records the quest as soon as its new mark is shown here, rather than
			// when the talk is played.
			if (m_IsNew == true) {
				// このフレームで見たら、既読として登録
				Singleton<GlobalDataManager>.I.m_CommonSaveData.AddUserDidDispNewBeforeTextList(quest);
			}

			if (quest.HasBeforeTalkImg == true) {
				imagePath	= quest.GetBeforeTalkImgPath();
				imageOffset	= quest.GetBeforeTalkOffset();
			}

		}
		else if ( type == ItemType.AfterTalk )
		{
			m_LabelName.text	= quest.afterTalkEventNameTitle;
			m_TalkName			= quest.afterTalkEventName;				// 会話の名前を保持
			m_IsNew				= (quest.afterRead == 0) ? true : false;

			if (m_IsNew == true) {
				// このフレームで見たら、既読として登録
				Singleton<GlobalDataManager>.I.m_CommonSaveData.AddUserDidDispNewAfterTextList(quest);
			}

			if (quest.HasAfterTalkImg == true) {
				imagePath	= quest.GetAfterTalkImgPath();
				imageOffset	= quest.GetAfterTalkOffset();
			}

		}
		else
		{
			m_LabelName.text	= string.Empty;
			m_TalkName			= string.Empty;							// 会話の名前を保持
			m_IsNew				= false;
		}

		// 背景クリア演出は表示しない
		bool isGatewayClear = false;
		
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isGatewayClear);
		m_SpriteGateway.gameObject.SetActive(false);

		// The side image is hidden before any load starts and shown only from the load callback,
		// so a reused row does not keep an old image while the new one loads.
		m_TextureRight.gameObject.SetActive(false);
		if (string.IsNullOrEmpty(imagePath) == false) {
			// テクスチャロード
			SetRightTexture(imagePath, imageOffset);
		}

		NewAnimation();

		var bgAtlasPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemImageAtlasPath();
		var bgSprite = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemSpriteName();
		// The location's background is applied only when both the atlas path and the sprite name
		// are set and the atlas loads; otherwise the prefab background stays.
		if (string.IsNullOrEmpty(bgAtlasPath) == false && string.IsNullOrEmpty(bgSprite) == false) {
			var bgAtlas = Singleton<ResourceManager>.I.LoadComponent<UIAtlas>(bgAtlasPath);
			if (bgAtlas != null) {
				this.SetupBGSprite(bgAtlas, bgSprite);
			}
		}
		var storyColor = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemStoryColor();
		// A null color from the location leaves the code and line colors unchanged; the same holds
		// for the name label color below.
		if (storyColor != null) {
			this.SetupStoryColor((Color)storyColor);
		}
		var labelColor = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemLabelColor();
		if (labelColor != null) {
			this.SetupLabelColor((Color)labelColor);
		}
		// A location value of 1 disables the line sprite under the quest code.
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation.hideTalkItemStoryLine == 1) {
			this.m_LabelQuestCodeLine.enabled = false;
		}
	}

	//============================================================================
	/*!
	 *	@brief	開く（協力クエスト）
	 */
	//============================================================================
	public void Open(CoopQuestModel.Quest quest, System.Action<UI_QuestListTalkItem, string> onButton = null)
	{
		// Only the quest id is copied into the already stored m_Quest; its other fields stay as
		// they were.
		if (quest != null) {
			m_Quest.questId		= quest.questId;
		}

		m_OnButtonAction	= onButton;
		m_ButtonBG.collider.enabled = (m_OnButtonAction != null);
		m_ButtonBG.isEnabled = (m_OnButtonAction != null);

		// This overload does not set m_QuestCode, so the label shows whatever code the row already
		// holds.
		m_LabelQuestCode.text = m_QuestCode;
		if (quest != null)
		{
			m_LabelName.text	= quest.name;
			m_TalkName			= quest.talkEventName;
			// The new state comes from the co-op quest itself, and showing it is recorded in the
			// save data like the normal quest case.
			m_IsNew				= quest.IsNew;

			if (m_IsNew == true) {
				// このフレームで見たら、既読として登録
				Singleton<GlobalDataManager>.I.m_CommonSaveData.AddUserDidDispNewCoopQuestList(quest);
			}
		}
		else
		{
			m_LabelName.text	= string.Empty;
			m_TalkName			= string.Empty;
			m_IsNew				= false;
		}
		
		// 背景クリア演出は表示しない
		bool isGatewayClear = false;
		
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isGatewayClear);
		m_SpriteGateway.gameObject.SetActive(false);

		m_TextureRight.gameObject.SetActive(false);
		if (quest != null && quest.HasTalkImg == true) {
			SetRightTexture(quest.GetTalkImgPath(), quest.GetTalkImgOffset());
		}

		NewAnimation();
	}

	//============================================================================
	/*!
	 *	@brief	開く（インフィニットの超曲面）
	 */
	//============================================================================
	public void Open(InfiniteTopModel.InfinitePassedTalkScriptInfo data, UIAtlas bgAtlas = null, string bgSprite = null, string storyColor = "", string labelColor = "", 
		System.Action<UI_QuestListTalkItem, string> onButton = null)
	{
		m_OnButtonAction = onButton;
		m_ButtonBG.collider.enabled = (m_OnButtonAction != null);
		m_ButtonBG.isEnabled = (m_OnButtonAction != null);

		// Infinite-mode rows have no quest code, so both the stored code and its label are
		// cleared.
		m_QuestCode = string.Empty;
		m_LabelQuestCode.text = string.Empty;

		m_LabelName.text = data.title;
		m_TalkName = data.scriptName;
		m_IsNew = false;

		// 背景クリア演出は表示しない
		bool isGatewayClear = false;
		
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isGatewayClear);
		m_SpriteGateway.gameObject.SetActive(false);

		// Styling comes from the arguments rather than the current location; a null atlas, an
		// empty sprite name or an empty color string skips that step.
		if (bgAtlas != null && string.IsNullOrEmpty(bgSprite) == false) {
			this.SetupBGSprite(bgAtlas, bgSprite);
		}
		if (string.IsNullOrEmpty(storyColor) == false) {
			// NGUIText.ParseColor reads a hex color such as "FF8000" starting at index 0 of the
			// string.
			this.SetupStoryColor(NGUIText.ParseColor(storyColor, 0));
		}
		if (string.IsNullOrEmpty(labelColor) == false) {
			this.SetupLabelColor(NGUIText.ParseColor(labelColor, 0));
		}

		NewAnimation();
	}

	//============================================================================
	/*!
	 *	@brief	開く（エリア自由探索でのストーリー）
	 */
	//============================================================================
	public void Open(AreaTalkModel.TalkData talk, string code, System.Action<UI_QuestListTalkItem, string> onButton = null)
	{
		// Free-area rows never show the new or clear backgrounds and do not touch the side image
		// or the location styling.
		m_OnButtonAction = onButton;
		m_ButtonBG.collider.enabled = (m_OnButtonAction != null);
		m_ButtonBG.isEnabled = (m_OnButtonAction != null);

		m_QuestCode			= code;
		m_TalkName			= talk.scriptName;
		m_LabelName.text	= talk.title;
		m_LabelQuestCode.text	= code;
		
		// 背景クリア演出は表示しない
		bool isGatewayClear = false;
		m_IsNew				= false;
		
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isGatewayClear);
		m_SpriteGateway.gameObject.SetActive(false);

		NewAnimation();
	}

	//-----------------------------------------------
	private void SetupBGSprite(UIAtlas atlas, string spriteName)
	{
		// Looks for a child named "Sprite BG"; without that child or without a UISprite on it, the
		// background is left unchanged.
		var bgTransform = base.gameObject.transform.FindChild("Sprite BG");
		if (bgTransform == null) {
			return;
		}
		var background = bgTransform.gameObject.GetComponent<UISprite>();
		if (background == null) {
			return;
		}
		
		background.atlas = atlas;
		background.SetSprite(spriteName, false);
	}
	//-----------------------------------------------
	public void SetupLineSprite(UIAtlas atlas, string spriteName)
	{
		// A null atlas or an empty sprite name leaves the current line sprite unchanged.
		if ((atlas == null) || string.IsNullOrEmpty(spriteName)) {
			return;
		}

		this.m_LabelQuestCodeLine.atlas = atlas;
		this.m_LabelQuestCodeLine.spriteName = spriteName;
	}
	//-----------------------------------------------
	private void SetupStoryColor(Color color)
	{
		if (this.m_LabelQuestCodeHeader != null) {
			this.m_LabelQuestCodeHeader.color = color;
		}
		if (this.m_LabelQuestCode != null) {
			this.m_LabelQuestCode.color = color;
		}
		if (this.m_LabelQuestCodeLine != null) {
			// The line is switched to a white sprite before tinting, so the tint comes out as the
			// given color instead of being mixed with the sprite's own colors.
			this.m_LabelQuestCodeLine.SetSprite("pl_nquest_white", false);
			this.m_LabelQuestCodeLine.color = color;
		}
	}
	//-----------------------------------------------
	private void SetupLabelColor(Color color)
	{
		this.m_LabelName.color = color;
	}

	//============================================================================
	/*!
	 *	@brief	ビューモードの切り替え
	 */
	//============================================================================
	public override void ChangeViewMode(ViewMode mode)
	{
	}

	//-----------------------------------------------
	private void OnButton(GameObject buttonObj)
	{
		// イベントデリゲート通知
		if (m_OnButtonAction != null) {
			// The row passes itself and the talk name of its last Open; with no callback the click
			// does nothing.
			m_OnButtonAction(this, m_TalkName);
		}
	}

	//-----------------------------------------------
	/// <summary>
	/// ゲーム内の表示などに反映するため、ボタン自信のサイズを取得する
	/// </summary>
	/// <returns>The height.</returns>
	public override int GetHeight()
	{
		// 一旦固定値
		return (137);
	}

	//-----------------------------------------------
	private void SetRightTexture(string texPash, Vector3 offset)
	{
		// テクスチャロード
		Singleton<ResourceManager>.I.LoadAsyncRequest(texPash, this, (asset) =>
	    {
			// Unity's overloaded equality makes this true once the row is destroyed, so a load
			// that finishes after that is dropped.
			if (this == null) {
				return;
			}
			
	    	Texture2D tex = asset.asset as Texture2D;
	    	m_TextureRight.mainTexture = tex;
	    	m_TextureRight.gameObject.SetActive(true);
	    	// The texture is sized to its pixel size, then moved by the offset that came with the
	    	// image path.
	    	m_TextureRight.MakePixelPerfect();
			m_TextureRight.transform.localPosition = offset;
		});
	}
}
