/*
 * Shows one dropped reward on the result screen and, for weapons, lets the player sell it from the
 * tile. Awake hides the content, Open fills it in and plays a scale-in tween, and
 * SetTimeAttackGrade picks which background shows. A tap runs OnButton, then ProcessEquipedWeapon,
 * ProcessCheckRare and Close, each passing the next step in as a callback. Close's confirm dialog
 * leads to RequestWeaponSell, whose success path ends in PostProcess. All of these share
 * m_DropItemInfo, so Open must run before a tap does anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ResultDropItem : MonoBehaviour {
		[SerializeField] UISprite		m_SpriteBG;
		[SerializeField] public UITexture		m_Texture;
		[SerializeField] UILabel		m_LabelNum;

		[SerializeField]
		private int						RARITY_SELL_WARN = 3;		// レアリティ何以上で売却確認を行うか

		/// <summary>
		/// Open keeps a reference to the caller's instance, so the num decrement in PostProcess
		/// after each sale also changes the caller's object.
		/// </summary>
		public class DropItemInfo
		{
				public enum Type
				{
						Card		= 1,
						Weapon		= 6,
						Building	= 7,
						Item		= 8,
						Accessory	= 10,
						AdvancedJobItem		= 15,
				}

				public Type type;
				public int num;
				public string texturePath;
				public Texture2D texture;
				/// <summary>
				/// Read by ProcessCheckRare for rarity and by Close for the name and sale money;
				/// Close opens no dialog when this is null.
				/// </summary>
				public WeaponModel.Param weaponModelParam;
		}

		[SerializeField] UISprite		m_SpriteTimeAttackBG;

		/// <summary>
		/// Null until Open runs, and OnButton ignores taps while it is null.
		/// </summary>
		DropItemInfo					m_DropItemInfo;

		/// <summary>
		/// Hides the content until Open supplies it, so an unopened tile shows only its background.
		/// </summary>
		void Awake()
		{
				m_Texture.gameObject.SetActive(false);
				m_LabelNum.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(false);
		}

		public void Open( DropItemInfo dropItemInfo )
		{
				m_DropItemInfo = dropItemInfo;

				// Duration in seconds of the scale-in tween below.
				float time = 0.1f;

				m_Texture.gameObject.SetActive(true);
				m_Texture.mainTexture = m_DropItemInfo.texture;
				m_Texture.color = Color.white;

				if ( m_DropItemInfo.type == DropItemInfo.Type.Weapon ) {
						// Weapon icons use a 3:2 width-to-height ratio, and integer math
						// truncates: width 100 gives height 66.
						m_Texture.height = m_Texture.width*2/3;
				}

				m_LabelNum.gameObject.SetActive(true);
				m_LabelNum.text = "x" + m_DropItemInfo.num;
				// The count stays invisible until the tween's oncomplete callback restores alpha,
				// so it appears after the icon settles.
				m_LabelNum.alpha = 0;

				System.Action onComplete = () => {
						m_LabelNum.alpha = 1;
				};

				// ScaleFrom starts the icon at 1.2 times its local scale and animates it back to
				// its current scale.
				iTween.ScaleFrom(m_Texture.gameObject, iTween.Hash(
															"scale", Vector3.one*1.2f,
															"time", time,
															"islocal", true,
															"oncomplete", onComplete
															));

		}

		public void SetTimeAttackGrade( int grade )
		{
				// Each listed grade hides the normal background and shows the time-attack one with
				// that grade's sprite, and SSP reuses the SS sprite. Any other value brings back
				// the normal background.
				switch ( grade ) {
				case (int)UI_Grade.Grade.G :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_g";
						break;
				case (int)UI_Grade.Grade.F :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_f";
						break;
				case (int)UI_Grade.Grade.E :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_e";
						break;
				case (int)UI_Grade.Grade.D :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_d";
						break;
				case (int)UI_Grade.Grade.C :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_c";
						break;
				case (int)UI_Grade.Grade.B :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_b";
						break;
				case (int)UI_Grade.Grade.A :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_a";
						break;
				case (int)UI_Grade.Grade.S :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_s";
						break;
				case (int)UI_Grade.Grade.SS :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_ss";
						break;
				case (int)UI_Grade.Grade.SSP :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_ss";
						break;
				case (int)UI_Grade.Grade.SSS :
						m_SpriteBG.gameObject.SetActive (false);
						m_SpriteTimeAttackBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.spriteName = "bg_item_sss";
						break;
				default :
						m_SpriteBG.gameObject.SetActive (true);
						m_SpriteTimeAttackBG.gameObject.SetActive (false);
						break;
				}
		}

		void OnButton( GameObject buttonObj )
		{
				// Matched by object name, so both background variants start the same sale flow.
				switch ( buttonObj.name ) {
				case "ItemBG":
				case "ItemBG(TimeAttack)":
						if ( m_DropItemInfo == null ) {
								return;
						}

						// Only weapons with stock left start a sale, so other types and an empty
						// count do nothing on tap.
						if ( m_DropItemInfo.num > 0
						     && m_DropItemInfo.type == DropItemInfo.Type.Weapon ) {
								ProcessEquipedWeapon(() => {
										ProcessCheckRare(() => {
												Close();
										});
								});
						}
						break;
				}
		}

		/// <summary>
		/// Calls onComplete at once for low rarity. At or above RARITY_SELL_WARN it waits for Yes
		/// in the warning dialog, and any other answer ends the flow silently.
		/// </summary>
		void ProcessCheckRare( System.Action onComplete )
		{
				if ( m_DropItemInfo.weaponModelParam.rar < RARITY_SELL_WARN ) {
						onComplete();
				} else {
						string message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_WARN_SELL_RARE );

						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
								message,
								( Dialog.Result sel ) => {
										// はいを押したなら続ける
										if ( sel == Dialog.Result.Yes ) {
												onComplete();
										}
								}
						, false );
				}
		}

		/// <summary>
		/// Asks to confirm the sale, showing the weapon name and its sale money. No returns without
		/// change, and Yes sends a request for this one weapon.
		/// </summary>
		public void Close()
		{
				if ( m_DropItemInfo.weaponModelParam != null ) {
						string msg = "";
						msg += string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_SELL_CONFIRM ), m_DropItemInfo.weaponModelParam.name, m_DropItemInfo.weaponModelParam.sMoney );

						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
								msg,
								( Dialog.Result sel ) => {
										if ( sel == Dialog.Result.No ) {
												return;
										} else {
												DeckSellWeaponSendParam sendParam = new DeckSellWeaponSendParam();
												List<WeaponModel.Param> sendWeapons = new List<WeaponModel.Param>();
												sendWeapons.Add( m_DropItemInfo.weaponModelParam );
												sendParam.SetMaterialUwIds( sendWeapons, 0 );
												RequestWeaponSell( sendParam, sendWeapons );
										}
								},
								true// 閉じる押しても閉じられないようにする！
						);
				}
		}

		void RequestWeaponSell( DeckSellWeaponSendParam sendParam, List<WeaponModel.Param> weapons )
		{
				// Blocks input while the request is in flight. Each outcome clears the block
				// except a retry, which sends the request again with the block still set.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

				Singleton<NetworkManager>.I.Request<DeckSellWeaponSendParam, DeckSellWeaponModel>( DeckSellWeaponModel.URL, sendParam, delegate ( DeckSellWeaponModel ret ) {
						switch ( ret.Error ) {
						case App.Network.Error.None:
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

								// Server values replace the local gold and stock weapon list, and
								// decks are then refreshed against the new stock.
								Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
								Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
								Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
								Singleton<SoundManager>.I.Play( SoundManager.SE.sell, false );

								string message = string.Empty;
								// One weapon gets a name-based report, and any other count gets
								// the multi-weapon message with the count. From Close the list
								// always holds exactly one weapon.
								if ( weapons.Count == 1 ) {
										string name = weapons[0].name;
										message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_SELL_REPORT ), name, ret.result.sellMoney );
								} else {
										message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_SELL_REPORT_MULTI ), weapons.Count, ret.result.sellMoney );
								}

								Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK,
										message,
										( Dialog.Result s ) => {
												// The count only drops once the report dialog is
												// dismissed.
												PostProcess();
										}, false );
								break;

						// These server rejections show the error and leave the count unchanged.
						case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
						case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
								Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK,
										ret.Error,
										( Dialog.Result s ) => {
												Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

										}
								);
								break;

						default:
								//通信エラーの場合は通知と再送か、致命的エラー処理に飛ばす
								Singleton<UIManager>.I.CommonUI.OpenDialog(
										Dialog.Type.YesNo,
										ret.Error,
										( Dialog.Result s ) => {
												if ( s == Dialog.Result.Yes ) {
														//yesならリトライ
														RequestWeaponSell( sendParam, weapons );
												} else {
														//noなら致命的エラー
														Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
														SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
												}
										}
								);
								break;
						}

				}, string.Empty );
		}

		void PostProcess()
		{
				// Each successful sale removes one item. At zero the tile greys out and the
				// UIButton on both backgrounds is disabled.
				m_DropItemInfo.num--;
				m_LabelNum.text = "x" + m_DropItemInfo.num;

				if ( m_DropItemInfo.num == 0 ) {
						m_LabelNum.color = Color.gray;
						m_Texture.color = Color.gray;
						UIButton uiButton = m_SpriteBG.gameObject.GetComponent<UIButton>();
						uiButton.enabled = false;
						m_SpriteBG.color = Color.gray;
						UIButton uiButtonTimeAttack = m_SpriteTimeAttackBG.gameObject.GetComponent<UIButton>();
						uiButtonTimeAttack.enabled = false;
						m_SpriteTimeAttackBG.color = Color.gray;
				}
		}

		/// <summary>
		/// Calls onComplete straight away, passing control to the rarity check.
		/// </summary>
		void ProcessEquipedWeapon( System.Action onComplete )
		{
				onComplete();
		}
}
