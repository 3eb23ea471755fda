/*
 * A hit-count parameter buff that also swaps a player's weapon meshes for child objects named in
 * changeWeaponName. Setup records the original models and appearance, resets the appearance to
 * default, and switches to the alternate models. PreDestroy switches back. Both directions rebuild
 * the weapon's renderer lists and keep the earlier visibility, so a hidden weapon stays hidden.
 */
using UnityEngine;

public class CharacterStatusWeaponModelChangeParamUp : CharacterStatusHitCountParamUp
{
	// 武器モデルの添字（model / model2）
	private enum WeaponObject
	{
		/// <summary>
		/// MAIN and SUB index model/model2. MAX (2) is the loop bound and matches the sizes of the
		/// arrays and of changeWeaponName.
		/// </summary>
		MAIN,
		SUB,
		MAX
	}

	private WeaponAppearance	m_defaultAppearance;
	private GameObject[]		m_defaultWeapon		= new GameObject[2];
	private GameObject[]		m_changedWeapon		= new GameObject[2];

	public static string[]		changeWeaponName =
	{
		"OptionWeapon",
		"OptionWeapon2"
	};

	public CharacterStatusWeaponModelChangeParamUp() : base() { }

	protected override int GetStatusId()
	{
		return (int)Refer.Status.WeaponModelChangeParamUp;
	}

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		base.Setup( owner, hit );

		// ウェポンモデルの取得とセット
		m_defaultWeapon[0] = owner.EquipWeapon.model;
		m_defaultWeapon[1] = owner.EquipWeapon.model2;
		// Saved before the swap so PreDestroy can put back the exact appearance object.
		m_defaultAppearance = owner.EquipWeapon.WeaponAppearance;

		owner.EquipWeapon.ChangeAppearance( WeaponAppearance.AppearanceIndex.DEFAULT );
		
		SwitchWeaponModel( true );
	
	}

	private void SwitchWeaponModel( bool isChange )
	{
		// プレイヤー以外では武器の見た目が変化しない.
		Player p = owner as Player;
		// Non-players and players without a weapon are skipped, in both directions.
		if( p == null || p.EquipWeapon == null )
		{
			return;
		}

		// A weapon with extendData is left alone for both the change and the restore.
		if( p.unit != null &&
			p.unit.Weapon != null &&
			p.unit.Weapon.extendData != null )
		{
			// エクステンドモードは装備変更不可
			return;
		}

		Weapon weapon = p.EquipWeapon;

		// 武器変更処理
		for ( int i=0; i<(int)WeaponObject.MAX; ++i ){
			Transform t = owner.SearchTransform( changeWeaponName[i], true );
			if( t != null )
			{
				// If a named child isn't found, the earlier entry in m_changedWeapon is kept.
				m_changedWeapon[i] = t.gameObject;
				m_changedWeapon[i].SetActive( isChange );
			}

			GameObject defaultWeapon = m_defaultWeapon[i];
			if( defaultWeapon != null )
			{
				// Default and alternate models are toggled opposite each other, so only one set is
				// active.
				defaultWeapon.SetActive( !isChange );
			}
		}



		if( isChange == true )
		{
			weapon.model = m_changedWeapon[(int)WeaponObject.MAIN];
			weapon.model2 = m_changedWeapon[(int)WeaponObject.SUB];

			// 武器外見パラメータ生成
			WeaponAppearance appearance = new WeaponAppearance();
			// A new appearance is built from the alternate models, since the saved one describes
			// the originals.
			appearance.Setup( weapon );
			weapon.WeaponAppearance = appearance;
		}
		else
		{
			weapon.model = m_defaultWeapon[(int)WeaponObject.MAIN];
			weapon.model2 = m_defaultWeapon[(int)WeaponObject.SUB];
			weapon.WeaponAppearance = m_defaultAppearance;
		}

		// 表示状態変更
		bool enable1 = false;
		// Visibility is read from the first renderer of each list before SetRenderer rebuilds the
		// lists. An empty list counts as hidden.
		if( Util.Size( weapon.renderers ) > 0 )
		{
			enable1 = weapon.renderers[ 0 ].enabled;
		}
		
		bool enable2 = false;
		if( Util.Size( weapon.renderers2 ) > 0 )
		{
			enable2 = weapon.renderers2[ 0 ].enabled;
		}
		
		weapon.SetRenderer( weapon.model, weapon.renderers );
		weapon.SetRenderer( weapon.model2, weapon.renderers2 );
		
		// モデルが見えない状態だったら見えない状態を引き継いでおく.
		for ( int i=0; i<Util.Size( weapon.renderers ); ++i )
		{
			Renderer renderer = weapon.renderers[ i ];
			if( renderer != null )
			{
				// Applies the saved visibility to every rebuilt renderer.
				renderer.enabled = enable1;
			}
		}
		for ( int i=0; i<Util.Size( weapon.renderers2 ); ++i )
		{
			Renderer renderer = weapon.renderers2[ i ];
			if( renderer != null )
			{
				renderer.enabled = enable2;
			}
		}
	}

	public override void PreDestroy()
	{
		// 元の武器モデルに戻す
		SwitchWeaponModel( false );
		
		base.PreDestroy();
	}
}
