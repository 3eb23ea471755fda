/*
 * Drives one character's icon in the in-game HUD. Every frame it works out whether tapping the
 * icon would swap to this character or revive it, fades the swap button toward white or gray to
 * match, and refreshes the baton touch, auto support, touch-off and block indicators. A tap runs
 * OnClickCharacter, which repeats the same checks and then opens a revive or message dialog,
 * raises OnClickedIcon, or swaps characters through InGameManager. The icons coordinate through
 * InGameUI.playerInfos: each one reads and writes the others' IsPlayerChangeable flags. The relay
 * methods swap the HP/SP display for a floor number.
 */
using UnityEngine;
using System;
    /// <summary>
    /// インゲーム中のプレイヤーの情報
    /// </summary>
    public class UI_InGamePlayer : UI_InGameCharacter {
        /// <summary>
        /// When OnClickedIcon has any handler, OnClickCharacter calls it instead of doing the
        /// default swap (lock both icons, ReturnPlayer, AppearPlayer), so the handler takes over
        /// the whole swap.
        /// </summary>
        public delegate void OnClickedIconEvent();
        /// <summary>
        /// アイコンがクリックされた時に呼び出される関数
        /// </summary>
        public event OnClickedIconEvent OnClickedIcon;

        /// <summary>
        /// Tinted every frame by Update. It is hidden in 4-player coop (Awake) and in relay mode
        /// (SetupRelay).
        /// </summary>
        [SerializeField]
        protected exSprite charaChangeButton;
        [SerializeField]
        private GameObject m_HPSPRoot;
        [SerializeField]
        private GameObject m_FloorTexture;
        [SerializeField]
        private GameObject[] m_FloorNumberList = new GameObject[0];
        [SerializeField]
        private GameObject m_FloorRoot;
        [SerializeField]
        private GameObject m_ClearedTexture;

        /// <summary>
        /// activeになると、キャラの交代を完了できます
        /// </summary>
        public bool IsPlayerChangeable {
            // Set true in Awake. OnClickCharacter sets it false on both the tapped icon and the
            // current character's icon when a default swap starts. Other icons read it in
            // IsEnableChange and IsEnableRevive, so a false value here blocks swaps and revives
            // elsewhere too.
            get;
            set;
        }

        /// <summary>
        /// Only reset to 0 in Awake; nothing in this class reads it.
        /// </summary>
        public float PlayerChangeableTimer {
            get;
            set;
        }

		/// <summary>
		/// 常にキャラチェンジできないアイコンかどうか
		/// </summary>
		public bool IsAlwaysChangeDisable {
			// When true, IsEnableChange always fails, and a tap shows the relay message dialog
			// through OpenChangeDisableDialog.
			get;
			set;
		}

        [SerializeField]
        private exSprite touchOffIcon;
        [SerializeField]
        private exSprite batonTouchIcon;
        [SerializeField]
        private exSprite batonTouchActiveIcon;
        /// <summary>
        /// Its material's "_Rate" float is written by both UpdateBatonTouchIcon and
        /// UpdateAutoSupportIcon with the current recast rate.
        /// </summary>
        [SerializeField]
        private GameObject specialSkillRecastTime;
        /// <summary>
        /// Overlay shown while a baton touch or auto support recast is running, and hidden when it
        /// ends or the stage leaves the playing state.
        /// </summary>
        [SerializeField]
        private GameObject SpecialSkillRecastObj;

        /// <summary>
        /// オートサポートアイコン
        /// </summary>
        [SerializeField]
        private exSprite autoSupportIcon;
        /// <summary>
        /// オートサポートアクティブアイコン
        /// </summary>
        [SerializeField]
        private exSprite autoSupportActiveIcon;

        /// <summary>
        /// ブロック表示用のアイコンを格納する構造体
        /// </summary>
        [Serializable] private class DirectiveAIIcon {
            /// <summary>
            /// The block indicator. baseIcon's active state decides whether UpdateDirectiveAIIcon
            /// runs at all. The On sprites pulse in alpha, and the L/R pairs are set by the
            /// ChangeDirectiveAI* methods.
            /// </summary>
            [SerializeField]
            public exSprite baseIcon;
            [SerializeField]
            public exSprite baseIconL;
            [SerializeField]
            public exSprite baseIconR;
            [SerializeField]
            public exSprite iconOffL;
            [SerializeField]
            public exSprite iconOffR;
            [SerializeField]
            public exSprite iconOnL;
            [SerializeField]
            public exSprite iconOnR;
        }
        /// <summary>
        /// ブロック表示
        /// </summary>
        [SerializeField]
        private DirectiveAIIcon directiveAIIcon;
        /// <summary>
        /// ブロック表示のアニメーション用の時間変数
        /// </summary>
        private float directiveAIAnimTime = 0.0f;

		/// <summary>
		/// キャラ交代を示すアニメーション関連の変数
		/// </summary>
		protected float colorChangeCounter = 0f;

		/// <summary>
		/// Latch set when the baton touch state first turns active, so the surrounding effect and
		/// voice play once per activation and not every frame.
		/// </summary>
		private bool batonTouchEffectActive = false;
		/// <summary>
		/// Phase in radians for the pulsing active icon. It advances by 2π per unit of DeltaTime3D,
		/// so one pulse per second of 3D time.
		/// </summary>
		private float batonTouchActiveAnimTime;

        /// <summary>
        /// While true, IsEnableCharaChangeOrRevive fails, so this icon neither tints nor reacts to
        /// taps.
        /// </summary>
        public bool isCharaChangeCounterPlaying;

        private void Awake()
        {
            IsPlayerChangeable = true;
            PlayerChangeableTimer = 0.0f;

            // CoopManager.IsValid is checked first so the singleton is not touched when no coop
            // manager exists.
            bool isCoop4 = CoopManager.IsValid() && Singleton<CoopManager>.I.IsCoop4;
            if( isCoop4 )
            {
                charaChangeButton.gameObject.SetActive(false);
            }
        }

        protected override void Update()
        {
            base.Update();

			// Chooses the fade direction of the swap button tint below.
			bool isEnableCharaChangeOrRevive = false;

            if( this.IsEnableCharaChangeOrRevive() )
            {
                // A dead character, or one that is an enemy puppet, can only be revived; any other
                // character can only be swapped in.
                if( player.IsDead() || player.IsEnemyPuppet )
                {
                    if (this.IsEnableRevive())
                    {
                        isEnableCharaChangeOrRevive = true;
                    }
                }
                else if( this.IsEnableChange() )
                {
                    isEnableCharaChangeOrRevive = true;
                }
            }

            if( isEnableCharaChangeOrRevive )
            {
                if( colorChangeCounter < 1.0f )
                {
                    // Rises at 4 per unit of 3D delta time and is clamped to [0,1], so a full fade
                    // takes 0.25 s. The else branch below fades back down at the same rate.
                    colorChangeCounter += Singleton<TimeManager>.I.DeltaTime3D * 4f;
                    if( colorChangeCounter > 1.0f ) {
                        colorChangeCounter = 1.0f;
                    }
                }
            }
            else {
                if( colorChangeCounter > 0.0f )
                {
                    colorChangeCounter -= Singleton<TimeManager>.I.DeltaTime3D * 4f;
                    if (colorChangeCounter < 0.0f) {
                        colorChangeCounter = 0.0f;
                    }
                }
            }
            charaChangeButton.color = Color.Lerp( new Color(0.75f, 0.75f, 0.75f), Color.white, (1.0f - Mathf.Cos(Mathf.PI / 180 * colorChangeCounter)) );

			// The icon updates run after the tint every frame, whatever the swap/revive result.
			this.UpdateBatonTouchIcon ();
			this.UpdateAutoSupportIcon ();

            this.UpdateTouchOffTimer();
            this.UpdateDirectiveAIIcon();
        }

        private bool IsEnableCharaChangeOrRevive()
        {
            // Fails only when both ordinary operation and character change are disabled. Either
            // one alone lets the remaining checks run.
            if( !Singleton<InGameManager>.I.IsValidOperation && !Singleton<InGameManager>.I.IsValidCharaChange ) {
                return false;
            }

            if( player == null ) {
                return false;
            }

            // players is indexed by PlayerSlotNo, the same slot number used for playerInfos
            // lookups through GetUISlotNo.
            if( Singleton<InGameManager>.I.players[player.PlayerSlotNo] == null ) {
                return false;
            }

            if (player.IsReturning) {
                return false;
            }

            if (isCharaChangeCounterPlaying) {
                return false;
            }

            // The null checks below run from the outside in, so each later dereference is guarded.
            // Only StageManagerStatePlaying passes, and a warp in progress also blocks.
            if (!Singleton<StageManager>.IsValid()) {
                return false;
            }

            if (Singleton<StageManager>.I.StateContext == null) {
                return false;
            }

            if (Singleton<StageManager>.I.StateContext.CurrentState == null) {
                return false;
            }

            if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
                return false;
            }

            if (Singleton<StageManager>.I.IsDuringWarp) {
                return false;
            }

            if (!Singleton<CharacterManager>.IsValid()) {
                return false;
            }

            // From here on, the checks look at the locally controlled character, not this icon's
            // player.
            Character chara = Singleton<CharacterManager>.I.myChara;
            if( chara == null ) {
                return false;
            }

            if (chara.IsSkillPlaying) {
                return false;
            }

            //　4人協力の場合対象外
            if( Singleton<CoopManager>.I.IsCoop4 == false )
            {
                // 攻撃モーションをキャンセルしていたら入れ替え不可にする
                if( chara.ActingAction == Character.ActingActionMode.Normal )
                {
                    // When the controlled character's ActingAction is Normal, passing needs
                    // IsValidOperation false and IsValidCharaChange true.
                    if( Singleton<InGameManager>.I.IsValidOperation || !Singleton<InGameManager>.I.IsValidCharaChange ) {
                        return false;
                    }
                }

                // 状態異常などで入れ替え不可にする
                if( IsCharaChangeEnableStatus() == false )
                {
                    // IsCharaChangeEnableStatus fails on the controlled character's listed status
                    // effects, unless this icon's player ignores them.
                    return false;
                }

                // 出撃中は不可
                if( Singleton<InGameManager>.I.IsPlayersAppearing() ) {
                    return false;
                }
            }

            return true;
        }

        private bool IsEnableRevive()
        {
            // Starts false. Each mode branch below sets it, and later checks can only clear it.
            var result = false;

            if( Singleton<CoopManager>.I.IsCoop4 == true )
            {
                // 4人協力の場合は自分が生存していて、対象が完全に死亡している時のみ蘇生可能
                result = Singleton<CharacterManager>.I.myChara.IsAlive();
                // Either a spent continue allowance or a target that is not completely dead
                // overrides the alive check above.
                if( !Singleton<CoopManager>.I.canCoopContinue() || !player.IsCompleteDead ) {
                    result = false;
                }
            }
            else
            {
                if( Singleton<CoopManager>.I.IsCoop2p )
                {
                    result = Singleton<CoopManager>.I.canCoopContinue();
                }
                else 
                {
                    // Slot 4 and helper slots count as revivable while their object is active in
                    // the hierarchy. Any other slot counts only while inactive.
                    if( player.PlayerSlotNo == 4 ||
						Singleton<InGameManager>.I.CheckPluralHelper( player.PlayerSlotNo ) ) {
                        // ミックススロット番号の時 or 出てないヘルパースロットの時
                        result = player.gameObject.activeInHierarchy;
                    } else {
                        // プレイヤー No1 epn2(or3) の場合なので
                        result = !player.gameObject.activeInHierarchy;
                    }
                }

                // Maps the current character's slot to its UI slot to find that icon. Its lock or
                // an IsPredactionUnableAct state vetoes the revive.
                int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( Singleton<InGameManager>.I.CurrentCharacterSlotNo );
                UI_InGamePlayer inGameCurrentPlayer = Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo];
                if( !inGameCurrentPlayer.IsPlayerChangeable ||
                    (inGameCurrentPlayer.player != null && inGameCurrentPlayer.player.IsPredactionUnableAct()) ) {
                    // 現在アクティブなプレイヤーが交換不可の時
                    result = false;
                }
            }

            return result;
        }

        private bool IsEnableChange()
        {
			// 4人協力の場合対象外
            if( Singleton<CoopManager>.I.IsCoop4 ) {
                return false;
            }

            if (Singleton<CoopManager>.I.IsCoop4 && player.PlayerSlotNo == 4)
            {
                return false;
            }

            if (Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo))
            {
                return false;
            }

			// 常にキャラチェンジできないアイコンは、入れ替え不可
			if( this.IsAlwaysChangeDisable ) {
				return false;
			}

            // Both this icon and the current character's icon must still be unlocked, so the pair
            // locked by an earlier default swap cannot start another.
            int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( player.PlayerSlotNo );
            int uiCurrentSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( Singleton<InGameManager>.I.CurrentCharacterSlotNo );
            UI_InGamePlayer infoA = Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo];
            UI_InGamePlayer infoB = Singleton<InGameManager>.I.InGameUI.playerInfos[uiCurrentSlotNo];
            if( !infoA.IsPlayerChangeable || !infoB.IsPlayerChangeable ) {
                return false;
            }

            // Tapping the icon of the character already in control is not a swap.
            if( player.PlayerSlotNo == Singleton<InGameManager>.I.CurrentCharacterSlotNo ) {
                return false;
            }

            // touchOffIcon mirrors player.IsInvalidChange (see UpdateTouchOffTimer), so a visible
            // touch-off icon means a swap is refused.
            if( this.touchOffIcon.gameObject.activeSelf == true ) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// キャラクターアイコンボタンが押された
        /// </summary>
        private void OnClickCharacter( GameObject buttonObj )
        {
            // The same gate as Update, so a tap does nothing in any state where the button would
            // not light up.
            if( this.IsEnableCharaChangeOrRevive() == false )
            {
                return ;
            }

            if (player.IsDead() || player.IsEnemyPuppet)
            {
                // In coop, a spent continue allowance or a 4-player partner who has left gets an
                // OK dialog. Otherwise the revive dialog opens only if IsEnableRevive passes.
                if (Singleton<CoopManager>.I.IsCoop)
                {
                    if (Singleton<CoopManager>.I.canCoopContinue() == false)
                    {
                        string titleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_NO_CONTINUE_COUNT);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, titleText, null);
                    }
                    else if( Singleton<CoopManager>.I.IsCoop4 && IsCoopLeavePlayer() )
                    {
                        // 退出済みプレイヤーは復活できない
                        string titleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_CONTINUE_ALREADY_LEAVE);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, titleText, null);
                    }
                    else if( this.IsEnableRevive() == true )
                    {
                        Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(player.PlayerSlotNo);
                    }
                }
                else
                {
                    if (this.IsEnableRevive())
                    {
                        Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(player.PlayerSlotNo);
                    }
                }
            }
            else
            {
                // キャラチェンジ不可的な条件だったらここで終了
                if( this.IsEnableChange() == false ) {
                    // Always returns here. A dialog appears only when IsAlwaysChangeDisable is
                    // set; other failures are silent.
                    this.OpenChangeDisableDialog();
                    return;
                }

                if( Singleton<InGameManager>.I.IsAllPlayableModeAI() )
                {
                    // When every playable character is AI-driven, taps are ignored while this
                    // player is in predation or the UI is still appearing.
                    if(player.IsPredation() || Singleton<InGameManager>.I.InGameUI.IsAppearing)
                    {
                        return;
                    }
                }

                if (OnClickedIcon != null)
                {
                    // デリゲートが実装されている
                    OnClickedIcon();
                }
                else
                {
                    // デリゲートが実装されてない場合は普通に引っ込める
                    int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( player.PlayerSlotNo );
                    int uiCurrentSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( Singleton<InGameManager>.I.CurrentCharacterSlotNo );
                    UI_InGamePlayer infoA = Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo];
                    UI_InGamePlayer infoB = Singleton<InGameManager>.I.InGameUI.playerInfos[uiCurrentSlotNo];
                    // Locking both icons before the swap makes IsEnableChange fail on later taps
                    // until the flags are set true again.
                    infoA.IsPlayerChangeable = false;
                    infoB.IsPlayerChangeable = false;
                    Player oldPlayer = ( Player )Singleton<CharacterManager>.I.myChara;

                    // In all-playable mode, the controller is told about the swap, but only when
                    // no player is still appearing.
                    if( Singleton<InGameManager>.I.IsAllPlayableMode() ) {
                        if( Singleton<InGameManager>.I.GetAllPlayableController() != null &&
                            Singleton<InGameManager>.I.IsPlayersAppearing() == false ) {
                            Singleton<InGameManager>.I.GetAllPlayableController().CharacterChange( player, oldPlayer );
                        }
                    }

                    // スキル発動可能な時のみ
                    if( ( player.IsEnableAppearSkill() == true  )
                        || ( player.IsBatonTouchWaitEnable() == true ) ) {
                        player.IsBatonTouchSkillActive = true;
                    }

                    // The outgoing character is returned first, then this icon's character
                    // appears.
                    Singleton<InGameManager>.I.ReturnPlayer(oldPlayer, player);
                    Singleton<InGameManager>.I.AppearPlayer(player.PlayerSlotNo);
					// In 2-player coop with synchronisation on, the partner is told about the
					// swap.
					if( CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsCoop2p ) {
						Singleton<CoopManager>.I.OnCoopCharacterChange( player.PlayerSlotNo, false );
					}
                }
            }
        }

        /// <summary>
        /// 常にキャラチェンジできないアイコンに関する処理
        /// 常にキャラチェンジできないアイコンなのでチェンジ禁止ダイアログを出す
        /// </summary>
        private void OpenChangeDisableDialog() {
            // 常にキャラチェンジできないアイコンかどうか
			if ( this.IsAlwaysChangeDisable ) {
				// Time is stopped right after the dialog opens and resumed from the dialog's close
				// callback, so play stays frozen while the message is up.
				var titleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MSG_RELAY_CHARA_CHANGE);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, titleText, (ret) =>
				{
					// タイムストップ解除
					Singleton<TimeManager>.I.ResetTimeScaleFromStop();
				});

				// タイムストップ付与
				Singleton<TimeManager>.I.StopTimeScale();
			}
        }

        /// <summary>
        /// 退出済みプレイヤー
        /// </summary>
        private bool IsCoopLeavePlayer()
        {
            // SlotList is indexed by PlayerSlotNo. Only the LEAVE status counts as having left.
            var clientInfo = Singleton<CoopManager>.I.SlotList[player.PlayerSlotNo].clientInfo;
            if( clientInfo.status == CoopManager.ClientStatus.LEAVE)
            {
                return true;
            }

            return false;
        }

        // 状態から明るさを変えない色変え基本処理
        private void SetFaceIconImmutableColor(Color color){

            // Assumes the face icon is a UI_FaceIconEx2D. The suppress flag keeps the color set
            // here from being replaced by the usual state-based tint.
            UI_FaceIconEx2D temp = (UI_FaceIconEx2D)icon;
            temp.SetCharaColor(color);
            temp.IsSuppressChangeColor = true; //通常の色変化をさせないようにスキップフラグをたてておく
        }

        public void SetRelayClear(){
            // Marks a cleared relay character: the face is locked to gray and the cleared overlay
            // is shown.
            SetFaceIconImmutableColor(Color.gray);
            m_ClearedTexture.SetActive(true);
        }

        public void SetupRelay(int index)
        {
            // An index at or past the list length returns before anything is touched, leaving the
            // normal HP/SP display in place.
            if (index >= m_FloorNumberList.Length) return;

            m_HPSPRoot.SetActive(false);
            m_FloorRoot.SetActive(true);
            m_FloorNumberList[index].SetActive(true);
            m_ClearedTexture.SetActive(false);
            charaChangeButton.gameObject.SetActive(false);
            // The floor texture appears only in tower time attack or tournament. Otherwise the
            // floor number is shown without it.
            if(Singleton<InGameManager>.I.IsTowerTimeAttack
            || Singleton<InGameManager>.I.IsTournament)
            {
                m_FloorTexture.SetActive( true );
            }
        }

        //バトンタッチの処理
        private void UpdateBatonTouchIcon()
        {
            // Only characters with a baton touch skill, and icons that have the sprite assigned,
            // run this.
            if( player == null || player.HaveBatonTouchSkill == false || batonTouchIcon == null ) {
                return ;
            }

            // スキル発動中はゲージ内のスキルアイコンにゲージが変化する
            if( player.IsBatonTouchSkillRecastTime == true ) {
                // The recast timer is advanced from this icon's update, and its rate drives the
                // "_Rate" gauge on the overlay material.
                player.UpdateBatonTouchRecastTime ();

                if( specialSkillRecastTime != null ) {
                    var rate = player.BatonTouchRecastTimeRate;
                    if( specialSkillRecastTime.renderer != null ) {
                        specialSkillRecastTime.renderer.material.SetFloat ("_Rate", rate);
                    }
                }

                // 特殊スキルの重ね描画
                if( SpecialSkillRecastObj.gameObject.activeSelf == false ) {
                    SpecialSkillRecastObj.gameObject.SetActive (true);
                }
            }

            // && binds tighter than ||. So the overlay hides when the recast has ended and the
            // overlay is showing, or when the stage is valid but not in the Playing state, or when
            // the crossfade is visible.
            if ( player.IsBatonTouchSkillRecastTime == false
                  && SpecialSkillRecastObj != null
                  && SpecialSkillRecastObj.gameObject.activeSelf
                ||
                  ( Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId () != StageManager.StateID.Playing )
              ||
                  ( Singleton<InGameManager>.I.InGameUI.crossfade != null
                    && Singleton<InGameManager>.I.InGameUI.crossfade.gameObject.activeSelf )
            ) {
                SpecialSkillRecastObj.gameObject.SetActive(false);
            }

            if (!batonTouchIcon.gameObject.activeSelf) {
                batonTouchIcon.gameObject.SetActive (true);
            }


            // If the skill can appear now and status allows, the icon is active. If not, a waiting
            // timer keeps running while status allows and is reset when it doesn't, and its result
            // can still make the icon active.
            bool isEnableEffect = IsCharaChangeEnableStatus();
            bool isNow = player.IsEnableAppearSkill() && isEnableEffect;
            if (!isNow) {
                if (isEnableEffect) {
                    player.UpdateBatonTouchEnableWaitTime();
                } else {
                    player.ResetBatonTouchEnableWaitTime();
                }

                isNow = player.IsBatonTouchWaitEnable();
            }

            // An active touch-off cancels the ready state and clears the waiting timer.
            if (isNow == true && player.IsInvalidChange == true) {
                // タッチオフで交代アイコンが不活性になる場合は、有効にしない
                isNow = false;
                player.ResetBatonTouchEnableWaitTime();
            }

			// On the rising edge: effect and voice once, white icon, active overlay shown.
			// Whenever inactive: gray icon, overlay hidden, pulse phase reset to 0.
			if (batonTouchEffectActive == false && isNow != false){
                batonTouchEffectActive = true;

                ActivatePlayerIconSpecialSkillEffect();

                batonTouchIcon.color = Color.white;
				batonTouchActiveIcon.gameObject.SetActive (true);

			} else if(isNow == false) {
                batonTouchIcon.color = Color.gray;

				batonTouchEffectActive = false;
				batonTouchActiveAnimTime = 0f;
				batonTouchActiveIcon.gameObject.SetActive (false);
			}

			if( isNow ) {
				batonTouchActiveAnimTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2f;
				// Alpha follows 0.5 + 0.5·sin(phase), between 0 and 1. For example, at phase π/2
				// it is 1 and at 3π/2 it is 0.
				var wave = 0.5f + 0.5f * Mathf.Sin( batonTouchActiveAnimTime );
				var tempColor = batonTouchActiveIcon.color;
				tempColor.a = wave;
				batonTouchActiveIcon.color = tempColor;
            }
        }

        //オートサポートアイコンの処理
        private void UpdateAutoSupportIcon()
        {
            // Mirrors UpdateBatonTouchIcon for the auto support skill. It only reads AutoSupport's
            // recast state and does not advance it here, and it writes the same recast overlay
            // objects.
            if (player == null || player.HasAutoSupportSkill == false || autoSupportIcon == null)
            {
                return;
            }

            // スキル発動中はゲージ内のスキルアイコンにゲージが変化する
            if (player.AutoSupport.IsInRecastTime == true)
            {
                if (specialSkillRecastTime != null)
                {
                    var rate = player.AutoSupport.RecastTimeRate;
                    if (specialSkillRecastTime.renderer != null)
                    {
                        specialSkillRecastTime.renderer.material.SetFloat("_Rate", rate);
                    }
                }

                // 特殊スキルの重ね描画

                if (SpecialSkillRecastObj.gameObject.activeSelf == false)
                {
                    SpecialSkillRecastObj.gameObject.SetActive(true);
                }
            }

            if (player.AutoSupport.IsInRecastTime == false
                  && SpecialSkillRecastObj != null
                  && SpecialSkillRecastObj.gameObject.activeSelf
                ||
                  (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
              ||
				  (Singleton<InGameManager>.I.InGameUI.crossfade != null
				   && Singleton<InGameManager>.I.InGameUI.crossfade.gameObject.activeSelf)
              )
            {
                SpecialSkillRecastObj.gameObject.SetActive(false);
            }

            if (!autoSupportIcon.gameObject.activeSelf)
            {
                autoSupportIcon.gameObject.SetActive(true);
            }


            // The active overlay is just shown or hidden with no pulse, and the base icon turns
            // white or gray.
            if(player.AutoSupport.IsSkillActive)
            {
                autoSupportIcon.color = Color.white;

                autoSupportActiveIcon.gameObject.SetActive(true);

            }else
            {
                autoSupportIcon.color = Color.gray;

                batonTouchActiveAnimTime = 0f;
                autoSupportActiveIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// プレイヤーアイコンの周りのスキルエフェクトを再生するのもをアクティブにする
        /// </summary>
        public void ActivatePlayerIconSpecialSkillEffect( bool playVoice = true ) {
			// エフェクトを使うのでパス
			var effectController = Singleton<EffectManager>.I.Create(QuestGenerateModel.ActionSkill.ChargeChangeSkillEffectId);
			// Create may return null, and then neither the effect nor the voice plays. The effect
			// is parented to this icon, placed 10 units in front on z, kept at scale 1 independent
			// of the parent, and destroyed after 2 s.
			if ( effectController != null ) {
				effectController.Parent = this.transform;
				effectController.LocalScale = Vector3.one;
				effectController.LocalPosition = new Vector3( 0f, 0f, this.transform.localPosition.z - 10f );
				effectController.isDependRotation = false;
				effectController.isDependScale = false;
				effectController.IsAutoDestroy = true;
				effectController.SetLifeTime( 2f );


                if (playVoice)
                {
                    this.player.PlayVoice(SoundManager.VoiceType.BatonTouchActive);
                }
			}
        }

        /// <summary>
        /// キャラ切り替えできるステータスかをチェック
        /// （祝福のフラグも考慮する）
        /// </summary>
        /// <returns></returns>
        private bool IsCharaChangeEnableStatus() {
            // Looks at the controlled character's statuses. Fails on any of the four listed status
            // effects or on a particular state ID, unless this icon's player reports
            // IsBadStatusEnableChange.
            Character chara = Singleton<CharacterManager>.I.myChara;
            if( chara == null ) {
                return false;
            }

            if( player.IsBadStatusEnableChange() == false ) {
                if( chara.GetStatus(Refer.Status.Conversion) != null ||
                    chara.GetStatus(Refer.Status.Sleep) != null ||
                    chara.GetStatus(Refer.Status.SuperiorSleep) != null ||
                    chara.GetStatus(Refer.Status.Stickiness) != null ) {
                    return false;
                }

                if( chara.StateContext != null &&
                    chara.StateContext.CurrentState != null &&
                    chara.StateContext.CurrentState.GetID() == 40 ) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// タッチオフの更新
        /// </summary>
        private void UpdateTouchOffTimer() {
            // Advances the player's touch-off recast every frame and mirrors IsInvalidChange onto
            // touchOffIcon. SetActive is called only when the value changes.
            if( player == null ) {
                return ;
            }

            // タッチオフ時間をカウントしていく
            player.UpdateInvalidChangeRecastTime();

            var isActive = player.IsInvalidChange;
            if( isActive != touchOffIcon.gameObject.activeSelf ) {
                touchOffIcon.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// ブロック表示の更新
        /// </summary>
        private void UpdateDirectiveAIIcon()
        {
            if(player == null)
            {
                return;
            }
            // Skipped while baseIcon is hidden, so the pulse phase freezes and resumes where it
            // was.
            if(!directiveAIIcon.baseIcon.gameObject.activeSelf)
            {
                return;
            }
            float anim = 0.0f;
            // Dead or puppet characters get alpha 0 on the On sprites and a phase reset.
            if (player.IsDead() || player.IsEnemyPuppet)
            {
                directiveAIAnimTime = 0.0f;
            }
            else
            {
                directiveAIAnimTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2f;
                // Wrapping keeps the phase within one 2π cycle. anim = (1 + sin) / 2 gives alpha
                // in [0,1], e.g. 1 at π/2 and 0.5 at π.
                if (directiveAIAnimTime > (Mathf.PI * 2.0f))
                {
                    directiveAIAnimTime -= (Mathf.PI * 2.0f);
                }
                anim = (1.0f + Mathf.Sin(directiveAIAnimTime)) * 0.5f;
            }

            if (directiveAIIcon.iconOnL.gameObject.activeSelf)
            {
                Color color = directiveAIIcon.iconOnL.color;
                color.a = anim;
                directiveAIIcon.iconOnL.color = color;
            }
            if (directiveAIIcon.iconOnR.gameObject.activeSelf)
            {
                Color color = directiveAIIcon.iconOnR.color;
                color.a = anim;
                directiveAIIcon.iconOnR.color = color;
            }
	}

        /// <summary>
        /// ブロック表示のアクティブフラグを変更
        /// </summary>
        public void SetDirectiveAIIconActive(bool active)
        {
            // Hiding baseIcon also stops UpdateDirectiveAIIcon's pulse.
            directiveAIIcon.baseIcon.gameObject.SetActive(active);
        }
        /// <summary>
        /// 左右のブロック表示のOnスプライトを変更
        /// </summary>
        /// <param name="left_icon_name">左ブロック表示のスプライト名</param>
        /// <param name="right_icon_name">右ブロック表示のスプライト名</param>
        public void ChangeDirectiveAIIconOnSprite(string left_icon_name, string right_icon_name)
        {
            // A null or empty name hides that half. Otherwise the sprite is looked up by name in
            // the sprite's own atlas and shown. ChangeDirectiveAIIconOffSprite follows the same
            // rule for the Off sprites.
            if (!string.IsNullOrEmpty(left_icon_name))
            {
                directiveAIIcon.iconOnL.gameObject.SetActive(true);
                directiveAIIcon.iconOnL.SetSprite(directiveAIIcon.iconOnL.atlas, directiveAIIcon.iconOnL.atlas.GetIndexByName(left_icon_name));
            }
            else
            {
                directiveAIIcon.iconOnL.gameObject.SetActive(false);
            }
            if (!string.IsNullOrEmpty(right_icon_name))
            {
                directiveAIIcon.iconOnR.gameObject.SetActive(true);
                directiveAIIcon.iconOnR.SetSprite(directiveAIIcon.iconOnR.atlas, directiveAIIcon.iconOnR.atlas.GetIndexByName(right_icon_name));
            }
            else
            {
                directiveAIIcon.iconOnR.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 左右のブロック表示のOffスプライトを変更
        /// </summary>
        /// <param name="left_icon_name">左ブロック表示のスプライト名</param>
        /// <param name="right_icon_name">右ブロック表示のスプライト名</param>
        public void ChangeDirectiveAIIconOffSprite(string left_icon_name, string right_icon_name)
        {
            if (!string.IsNullOrEmpty(left_icon_name))
            {
                directiveAIIcon.iconOffL.gameObject.SetActive(true);
                directiveAIIcon.iconOffL.SetSprite(directiveAIIcon.iconOffL.atlas, directiveAIIcon.iconOffL.atlas.GetIndexByName(left_icon_name));
            }
            else
            {
                directiveAIIcon.iconOffL.gameObject.SetActive(false);
            }
            if (!string.IsNullOrEmpty(right_icon_name))
            {
                directiveAIIcon.iconOffR.gameObject.SetActive(true);
                directiveAIIcon.iconOffR.SetSprite(directiveAIIcon.iconOffR.atlas, directiveAIIcon.iconOffR.atlas.GetIndexByName(right_icon_name));
            }
            else
            {
                directiveAIIcon.iconOffR.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 左右のブロック表示のベーススプライトを変更
        /// </summary>
        /// <param name="left_icon_name">左ブロック表示のスプライト名</param>
        /// <param name="right_icon_name">右ブロック表示のスプライト名</param>
        public void ChangeDirectiveAIBaseIconSprite(string left_icon_name, string right_icon_name)
        {
            // Unlike the On/Off setters, the base halves are not hidden on an empty name; both
            // lookups are always made.
            directiveAIIcon.baseIconL.SetSprite(directiveAIIcon.baseIconL.atlas, directiveAIIcon.baseIconL.atlas.GetIndexByName(left_icon_name));
            directiveAIIcon.baseIconR.SetSprite(directiveAIIcon.baseIconR.atlas, directiveAIIcon.baseIconR.atlas.GetIndexByName(right_icon_name));
        }
    }
