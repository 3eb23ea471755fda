/*
 * Maps a Refer.BlockType to an object that decides how a hit against a blocking enemy sounds and
 * looks, and whether the hit counts as effective. Create is the factory: None returns one shared
 * instance, the listed kinds get subclasses, and any other kind gets a plain BlockType whose
 * methods return None, 0 or false. The fat and extreme subclasses also register damage data
 * parameters on their Monster owner in Setup.
 */
using System;
using UnityEngine;

public class BlockType
{
	protected readonly Refer.BlockType _type;

	public Refer.BlockType Type { get { return _type; } }

	protected readonly Character _owner;

	/// <summary>
	/// Shared by every None result and has no owner.
	/// </summary>
	public static readonly BlockType BlockTypeNone =
		new BlockType(Refer.BlockType.None, null);

	/// <summary>
	/// Protected, so instances come only from Create or from subclasses.
	/// </summary>
	protected BlockType(Refer.BlockType type, Character owner)
	{
		this._type = type;
		this._owner = owner;
	}

	public virtual void Setup(){}

	public virtual SoundManager.SE GetHitSE(DamageData damageData){
		return SoundManager.SE.None;
	}

	public virtual int GetHitEffect(DamageData damageData){
		return 0;
	}

	public virtual int GetBarrierEffect() {
		return 0;
	}

	public virtual bool IsEffective( DamageData damageData )
	{
		return false;
	}

	public static BlockType Create(Refer.BlockType type, Character owner)
	{
		// All five element kinds share one class, which reads the kind back from Type.
		switch ( type )
		{
		case Refer.BlockType.None:
		{
			return BlockTypeNone;
		}
			
		case Refer.BlockType.Perfect:
		{
			return new BlockTypePerfect(owner);
		} 

		case Refer.BlockType.Flame:
		case Refer.BlockType.Water:
		case Refer.BlockType.Thunder:
		case Refer.BlockType.Dark:
		case Refer.BlockType.Light:
		{
			return new BlockTypeElement(type, owner);
		}

		case Refer.BlockType.Fat:
        {
            return new BlockTypeFat(owner);
        }

		case Refer.BlockType.Extreme:
        {
            return new BlockTypeExtreme(owner);
		}

		case Refer.BlockType.SquareRoot:
		{
			return new BlockTypeSquareRoot(owner);
		}
		
		default:
		{
			// An unlisted kind keeps its type and owner but uses the base defaults.
			return new BlockType(type, owner);
		}

		}
	}
}

public class BlockTypeElement : BlockType
{
	public enum ElementEffectiveType
	{
		Excellent,
		Good,
		Normal,
		Bad
	}

	public BlockTypeElement( Refer.BlockType type, Character owner)
		: base(type, owner)
	{
		
	}

	public override SoundManager.SE GetHitSE(DamageData damageData)
	{
		if ( this.IsEffective(damageData) )
		{
			// Each element kind is paired with one fixed large-hit sound; any other kind falls
			// through to the base None.
			switch (Type)
			{
				case Refer.BlockType.Flame:
				{
					return SoundManager.SE.water_hit_large;
				}
				case Refer.BlockType.Water:
				{
					return SoundManager.SE.thunder_hit_large;
				}
				case Refer.BlockType.Thunder:
				{
					return SoundManager.SE.fire_hit_large;
				}
				case Refer.BlockType.Dark:
				{
					return SoundManager.SE.light_hit_large;
				}
				case Refer.BlockType.Light:
				{
					return SoundManager.SE.dark_hit_large;
				}
			}
		}

		return base.GetHitSE(damageData);
	}

	public override int GetHitEffect(DamageData damageData)
	{
		// An effective hit uses effect id 10, and any other hit uses the base 0.
		return IsEffective(damageData) ? 10 : base.GetHitEffect(damageData);
	}

	public override bool IsEffective(DamageData damageData)
	{
		// A hit with no defender is never effective.
		StageObject	defender = damageData.Defencer;
		if ( defender == null )
		{
			return false;
		}

		ElementEffectiveType effective = ElementEffectiveType.Normal;
		// The defender is checked against the attack's element; disadvantage is tested only when
		// advantage does not hold.
		if (defender.IsAdvantagedElement(damageData.Element))
		{
			effective = ElementEffectiveType.Good;
		}
		else if (defender.IsDisAdvantagedElement(damageData.Element))
		{
			effective = ElementEffectiveType.Bad;
		}

		// Good and Excellent count as effective; Normal and Bad do not.
		return effective == ElementEffectiveType.Good || effective == ElementEffectiveType.Excellent;
	}
}

public class BlockTypeFat : BlockType
{
	public const string DamageDataParamMessage = "FatCounter";

	/// <summary>
	/// Null when the owner is not a Monster, and Setup then does nothing.
	/// </summary>
	private Monster _monster;

	public BlockTypeFat( Character owner )
		: base( Refer.BlockType.Fat, owner )
	{
		this._monster = owner as Monster;
	}

	public override bool IsEffective(DamageData damageData)
	{
		// Every weapon attribute except Beat is effective.
		return damageData.AttackerWeaponAttribute != Refer.WeaponAttribute.Beat;
	}

	public override SoundManager.SE GetHitSE(DamageData damageData)
	{
		// As a result, a Beat hit plays fat_damaged and any other hit plays no special sound.
		return this.IsEffective(damageData) 
			? base.GetHitSE(damageData) 
			: SoundManager.SE.fat_damaged;
	}

	public override void Setup()
	{
		if ( this._monster == null )
		{
			return;
		}

		// Registers parameter set 1000 for Beat hits, with the action skill, projectile and long
		// range checks turned off.
		DamageDataParam param = this._monster.SetupDamageDataParam( 1000 );
		param.SetWeaponAttribute	( Refer.WeaponAttribute.Beat );
		param.SetCheckActionSkill( false );
		param.SetCheckProjectileWeapon( false );
		param.SetCheckLongRange( false );
		// This extra check fails while the monster has TimeStop, so the parameter does not apply
		// then.
		param.AddCheckList( ( DamageData _ ) => { return !this._monster.IsStatusActive( Refer.Status.TimeStop ); } );
		param.Message			= DamageDataParamMessage;
	}
}

public class BlockTypeExtreme : BlockType
{
	private const string DamageDataParamMessage = "ExtremeBlock";

	protected readonly Monster _monster;

	public BlockTypeExtreme( Character owner )
		: base( Refer.BlockType.Extreme, owner )
	{
		this._monster = owner as Monster;
	}

	public override SoundManager.SE GetHitSE(DamageData damageData)
	{
		if ( !this.IsEffective( damageData ) )
		{
			return base.GetHitSE( damageData );
		}

		// On an effective hit, a Berserker weapon gets its own sound before the weapon attribute
		// is considered.
		Character attacker = damageData.Attacker as Character;
		if ( attacker != null && attacker.EquipWeapon != null )
		{
			switch ( attacker.EquipWeapon.type )
			{
			case Refer.WeaponType.Berserker:
				return SoundManager.SE.berserker_hit_large;
			}
		}

		switch ( damageData.AttackerWeaponAttribute )
		{
		case Refer.WeaponAttribute.Slash:
			return SoundManager.SE.sword_hit_large;
		case Refer.WeaponAttribute.Stab:
			return SoundManager.SE.lance_hit_large;
		case Refer.WeaponAttribute.Beat:
			return SoundManager.SE.hammer_hit_large;
		case Refer.WeaponAttribute.Magic:
			return SoundManager.SE.magic_hit_large;
		default:
			return SoundManager.SE.damage;
		}
	}

	public override void Setup()
	{
		// Casts 0 through 4 to Refer.WeaponAttribute and registers one parameter set per
		// attribute.
		for ( int i = 0; i < 5; i++ )
		{
			Refer.WeaponAttribute weaponAttribute = (Refer.WeaponAttribute)i;
			int guard = this._monster.GetGuardValue( weaponAttribute );

			// A guard of 20 gets set 1001 with the ExtremeBlock message; a guard of 21 gets set
			// 1002 with the barrier key name.
			if ( guard <= 20 )
			{
				DamageDataParam param1001 = this._monster.SetupDamageDataParam( 1001 );
				param1001.SetWeaponAttribute	( weaponAttribute );
				param1001.SetCheckActionSkill	( false );
				param1001.Message = DamageDataParamMessage;
				continue;
			}

			DamageDataParam param1002 = this._monster.SetupDamageDataParam( 1002 );
			param1002.SetWeaponAttribute	( weaponAttribute );
			param1002.SetCheckActionSkill	( false );
			param1002.Message = Monster.DamageDataParamKey.ExtremeBlockBarrier.ToString();
		}
	}

	public override bool IsEffective(DamageData damageData)
	{
		// Uses the same guard test of 20 or less as Setup: a guard of 20 is effective and 21 is
		// not.
		return this._monster.GetGuardValue( damageData.AttackerWeaponAttribute ) <= 20;
	}
}

public class BlockTypePerfect : BlockType
{
	public BlockTypePerfect(Character owner)
		: base(Refer.BlockType.Perfect, owner)
	{

	}

	public override SoundManager.SE GetHitSE(DamageData damageData)
	{
		// Always this sound, whatever the hit.
		return SoundManager.SE.parfect_damaged;
	}
}

public class BlockTypeSquareRoot : BlockType
{
	Monster _monster;
	public BlockTypeSquareRoot(Character owner)
		: base(Refer.BlockType.SquareRoot, owner)
	{
		this._monster = owner as Monster;
	}

	public override SoundManager.SE GetHitSE(DamageData damageData)
	{
		return SoundManager.SE.sqrt_damaged;
	}

	public override int GetBarrierEffect()
	{
		// Without a Monster owner this falls back to the base value of 0.
		if ( this._monster != null )
		{
			return this._monster.GetSqrtBarrierEffectId();
		}
		return base.GetBarrierEffect();
	}
}
