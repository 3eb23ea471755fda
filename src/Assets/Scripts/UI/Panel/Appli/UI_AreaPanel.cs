/*
 * Runs the enter and exit tween animations, title setup and cleanup for three nested views of the
 * area screen: the quest list (LocationInfo), the helper list (HelperViewInfo) and the deck
 * selection (DeckInfo). Each view's SetupDefaultPos records rest positions. AnimateFromBackWard
 * then snaps buttons, title and list items to offsets from those positions and tweens them back
 * with iTween. AnimateToForward tweens them away again. Completion is reported through a callback
 * attached to the last list item's tween, or to a chained tween. DeckInfo also swaps its quest
 * info panels, adds and removes event tower co-op buttons and adds a passive item button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController {
    public partial class LocationInfo {
        /// <summary>
        /// Holds one spawned party model together with its path, so that Reset can destroy the
        /// model and clear both fields together.
        /// </summary>
        public class PartyPlayer {
			public GameObject model;
            public string path;

            public PartyPlayer() {
                model = null;
                path = string.Empty;
            }

			/// <summary>
			/// Overwrites both fields without destroying a model that is already held, so call
			/// Reset before Set when replacing a model.
			/// </summary>
			public void Set( GameObject _model, string _path ) {
                model = _model;
                path = _path;
			}

			/// <summary>
			/// Destroys the held GameObject and clears the references, leaving the entry ready for
			/// a later Set.
			/// </summary>
			public void Reset() {
				GameObject.Destroy( model );
				model = null;
                path = string.Empty;
			}
        }

        /// <summary>
        /// Enter animation for the quest list. Elements are first moved to offset positions, then
        /// the list items and buttons are tweened back. Button offsets are computed from the
        /// positions cached by SetupDefaultPos, so repeated calls do not drift. The title and list
        /// items use += on their current position, so they must be at rest when this is called.
        /// </summary>
        public void AnimateFromBackWard(Action onComplete, bool locationImageFade = true)
        {
            // The no-quest warning stays hidden during the animation and is shown again only in
            // the empty-list branch below.
            if (m_ObjWarnNoQuest != null)
            {
                m_ObjWarnNoQuest.SetActive(false);
            }

            // ウインドウのアニメーション
            m_WindowList.transform.localPosition = m_WindowListPos + Vector3.down * m_EaseBGDown;

            // ボタンのアニメーション
            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            // Detail and update buttons start from the same downward offset as the back button,
            // measured from their cached rest positions.
            m_BtnDetail.transform.localPosition = m_BtnDetailPos + Vector3.down * m_EaseButtonDown;
            if (m_BtnUpdate != null)
            {
                // The update button is optional, so every use of it is null-checked.
                m_BtnUpdate.transform.localPosition = m_BtnUpdatePos + Vector3.down * m_EaseButtonDown;
            }


            // ロケーション名のアニメーション
            m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;

            // リストアイテムのアニメーション
            foreach ( UI_QuestListItem listItem in m_QuestListItems ) {
                // Each item is pushed right from its current x; the tween below returns it to
                // local x 0, so 0 is the items' rest x.
                listItem.transform.localPosition += Vector3.right * m_EaseListItemRight;
            }

            // 仮想ボタンの透過度のアニメーション
            m_ColliderBG.color = new Color(0f, 0f, 0f, 0f);


			// Assigned only in the non-empty branch, because only that branch hands it to a tween.
			Action checkListItemAnimCompleted;
			// With no items, no tween would carry the completion callback, so onComplete is called
			// immediately and the warning visibility follows m_WarnNoQuest.
			if ( m_QuestListItems.Count < 1 ) {
                if ( m_ObjWarnNoQuest != null ) {
                    m_ObjWarnNoQuest.SetActive( m_WarnNoQuest );
                }

                // Called directly, so a null onComplete would throw in this branch.
                onComplete();

            } else {
                // The flag makes onComplete run once even though several items may carry the
                // callback. Example: 8 items with a cap of 5 give a tweenCount of 4, so items 4 to
                // 7 all get the callback, and the first to finish (item 4, which has the shortest
                // delay) triggers it.
                bool checkComplete = false;
				checkListItemAnimCompleted = () => {
					if ( !checkComplete ) {
						onComplete.SafeInvoke();
						checkComplete = true;
					}
				};

				// Index of the item whose tween ends the wait: the last item, but never beyond
				// cap−1. For example, 3 items give 2, and 10 items with a cap of 5 give 4.
				int tweenCount = (m_QuestListItems.Count >= QuestListItemTweenCount)
					? QuestListItemTweenCount - 1 : m_QuestListItems.Count - 1;

				// Select pairs each item with its index, so each item's delay grows linearly: item
				// i starts after m_DelayTimeListItem × i.
				foreach (var item in m_QuestListItems.Select((v, i) => new { v, i })) {
					iTween.MoveTo(
						item.v.gameObject, iTween.Hash(
						"x", 0,
						"islocal", true,
						"time", m_EaseTimeListItemIn,
						"delay", m_DelayTimeListItem * item.i,
						"easetype", m_EaseTypeListItemIn,
						"oncomplete", (item.i>=tweenCount) ? checkListItemAnimCompleted : new Action(() => {  }))
					);
				}
			}

            // Buttons tween back at the same time as the list, and onComplete does not wait for
            // them. The detail and update buttons use the background-in time instead of the
            // button-in time.
            iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
                    "position", m_BtnBackPos,
                    "islocal", true,
                    "time", m_EaseTimeButtonIn)
            );
            iTween.MoveTo(m_BtnDetail.gameObject, iTween.Hash(
                    "position", m_BtnDetailPos,
                    "islocal", true,
                    "time", m_EaseTimeBGIn)
            );

            if (m_BtnUpdate != null)
            {
                iTween.MoveTo(m_BtnUpdate.gameObject, iTween.Hash(
                    "position", m_BtnUpdatePos,
                    "islocal", true,
                    "time", m_EaseTimeBGIn)
                );
            }
        }

        // エリアから出たときのアニメーション
        public void AnimateLocationMoveOut(Action onComplete) {
            /////////// 背景のアニメーション /////////////
            var commonBg = CommonBG.GetComponent<UI_CommonBG>();
            // Writes the tweened value into both the background height and the location image
            // height on each update, so the two stay equal during the shrink or grow.
            Action<float> updatefunc = (float val) => {
                commonBg.Height = val;
                commonBg.HeightLocationImg = val;
            };

            // Tweens the shared background from this view's height to the helper view's height.
            // onComplete is tied to this background tween, not to the title tween that runs beside
            // it.
            iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
                "from", CommonBGHeight,
                "to", nextHelperViewInfo.CommonBGHeight,
                "time", m_EaseTimeBGOut * timescale,
                "onupdate", updatefunc,
                "oncomplete", onComplete,
                "easetype", m_EaseTypeBGOut)
            );
            //////////////////////////////////////////
            iTween.MoveTo(m_LocationName, iTween.Hash(
                "x", -m_EaseTitleLeft,
                "islocal", true,
                "time", m_EaseTimeTitleOut * timescale,
                "easetype", m_EaseTypeTitleOut)
            );
        }

        /// <summary>
        /// Exit animation for the quest list: items slide left in a staggered sequence and the
        /// buttons drop by m_EaseButtonDown. Durations and delays are multiplied by timescale. The
        /// completion callback is attached only to the item whose index equals tweenCount exactly.
        /// With an empty list tweenCount is −1, so no tween carries the callback and onComplete is
        /// not invoked by this method.
        /// </summary>
        public void AnimateToForward(Action onComplete){
            // Guards onComplete so that it fires at most once per call.
            bool checkComplete = false;
            Action checkCompleted = () => {
                if (!checkComplete) {
                    onComplete.SafeInvoke();
                    checkComplete = true;
                }
            };

            // Only the x part of this vector is used, as a leftward offset of m_EaseListItemLeft.
            Vector3 moveToter = Vector3.left * m_EaseListItemLeft;
            // Same cap as the enter animation. Example: 7 items with a cap of 5 give 4, so
            // completion follows the fifth item rather than the seventh.
            int tweenCount = (m_QuestListItems.Count >= QuestListItemTweenCount)
                ? QuestListItemTweenCount - 1 : m_QuestListItems.Count - 1;

            foreach (var item in m_QuestListItems.Select((v, i) => new { v, i })) {
                // The target x is relative to where the item is at the moment of the call, so an
                // item that is still moving ends up shifted from that intermediate point.
                float xpos = item.v.gameObject.transform.localPosition.x + moveToter.x;
                iTween.MoveTo(item.v.gameObject, iTween.Hash(
                    "x",        xpos,
                    "islocal",  true,
                    "time",     m_EaseTimeListItemOut * timescale,
                    "delay",    m_DelayTimeListItem * item.i * timescale,
                    "easetype", m_EaseTypeListItemOut,
                    "oncomplete", (item.i==tweenCount) ? checkCompleted : new Action(() => {  }))
                );
            }

			// ボタンは非同期でアニメーション
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( 
                "position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
                "islocal",  true,
                "time",     m_EaseTimeButtonOut * timescale ,
                "easetype", m_EaseTypeButtonOut )
            );

            // The detail and update buttons use the same downward offset and timing as the back
            // button; none of these button tweens reports completion.
            iTween.MoveTo(m_BtnDetail.gameObject, iTween.Hash(
                "position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown,
                "islocal", true,
                "time", m_EaseTimeButtonOut * timescale,
                "easetype", m_EaseTypeButtonOut)
            );

            if (m_BtnUpdate != null)
            {
                iTween.MoveTo(m_BtnUpdate.gameObject, iTween.Hash(
                    "position", m_BtnUpdatePos + Vector3.down * m_EaseButtonDown,
                    "islocal", true,
                    "time", m_EaseTimeButtonOut * timescale,
                    "easetype", m_EaseTypeButtonOut)
                );
            }
        }

        /// <summary>
        /// Records the buttons' current local positions as the rest positions used by both
        /// animations. Each running button tween is stopped first, so the buttons stop moving once
        /// their positions are recorded. The window list is recorded without stopping anything.
        /// </summary>
        public void SetupDefaultPos() {

            // Stopping must come before reading the positions, or a tween still running would keep
            // moving a button away from the position being stored.
            iTween.Stop( m_BtnBack );
            iTween.Stop( m_BtnDetail );
            if (m_BtnUpdate != null)
            {
                iTween.Stop(m_BtnUpdate);
            }

            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_BtnDetailPos = m_BtnDetail.transform.localPosition;
            m_WindowListPos = m_WindowList.transform.localPosition;
            if (m_BtnUpdate != null)
            {
                m_BtnUpdatePos = m_BtnUpdate.transform.localPosition;
            }
        }

        /// <summary>
        /// Writes the same name into both the default title label and the alternate-design label.
        /// It then sizes both title backgrounds from the default label's width plus 150, clamped to
        /// the range 450 to 600. Example: a width of 200 gives 350, clamped to 450; a width of 380
        /// gives 530; a width of 500 gives 650, clamped to 600.
        /// </summary>
        public void SetLocationName(string locationName)
        {
            m_LabelName.text = m_LabelNameDesignChanged.text = locationName;

            int ui_width = Mathf.Clamp(150 + m_LabelName.width, 450, 600); // Noted: 150 is the extra space for decoration images in the title bg img

            m_SpriteNameBG.width = m_SpriteNameBGDesignChanged.width = ui_width;
        }

        /// <summary>
        /// エリアの名前を出す画像をもとに戻す
        /// </summary>
        public void SetLocationNameDesignDefault()
        {
            // Returns early when the default background is already active in the hierarchy. If
            // only a parent is inactive, the swap below still runs.
            if (m_SpriteNameBG.gameObject.activeInHierarchy == true) return;

            m_SpriteNameBG.gameObject.SetActive(true);
            m_SpriteNameBGDesignChanged.gameObject.SetActive(false);
        }

        /// <summary>
        /// エリアの名前を出す画像を変更する
        /// </summary>
        public void ChangeLocationNameDesign(UIAtlas atlas, string color, string bgName)
        {
            // 置き換えてアクティブ、デフォルトを非アクティブ
            m_SpriteNameBG.gameObject.SetActive(false);
            // Only one of the two title backgrounds is active at a time;
            // SetLocationNameDesignDefault reverses this swap.
            m_SpriteNameBGDesignChanged.gameObject.SetActive(true);

            // 画像をセット
            m_SpriteNameBGDesignChanged.atlas = atlas;
            // The sprite named by bgName is looked up in the given atlas, so the name must exist
            // in that atlas.
            m_SpriteNameBGDesignChanged.spriteName = bgName;

            // テキストをセット
            m_LabelNameDesignChanged.color = NGUIText.ParseColor(color);
        }


        /// <summary>
        /// Any earlier texture is released first, so repeated calls keep a single 1024×512 ARGB32
        /// texture with a 24-bit depth buffer.
        /// </summary>
        public void CreateRenderTexture() {
            DestroyRenderTexture();
            m_RenderTexture = new RenderTexture(1024,512, 24, RenderTextureFormat.ARGB32);
        }

        /// <summary>
        /// The null check and the reset to null make this method safe to call repeatedly, including
        /// from CreateRenderTexture.
        /// </summary>
        public void DestroyRenderTexture() {
            if ( m_RenderTexture != null ) {
                UnityEngine.Object.Destroy( m_RenderTexture );
                m_RenderTexture = null;
            }
        }

        /// <summary>
        /// Releases the displayed character through CharacterManager and resets every non-null
        /// party entry, which destroys its model and clears its path.
        /// </summary>
        public void DestoryCharacter() {
            if ( m_Character != null ) {
                Singleton<CharacterManager>.I.DePopCharacter( m_Character );
                m_Character = null;
            }
            if ( partyPlayers.Size() > 0 ) {
                foreach ( var p in partyPlayers ) {
                    if ( p != null ) {
                        p.Reset();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 詳細表示に必要なパラメータ、コンポーネントを管理するクラス
    /// </summary>
    [System.Serializable]
    public class DetailInfo
    {
        public UILabel m_DetailLabelTitle;
        public UILabel m_DetailLabelTime;
        public UILabel m_DetailLabelDescription;
        public UITexture m_DetailTextureNPC;
        public UILabel m_DetailLabelStamina;
    }

    /// <summary>
    /// 援助者選択画面で使用するリストを管理するクラス
    /// </summary>
    [System.Serializable]
    public class HelperViewInfo
    {
        /// <summary>
        /// These items are the ones that AnimateFromBackWard and AnimateToForward slide in and out,
        /// in list order.
        /// </summary>
        public List<HelperInfo> m_HelperInfos = new List<HelperInfo>();
        public List<IFriendListItem> m_FriendListItems = new List<IFriendListItem>();

        public UIPanel                      m_FriendList;
        /// <summary>
        /// Supplies the target height when the background shrinks or grows toward the deck view.
        /// </summary>
        public UI_Area.DeckInfo    nextDeckInfo;
        public GameObject                   m_ChangeFriendInfoButton;

        public iTween.EaseType              m_EaseTypeImageOut;
        public iTween.EaseType              m_EaseTypeBGOut;
        public iTween.EaseType              m_EaseTypeListItemOut;
        public iTween.EaseType              m_EaseTypeTitleOut;
        public iTween.EaseType              m_EaseTypeButtonOut;

        //////////////////////////////
        public iTween.EaseType              m_EaseTypeImageIn;
        public iTween.EaseType              m_EaseTypeBGIn;
        public iTween.EaseType              m_EaseTypeListItemIn;
        public iTween.EaseType              m_EaseTypeTitleIn;
        public iTween.EaseType              m_EaseTypeButtonIn;

        public float                        m_EaseTimeImageOut;
        public float                        m_EaseTimeBGOut;
        public float                        m_EaseTimeListItemOut;
        public float                        m_EaseTimeTitleOut;
        public float                        m_EaseTimeButtonOut;

        //////////////////////////////////
        public float                        m_EaseTimeImageIn;
        public float                        m_EaseTimeBGIn;
        public float                        m_EaseTimeListItemIn;
        public float                        m_EaseTimeTitleIn;
        public float                        m_EaseTimeButtonIn;

        /////////////////////////////////
        public float                        m_DelayTimeListItem;

        /////////////////////////////////////
        public float                        m_EaseTitleLeft;
        public float                        m_EaseListItemRight;
        public float                        m_EaseListItemLeft;
        public float                        m_EaseButtonDown;
        public float                        m_EaseBGDown;

        /// <summary>
        /// Both this view and the deck view animate the same background's height between their
        /// CommonBGHeight values.
        /// </summary>
        public GameObject                   CommonBG;           // 変形する共通背景
        public int                          CommonBGHeight;     // 共通背景の高さ

        public GameObject                   m_LocationName;

        public UISprite                     m_DefaultLocationNameBG;
        public UISprite                     m_LocationNameBG;
        public UILabel                      m_DefaultLocationNameLabel;
        public UILabel                      m_LocationNameLabel;


        public GameObject		            m_WindowList;
        public GameObject		            m_BtnBack;
        /// <summary>
        /// Offsets for the back button are computed from this value; SetupDefaultPos refreshes it
        /// from the scene.
        /// </summary>
        public Vector3		                m_BtnBackPos;
        public Vector3		                m_WindowListPos;

        /// <summary>
        /// Scales every tween time and delay in this class. For example, a list item time of 1.0
        /// runs for 0.4 seconds.
        /// </summary>
        private float timescale = 0.4f;

        /// <summary>
        /// Enter animation for the helper list. The back button, title and list items are snapped
        /// to offsets, then appearView tweens them back. The title and list items are offset with
        /// += from their current positions, so they must be at rest when this is called.
        /// </summary>
        public void AnimateFromBackWard(Action onComplete)
        {
            ///////////// ボタンのアニメーション /////////////
            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;

            ///////////////// 援助者種類名 /////////////
            m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;

            /// リストアイテムのアニメーション
            foreach (var listItem in m_FriendListItems)
            {
                // Each item moves right from its current x; the tween in appearView brings it back
                // to local x 0.
                listItem.GetGameObject().transform.localPosition += Vector3.right * m_EaseListItemRight;
            }

            // 名前を出す
            // ボタン、
            // リスト
            // をタイミングをずらしてだす
            Action appearView = () => {
                // The title returns to local x 0, matching the leftward offset applied above.
                iTween.MoveTo(m_LocationName, iTween.Hash(
                    "x", 0,
                    "islocal", true,
                    "time", m_EaseTimeTitleIn * timescale,
                    "easetype", m_EaseTypeTitleIn)
                );


                
                // Calls Invoke directly, so a null onComplete throws. Only the last item's tween
                // carries it, so it runs once per call.
                Action actionWaitComplete = () => {
					onComplete.Invoke();
                };

                Action actionDefault = () => { };
                // An empty list completes at once, before the title and button tweens have
                // finished.
                if ( m_FriendListItems.Count < 1 ) {
                    actionWaitComplete();
                }
                // リスト
                foreach ( var item in m_FriendListItems.Select( (v, i) => new { v, i } ) ) {
                    // The delay grows with the index. Example: a delay of 0.1 and index 3 give 0.1
                    // × 3 × 0.4 = 0.12 seconds.
                    iTween.MoveTo(item.v.GetGameObject(), iTween.Hash(
                        "x", 0,
                        "islocal", true,
                        "time", m_EaseTimeListItemIn * timescale,
                        "delay", m_DelayTimeListItem * item.i * timescale,
                        "easetype", m_EaseTypeListItemIn,
						"oncomplete", (item.i >= m_FriendListItems.Count - 1) ? actionWaitComplete : actionDefault)
                    );
                }

                // No easetype is passed here, so this tween uses iTween's default easing.
                iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
                    "position", m_BtnBackPos,
                    "islocal", true,
                    "time", m_EaseTimeButtonIn * timescale)
                );
            };
            // appearView runs immediately; nothing delays it.
            appearView();
        }

        // エリアの画像を動かして隠す
        public void AnimateLocationImageMoveOut(Action onComplete)
        {
            /////////// 背景のアニメーション /////////////
            var commonBg = CommonBG.GetComponent<UI_CommonBG>();
            // Keeps the background height and the location image height equal on each tween
            // update.
            Action<float> updatefunc = (float val) =>
            {
                commonBg.Height = val;
                commonBg.HeightLocationImg = val;
            };

            // Tweens the shared background from the helper view's height to the deck view's
            // height; onComplete fires when this tween ends.
            iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
                "from", CommonBGHeight,
                "to", nextDeckInfo.CommonBGHeight,
                "time", m_EaseTimeBGOut * timescale,
                "onupdate", updatefunc,
                "oncomplete", onComplete,
                "easetype", m_EaseTypeBGOut)
            );
        }
        
        /// <summary>
        /// Exit animation for the helper list. The title slides left, the items slide left in a
        /// staggered sequence, and the back button drops. With items present, only the last item's
        /// tween calls onComplete. An empty list calls onComplete at once, while the title and
        /// button tweens are still running.
        /// </summary>
        public void AnimateToForward(Action onComplete)
        {
            // 援助者リストを消す
            // 決定ボタンを消す
            // 援助者種類名を移動する

            // 援助者種類タイトル
            iTween.MoveTo(m_LocationName, iTween.Hash(
                "x", -m_EaseTitleLeft,
                "islocal", true,
                "time", m_EaseTimeTitleOut * timescale,
                "easetype", m_EaseTypeTitleOut)
            );
                        
            // リスト
            Vector3 moveToter = Vector3.left * m_EaseListItemLeft;
            Action actionDefault = () => { };
            if ( m_FriendListItems.Count < 1 ) {
                onComplete();
            }
            foreach ( var item in m_FriendListItems.Select( (v, i) => new { v, i } ) ) {
                // The target is the item's current x minus m_EaseListItemLeft, read when the call
                // is made.
                float xpos = item.v.GetGameObject().transform.localPosition.x + moveToter.x;
                iTween.MoveTo(item.v.GetGameObject(), iTween.Hash(
                    "x", xpos,
                    "islocal", true,
                    "time", m_EaseTimeListItemOut * timescale,
                    "delay", m_DelayTimeListItem * item.i * timescale,
                    "easetype", m_EaseTypeListItemOut,
                    "oncomplete", (item.i >= m_FriendListItems.Count - 1) ? onComplete : actionDefault)
                );
            }

            // ボタン

            iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
                "position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
                "islocal", true,
                "time", m_EaseTimeButtonOut * timescale ,
                "easetype", m_EaseTypeButtonOut)
            );
        }
        
        /// <summary>
        /// Records current local positions without stopping any tween, so it should be called while
        /// the back button and window list are at rest.
        /// </summary>
        public void SetupDefaultPos()
        {
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_WindowListPos = m_WindowList.transform.localPosition;
        }

        // タイトルの準備をする
        public void SetupTitle(string title, UIAtlas atlas)
        {
            // A null atlas selects the default background and label. Otherwise the alternate
            // background is shown with the given atlas. A null or empty title falls back to fixed
            // text in either branch.
            if (atlas == null)
            {
                m_DefaultLocationNameBG.gameObject.SetActive(true);
                m_LocationNameBG.gameObject.SetActive(false);

                m_DefaultLocationNameLabel.text = (!String.IsNullOrEmpty(title)) ? title : "選擇援助者";
            }
            else
            {
                m_DefaultLocationNameBG.gameObject.SetActive(false);
                m_LocationNameBG.gameObject.SetActive(true);

                m_LocationNameLabel.text = (!String.IsNullOrEmpty(title)) ? title : "選擇援助者";

                // Compares atlases by name and reassigns only when the names differ. This requires
                // the alternate background to already have an atlas, because its name is read.
                if (!m_LocationNameBG.atlas.name.Equals(atlas.name))
                {
                    m_LocationNameBG.atlas = atlas;
                }
            }

        }
    }

    /// <summary>
    /// デッキ選択画面で使用するリストを管理するクラス
    /// </summary>
    [System.Serializable]
    public partial class DeckInfo
    {
        private const int LENGTH_LIMIT = 13;    // これを越えたら折り返し
        private const int LINEFEED_TEXTBOX_WIDTH = 260; // 折り返しが必要な下限

        /// <summary>
        /// Passed as the owner when the event tower co-op buttons are opened.
        /// </summary>
        public UI_Area            m_Owner;
        public UIPanel              m_DeckList;
        public UIScrollView         m_UIScrollView;
        public UICenterOnChild      m_UICenterOfChild;
        public UIWrapContent        m_UIWrapContent;
    
        public iTween.EaseType      m_EaseTypeListItemOut;
        public iTween.EaseType      m_EaseTypeTitleOut;
        public iTween.EaseType      m_EaseTypeButtonOut;

        public iTween.EaseType      m_EaseTypeListItemIn;
        public iTween.EaseType      m_EaseTypeTitleIn;
        public iTween.EaseType      m_EaseTypeButtonIn;
        public iTween.EaseType      m_EaseTypeDeckIn;
        public iTween.EaseType      m_EaseTypeDeckOut;

        public float                m_EaseTimeListItemOut;
        public float                m_EaseTimeTitleOut;
        public float                m_EaseTimeButtonOut;
        public float                m_EaseTimeDeckOut;

        public float                m_EaseTimeListItemIn;
        public float                m_EaseTimeTitleIn;
        public float                m_EaseTimeButtonIn;
        public float                m_EaseTimeDeckIn;

        public float                m_DelayTimeListItem;

        public float                m_EaseTitleLeft;
        public float                m_EaseDeckRight;
        public float                m_EaseDeckLeft;
        public float                m_EaseListItemRight;
        public float                m_EaseListItemLeft;
        public float                m_EaseButtonDown;
        public float                m_EaseBGDown;

        public int                  m_CurrentDeckNo;
        public UISprite             m_SpriteArrowL;
        public UISprite             m_SpriteArrowR;
        public List<UISprite>       m_SpritePageIcons;
        public GameObject           m_ObjPageIcon1;
        public GameObject           m_ObjPageIcon2;


        public UIPanel              m_QuestInfo;
        public GameObject           m_QuestInfoWindow;
        public GameObject           m_QuestInfoDetailWindow;
        private UI_QuestListItem m_QuestListItem; 
        public UILabel              m_QuestLabel;
        public UILabel              m_QuestTitle;
        public UILabel              m_QuestClearCondition;
        public UILabel              m_QuestClearConditionTitle;
        public UILabel              m_QuestRestrict;
        public UILabel              m_DisableSummon;

        /// <summary>
        /// Restricted and default label colors, and this toggle, are serialized for use elsewhere
        /// in the class.
        /// </summary>
        public Animation            m_RestrictToggle;

        public List<UISprite>       m_Crown;
        public List<UISprite>       m_CrownShine;       // クエストクリアポイントを獲得したことで2週目以降に入ったときの花冠画像
        public List<UISprite>       m_CrownDetail;
        public List<UISprite>       m_CrownDetailShaines;
        public List<UILabel>        m_LabelSubMissions;
        public List<GameObject>     m_SubMissionTypeDescription;
        public Transform            m_PanelFront;

        public UITexture            m_LocationTextureImage;
        public UILabel              m_LocationNameLabel;

        public UIButton             m_ButtonOK;
        public UISprite             m_SpriteButtonOK;

        public UISprite             m_SpriteButtonOKText;
        public UISprite             m_SpriteButtonOKSweep;

        public GameObject           m_ObjMonsterInfo;
        public UISprite             m_SpriteInfoLine;

        public GameObject           CommonBG;           // 変形する共通背景
        public int                  CommonBGHeight;     // 共通背景の高さ

        private UI_AreaShowMonsterModelAnchor m_MonsterModelAnchor;
        private UITexture           m_MonsterModelView;

        public List<UI_DeckListItem> m_DeckListItems = new List<UI_DeckListItem>();

        private UI_EventTowerListItem m_EventTowerQuestInfo;
        private UI_EventTowerName m_EventTowerName;
        private UI_AreaQuestSolutionMovieButton m_QuestSolutionButton;

        private UITexture m_DeckBG;
        private string m_DeckTextureName = string.Empty;

        public GameObject         m_LocationName;
        public GameObject         m_QuestList;
        public GameObject         m_DeckWindow;
        public GameObject         m_DeckParts;
        public GameObject         m_BtnBack;
        public GameObject         m_BtnEdit;
        public GameObject         m_BtnOk;

        public Color              m_RestrictedLabelColor;
        public Color              m_DefaultLabelColor;

        private Vector3            m_LocationNamePos;
        private Vector3            m_DeckPartsPos;
        private Vector3            m_BtnBackPos;
        private Vector3            m_BtnEditPos;
        private Vector3            m_BtnOkPos;

        /// <summary>
        /// Multiplies the tween times in this class. For example, a deck-in time of 1.0 runs for
        /// 0.4 seconds.
        /// </summary>
        private float timescale = 0.4f;

        private List<MonsterBookLoadInfo> m_MonsterModelList = new List<MonsterBookLoadInfo>();

        static readonly Vector3[] unitArrowPosR = new Vector3[] { new Vector3(10, 0f), Vector3.zero };
        static readonly Vector3[] unitArrowPosL = new Vector3[] { new Vector3(-10f, 0f), Vector3.zero };

        /// <summary>
        /// Enter animation for the deck view, run as a chain: the title slides in, then the deck
        /// window grows vertically from nearly flat, then the buttons rise. onComplete is attached
        /// to the back button's tween, so it fires last. When disableEdit is true, the edit button
        /// is left at its lowered offset.
        /// </summary>
        public void AnimateFromBackWard(Action onComplete, bool disableEdit) {
            // ボタンのアニメーション
            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            // Buttons start below the rest positions recorded by SetupDefaultPos, so that method
            // must run first.
            m_BtnEdit.transform.localPosition = m_BtnEditPos + Vector3.down * m_EaseButtonDown;
            m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

            // デッキシーンはタイマーでずらしながら出す
            Action onCompleteDeck = () => {
                iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
                    "position", m_BtnBackPos,
                    "islocal", true,
                    "time", m_EaseTimeButtonIn * timescale,
                    "easetype", m_EaseTypeButtonIn,
					"oncomplete", onComplete)
                );
                // Skipping this tween leaves the edit button off-screen, at its lowered position.
                if ( !disableEdit ) {
                    iTween.MoveTo(m_BtnEdit.gameObject, iTween.Hash(
                        "position", m_BtnEditPos,
                        "islocal", true,
                        "time", m_EaseTimeButtonIn * timescale,
                        "easetype", m_EaseTypeButtonIn)
                    );
                }

                // The OK button is tweened only while it is active; it is hidden whenever the
                // co-op buttons exist.
                if (m_BtnOk.activeSelf == true)
                {
                    iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash(
                        "position", m_BtnOkPos,
                        "islocal", true,
                        "time", m_EaseTimeButtonIn * timescale,
                        "easetype", m_EaseTypeButtonIn)
                    );
                }
            };


            // Keeps the deck window hidden until the title tween finishes and appearView shows it.
            m_DeckWindow.SetActive( false );


			// The title starts m_EaseTitleLeft to the left of its fixed rest position and tweens
			// back to it.
			m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;



			Action appearView = () => {
				// The window is shown and squashed to 0.001 on y before scaling, so it appears to
				// grow open from a line.
				m_DeckWindow.SetActive( true );
				m_DeckWindow.transform.localScale = new Vector3( 1.0f, 0.001f, 1.0f );
				iTween.ScaleTo( m_DeckWindow.gameObject, iTween.Hash(
					"y", 1,
					"islocal", true,
					"time", m_EaseTimeDeckIn * timescale,
					"easetype", m_EaseTypeDeckIn,
					"oncomplete", onCompleteDeck )
				);
			};

            // This tween starts the whole chain; its completion runs appearView.
            iTween.MoveTo(m_LocationName.gameObject, iTween.Hash(
                "position", m_LocationNamePos,
                "islocal", true,
                "time", m_EaseTimeTitleIn * timescale,
                "easetype", m_EaseTypeTitleIn,
                "oncomplete", appearView)
            );
        }

        /// <summary>
        /// The title rest position is a fixed value, while the button positions are read from the
        /// scene. For example, the title's tween always ends at (−10, 520).
        /// </summary>
        public void SetupDefaultPos()
        {
            // Fixed rather than read from the scene, so the title's rest position does not depend
            // on where it currently is.
            m_LocationNamePos = new Vector3(-10f, 520f);
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_BtnEditPos = m_BtnEdit.transform.localPosition;
            m_BtnOkPos = m_BtnOk.transform.localPosition;
        }




        /// <summary>
        /// Shows the detail window and hides the summary; the two windows are never both active
        /// through these methods.
        /// </summary>
        public void ShowQuestDetail()
        {
            m_QuestInfoWindow.gameObject.SetActive(false);
            m_QuestInfoDetailWindow.gameObject.SetActive(true);
        }
        /// <summary>
        /// Reverses ShowQuestDetail and shows the summary window again.
        /// </summary>
        public void ShowQuestInfo()
        {
            m_QuestInfoWindow.gameObject.SetActive(true);
            m_QuestInfoDetailWindow.gameObject.SetActive(false);
        }




        // 参加受付ボタンを生成する
        public void CreateEventTowerCoopButtons() {
            // Runs only while no co-op buttons exist, so repeated calls do not create duplicates.
            // It places the buttons 340 below the deck window, raises the window to y 200 and
            // hides the OK button.
            if ( m_coopButtons == null ) {
                m_coopButtons = UI_EventTowerCoopButtons.Open( m_Owner, m_DeckWindow.gameObject.transform );
                m_coopButtons.transform.localPosition = new Vector3( 0f,-340f,0f );
                m_DeckWindow.transform.localPosition = new Vector3( 0f, 200, 0f );

                m_BtnOk.gameObject.SetActive( false );
            }
        }

        // 参加受付ボタンを破棄する
        public void DestroyTowerCoopButtons() {
            // Reverses the creation step. The deck window returns to the local origin rather than
            // to any earlier position, and the OK button is shown again.
            if ( m_coopButtons != null ) {
                GameObject.Destroy( m_coopButtons.gameObject );
                m_coopButtons = null;
                m_DeckWindow.transform.localPosition = new Vector3(0f,0,0f);

                m_BtnOk.gameObject.SetActive( true );
            }
        }

        // 参加受付ボタンが存在するかどうか
        public bool IsCreateCoopButtons() { return m_coopButtons != null; }


        /// <summary>
        /// Non-null exactly while the co-op buttons exist; IsCreateCoopButtons reports this.
        /// </summary>
        UI_EventTowerCoopButtons    m_coopButtons;


		/// <summary>
		/// Keeps the created passive item button's GameObject.
		/// </summary>
		private GameObject m_passiveSkillSelectButtonObject;
        /// <summary>
        /// Adds a passive item button when the current location has passive item info. The button
        /// is created under m_PanelFront at (247, 337). Clicking it opens the item list. When the
        /// list returns, the chosen items are stored back on the current location and the button is
        /// refreshed. Each call creates a new button and replaces the stored reference.
        /// </summary>
        public void ShowPassiveItemUI()
        {
            // Nothing is created when the location's passive item info is empty.
            if (Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo.IsEmpty())
            {
                return;
            }

			LocationModel.PassiveItemInfo param = Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo;

            UI_PassiveItemListLocationButton passiveItemButton = null;

            passiveItemButton = UI_PassiveItemListLocationButton.Create(param, m_PanelFront, new Vector2(247, 337));
			passiveItemButton.SetClickEvent(() => {
				UI_PassiveItemList.Show(param, itemList => {

					// The returned list replaces the location's stored list, so the next time the
					// list opens it starts from this selection.
					Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo.itemList = itemList;

					// Takes the first selected item. If none is selected, the button is updated
					// with null.
					LocationModel.PassiveItemModel selectedItem = null;
					for (int i = 0; i < itemList.Count; ++i) {
						var item = itemList[i];
						if (item.IsSelected()) {
							selectedItem = item;
							break;
						}
					}
					passiveItemButton.UpdateView(selectedItem);
				});

			}); 

            if (passiveItemButton != null)
            {
                m_passiveSkillSelectButtonObject = passiveItemButton.gameObject;
            }
            else
            {
                return;
            }
        }
    }
}
