/*
 * Shows a whole equipment set at once: the weapon, one accessory per root wired in the prefab, and
 * the ex-board block, all with their buttons disabled. Initialize builds the components and
 * Refresh fills them from a SetDataModel. The two flags set beforehand change how Refresh treats
 * accessory open status and ex-board slots.
 */
using UnityEngine;

namespace EquipmentSet {
	public class TotalContentView : ContentViewBase {
		[SerializeField] private Transform m_weaponRoot;
		[SerializeField] private Transform[] m_accessoryRoots;
		[SerializeField] private Transform m_exBoardsRoot;

		private WeaponViewComponent m_weapon;
		private AccessoryViewComponent[] m_accessories;
		private ExBoardViewComponent m_exBoard;

		private bool m_isExBoardForceOpen = false;
		private bool m_isIgnoreAccessoryOpenStatus = false;

		public static TotalContentView Create( Transform parent ) {
			return UI_Util.CreateUI<TotalContentView>(	parent,
														Defines.GetUIPrefabPath( "TotalContentView" ) );
		}

		public void SetExBoardForceOpen( bool isForceOpen ) {
			m_isExBoardForceOpen = isForceOpen;
		}

		public void SetIgnoreAccessoryOpenStatus( bool isEnabled ) {
			m_isIgnoreAccessoryOpenStatus = isEnabled;
		}

		/// <summary>
		/// Must run before Refresh or RefreshTextures, which use the components it creates.
		/// </summary>
		public override void Initialize( SetDataModel data ) {
			m_weapon = WeaponViewComponent.Create( m_weaponRoot );
			m_weapon.Initialize( null );
			m_weapon.SetButtonEnabled( false, false );

			int accessoryNum = Util.Size( m_accessoryRoots );
			m_accessories = new AccessoryViewComponent[accessoryNum];
			for ( int i = 0; i < accessoryNum; ++i ) {
				var comp = AccessoryViewComponent.Create( m_accessoryRoots[i] );
				comp.Initialize( null );
				m_accessories[i] = comp;
				m_accessories[i].SetButtonEnabled( false, true );
			}

			m_exBoard = ExBoardViewComponent.Create( m_exBoardsRoot );
			m_exBoard.SetButtonsDisabledColor( Color.white );
			m_exBoard.SetButtonsEnabled( false );
			m_exBoard.SetExBoardReleased( true );
		}

		public override void Refresh( SetDataModel setData ) {
			m_weapon.Refresh( setData.Weapon );

			// Components are indexed by roots, so setData must hold at least as many accessories
			// as there are roots.
			int accessoryNum = Util.Size( m_accessories );
			for ( int i = 0; i < accessoryNum; ++i ) {
				m_accessories[i].Refresh( 	setData.AccessorySet.accessories[i],
											m_isIgnoreAccessoryOpenStatus );
			}

			m_exBoard.Refresh( setData.ExBoardSet, m_isExBoardForceOpen );
		}

		/// <summary>
		/// Reloads only the weapon and accessory textures; the ex-board component is not touched.
		/// </summary>
		public override void RefreshTextures() {
			m_weapon.RefreshTexture();

			int accessoryNum = Util.Size( m_accessories );
			for ( int i = 0; i < accessoryNum; ++i ) {
				m_accessories[i].RefreshTexture();
			}		
		}
	}
}
