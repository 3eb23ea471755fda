/*
 * Builds animation and action clip names from packed numbers, reads those numbers back from clip
 * names, and plays Unity Animation clips by name. GetId packs a base number, a motion type times
 * 1000000 and a weapon number times 10000 into one integer. That integer is formatted as eight
 * digits after "anm_" and followed by a suffix chosen by CardModel.Param for the weapon and scene.
 * GetMotionNo parses the number back from such a name so the attack checks can decode its fields.
 * The play helpers do nothing when the Animation is null or has no clip of that name.
 */
using UnityEngine;
using System;

/// <summary>
/// モーションクラス
/// </summary>
public partial class Motion
{
	public const int MotionTypeNumericalPositionNo = 1000000;
	public const int WeaponNumericalPositionNo = 10000;


	/// <summary>
	/// クロスフェード
	/// </summary>
	public static void CrossFade(Animation animation, string name, float fadeLength = -1.0f)
	{
		if (null == animation)
		{
			return;
		}

		if (null == animation.GetClip(name))
		{
			return;
		}

		if (Motion.IsPlaying(animation, name))
		{
			// A fadeLength of zero or less, including the default -1, uses Unity's own default
			// fade length.
			if (0.0f < fadeLength)
			{
				animation.CrossFade(name, fadeLength);
			}
			else
			{
				animation.CrossFade(name);
			}
		}
		else
		{
			// If the clip is stopped or has run to its end, the object is posed on the clip's
			// first frame and the clip is restarted, so nothing blends from a stale pose.
			Motion.ResetAnimation(animation, name);
		}
	}

	/// <summary>
	/// アニメーションをリセットする
	/// </summary>
	public static void ResetAnimation(Animation animation, string name)
	{
		if (null == animation)
		{
			return;
		}

		if (null == animation.GetClip(name))
		{
			return;
		}

		animation.gameObject.SampleAnimation(animation.GetClip(name), 0.0f);
		animation.Play(name);
	}


	public static void Play(Animation animation, string name)
	{
		if (null == animation)
		{
			return;
		}

		if (null == animation.GetClip(name))
		{
			return;
		}

		animation.Play(name);
	}


	/// <summary>
	/// エクステンドアクション名のゲット
	/// </summary>
	public static string GetExtendActionName(int extendId)
	{
		// The "00000000" format pads to at least eight digits without truncating: extendId 123
		// gives "act_00000123".
		return "act_" + extendId.ToString("00000000");
	}


	/// <summary>
	/// エクステンドアクション名のゲット
	/// </summary>
	public static string GetExtendActionNameByCommon(int extendId, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		var weaponTypeEnum = (Refer.WeaponType)weaponType;
		string extension = CardModel.Param.GetActionCommonExtension(weaponTypeEnum, scene);
		return GetExtendActionName(extendId) + extension;
	}

	/// <summary>
	/// エクステンドアクション名のゲット
	/// </summary>
	public static string GetExtendActionNameByType(int extendId, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		var weaponTypeEnum = (Refer.WeaponType)weaponType;
		string extension = CardModel.Param.GetActionTypeExtension(weaponTypeEnum, scene);
		return GetExtendActionName(extendId) + extension;
	}


	/// <summary>
	/// IDのゲット
	/// </summary>
	public static int GetId(int animationBaseNo, int motionType, int weaponNo)
	{
		// Example: base 5, motion type 2, weapon 3 gives 5 + 2000000 + 30000 = 2030005. The fields
		// stay apart only while base is below 10000 and the weapon number below 100.
		return animationBaseNo + (motionType * Motion.MotionTypeNumericalPositionNo) + (weaponNo * Motion.WeaponNumericalPositionNo);
	}

	/// <summary>
	/// アニメーション名のゲット
	/// </summary>
	public static string GetAnimationNameByCommon(int animationBaseNo, int motionType, int weaponNo, CardModel.Param.JobStyleScene scene)
	{
		var weaponTypeEnum = (Refer.WeaponType)weaponNo;
		string extension = CardModel.Param.GetAnimationCommonExtension(weaponTypeEnum, scene);
		// Weapon 0 is packed into the ID here, so the weapon changes only the suffix, while
		// GetAnimationNameByType packs it into the number.
		return "anm_" + Motion.GetId(animationBaseNo, motionType, 0).ToString("00000000") + extension;
	}

	/// <summary>
	/// アニメーション名のゲット
	/// </summary>
	public static string GetAnimationNameByType(int animationBaseNo, int motionType, int weaponNo, int weaponSubNo, CardModel.Param.JobStyleScene scene)
	{
		var weaponTypeEnum = (Refer.WeaponType)weaponNo;
		string extension = CardModel.Param.GetAnimationTypeExtension(weaponTypeEnum, scene);
		return "anm_" + Motion.GetId(animationBaseNo, motionType, weaponNo).ToString("00000000") + extension;
	}

	public static bool IsAnimationPlaying(Animation animation, string current)
	{
		if (null == animation)
			return false;

		// Unlike IsPlaying, this relies only on Unity's flag and does not test whether the clip
		// time has reached its length.
		return animation.IsPlaying(current);
	}

	/// <summary>
	/// 指定アニメーションが再生中かどうか
	/// </summary>
	public static bool IsPlaying(Animation animation, string current)
	{
		if (null == animation)
			return false;

		if (string.IsNullOrEmpty(current))
		{
			return false;
		}

		// The indexer gives null for a name with no state, which is handled just below.
		UnityEngine.AnimationState animationState = animation[current];
		if (null == animationState)
		{
			return false;
		}

		// 再生しているアニメーションが終わっている場合
		if (animationState.length <= animationState.time)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 剣バッシュ以外のスペシャル攻撃のモーションであるか
	/// </summary>
	public static bool IsExcludeSpecialAttackMotion(string animName)
	{
		int motionNo = Motion.GetMotionNo(animName);
		return Motion.IsExcludeSpecialAttackMotion(motionNo);
	}

	/// <summary>
	/// 剣バッシュ以外のスペシャル攻撃のモーションであるか
	/// </summary>
	private static bool IsExcludeSpecialAttackMotion(int motionNo)
	{
		// The weapon is the digits from the ten-thousands place below the millions, and the motion
		// type is the last three digits: 2030195 gives weapon 3 and type 195.
		int weaponNo = motionNo % MotionTypeNumericalPositionNo / WeaponNumericalPositionNo;
		int motionType = motionNo % 1000;
		Refer.WeaponType weaponType = (Refer.WeaponType)weaponNo;
		switch (weaponType)
		{
		case Refer.WeaponType.Axe:
			// Only the Axe weapon type has such motions, with types 190 through 199; every other
			// weapon returns false.
			return 190 <= motionType && motionType < 200;
		default:
			return false;
		}
	}

	/// <summary>
	/// 通常攻撃のモーションであるか
	/// </summary>
	public static bool IsNormalAttackMotion(string animName)
	{
		int motionNo = Motion.GetMotionNo(animName);
		return Motion.IsNormalAttackMotion(motionNo);
	}


	/// <summary>
	/// 通常攻撃のモーションであるか
	/// </summary>
	private static bool IsNormalAttackMotion(int motionNo)
	{
		// Reads the hundreds and thousands digits: 2030105 / 100 = 20301, and 20301 % 100 = 1, so
		// it counts as a normal attack.
		return (motionNo / 100 % 100) == 1;
	}

	/// <summary>
	/// 再生中のアニメーション名からモーション番号を取り出す
	/// </summary>
	private static int GetMotionNo(string animName)
	{
		int motionNo = 0;
		// Only the part after the first underscore is parsed: "anm_02030105_x" gives 2030105. A
		// name without an underscore, or with a non-numeric part, yields 0 because TryParse writes
		// 0 on failure.
		string[] splitArray = animName.Split('_');
		if (splitArray.Length < 2)
		{
			return motionNo;
		}

		string sMotionNo = splitArray[1];
		int.TryParse(sMotionNo, out motionNo);

		return motionNo;
	}
}
