/*
 * Static helpers for characters: decoding digit fields from model ids, pulling positions back onto
 * stage geometry with horizontal raycasts, choosing an attack target's point and radius, mapping
 * weapon types to bone names, looking up attack hit data, and swapping outline shaders.
 * CorrectPosition repeats GetValidStagePosition until the point stops moving. Both attack
 * calculations use FindValidExtWeakPointInfoIndex, so they pick the same supplementary hit point.
 * The shader path runs CheckShader, then HasLegacyShader on shared materials, then ReloadShader on
 * instance materials, and both raycasts here use STAGE_LAYER_MASK.
 */
using UnityEngine;
using System.Collections.Generic;

public static partial class CharacterUtility
{
	// 無効な補助当たり判定指定。
	private const int INVALID_EXT_WEAK_POINT_INFO_INDEX = -1;

	// 武器位置のボーン名。
	private const string WEAPON_POS_R = "WepPos_R";
	private const string WEAPON_POS_L = "WepPos_L";
	private const string WEAPON_POS_F = "WepPos_F";

	// ステージ座標判定で有効なレイヤーマスク。
	private static readonly LayerMask STAGE_LAYER_MASK =
		 ( 1 << LayerMask.NameToLayer("Stage"))
		|( 1 << LayerMask.NameToLayer("StageAction"))
		|( 1 << LayerMask.NameToLayer("StageObject"))
		|( 1 << LayerMask.NameToLayer("BreakableStageObject"))
		|( 1 << LayerMask.NameToLayer("StageCharaHit"))
		|( 1 << LayerMask.NameToLayer("HitStageOnly"));
	
	
	public static int GetMotionType(int modelId)
	{
		// Takes the eighth digit from the right: 123456789 / 10000000 = 12, and 12 % 10 = 2.
		return (modelId / 10000000) % 10;
	}

	public static Refer.WeaponType GetWeaponType(int modelId)
	{
		// Takes the two digits above the lowest five: 123456789 / 100000 = 1234, and 1234 % 100 =
		// 34, cast to the enum without a range check.
		return (Refer.WeaponType)((modelId / 100000) % 100);
	}
	
	//	足元チェックして正しい座標を返す
	public static Vector3 GetValidStagePosition(Vector3 myPos, Vector3 basePos, float radius = 0.0f)
	{
		Vector3 dir = myPos - basePos;
		// Flattening makes the test horizontal, so height differences between the points are
		// ignored; the ray still starts at basePos's height.
		dir.y = 0;
		Ray ray = new Ray(basePos, dir);
		RaycastHit hit = new RaycastHit();
		// The extra radius lets a wall just beyond myPos still count, since the character's body
		// would reach it.
		if (Physics.Raycast(ray, out hit, dir.magnitude + radius, STAGE_LAYER_MASK))
		{
			Vector3 offset = hit.normal;
			offset.y = 0.0f;
			// Pushes the result off the wall along its horizontal normal by twice the radius, e.g.
			// radius 0.5 gives a point 1.0 in front of the hit.
			Vector3 pos = hit.point + (offset * radius * 2.0f);
			
			// Keeps the returned height at zero or above.
			if (pos.y < 0.0f)
			{
				pos.y = 0.0f;
			}
			
			return pos;
		}
		
		return myPos;
	}

	/// <summary>
	/// 曲がった床にも対応した位置修正メソッド
	/// GetValidStagePositionだけでは傾いた先の床と判定できなくなる
	/// </summary>
	public static Vector3 CorrectPosition(Vector3 myPos, Vector3 basePos, Character target)
	{
		Vector3 result = myPos;

		// A zero basePos turns correction off and returns myPos untouched.
		if (basePos != Vector3.zero)
		{
			// At most three passes; each pass casts from basePos to the last corrected point, so a
			// push-out from one wall is checked against the next surface.
			for (int ii = 2; ii >= 0; ii--)
			{
				Vector3 temp = GetValidStagePosition(result, basePos, target.GetRadius());
				// Unity's approximate Vector3 equality ends the loop once a pass leaves the point
				// in place.
				if (result != temp)
				{
					result = temp;
				}
				else
				{
					// 変化がなければ終了
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// 有効な補助当たり判定の添字を探す。
	/// </summary>
	private static int FindValidExtWeakPointInfoIndex(List<Character.ExtWeakPointInfo> list)
	{
		// リスト非設定時。
		if (list == null)
		{
			return INVALID_EXT_WEAK_POINT_INFO_INDEX;
		}

		// 有効なインデックスを探す。
		for (int ii = 0; ii < list.Count; ii++)
		{
			// Entries without a transform are skipped; the first one with a transform wins, so
			// list order sets priority.
			if (list[ii].transform != null)
			{
				return ii;
			}
		}

		return INVALID_EXT_WEAK_POINT_INFO_INDEX;
	}
	
	/// <summary>
	/// 攻撃判定の座標を計算。
	/// （キャラクターの補助当たり判定を考慮する）
	/// </summary>
	public static Vector3 CalcAttackCollisionPoint(StageObject target, StageObject attacker)
	{
		// ターゲットがキャラクター時は補助当たり判定を考慮する。
		Character chara = target as Character;
		// Only characters have supplementary hit points; other stage objects go straight to the
		// weak-point fallback.
		if (chara != null)
		{
			// 補助当たり判定参照。
			List<Character.ExtWeakPointInfo> list = chara.GetExtWeakPointsTransform(attacker);
			
			// 有効な添字を探す。
			int index = FindValidExtWeakPointInfoIndex(list);

			// 有効な添字が見つかったら、その座標。
			if (index != INVALID_EXT_WEAK_POINT_INFO_INDEX)
			{
				return list[index].transform.position;
			}
		}
		
		// 弱点Tが設定されていたらその座標。
		Transform tr = target.GetWeakPointTransform(attacker);
		// A weak point equal to the object's own transform counts as unset and falls through to
		// the collision centre.
		if (tr != target.myTransform)
		{
			return tr.position;
		}
		
		// 絶対中心点が設定されていたらその座標。
		return target.GetCollisionCenterPosition();
	}

	/// <summary>
	/// 攻撃判定の半径を計算。
	/// （キャラクターの補助当たり判定を考慮する）
	/// </summary>
	public static float CalcAttackTargetRadius(StageObject target, StageObject attacker)
	{
		// ターゲットがキャラクター時は補助当たり判定を考慮する。
		Character chara = target as Character;
		if (chara != null)
		{
			// 補助当たり判定参照。
			List<Character.ExtWeakPointInfo> list = chara.GetExtWeakPointsTransform(attacker);
			
			// 有効な添字を探す。
			int index = FindValidExtWeakPointInfoIndex(list);

			// 有効な添字が見つかったら、その半径。
			if (index != INVALID_EXT_WEAK_POINT_INFO_INDEX)
			{
				return list[index].radius;
			}
		}

		// Unlike the position calculation, there is no weak-point step here; without a
		// supplementary hit point the target's own radius is used.
		return target.GetRadius();
	}

	/// <summary>
	/// 指定した武器種別のボーン名を取得。
	/// </summary>
	/// <param name="type">武器種類</param>
	/// <param name="isSub">サブ武器か</param>
	/// <returns>ボーン名</returns>
	public static string GetWeaponParentName(Refer.WeaponType type, bool isSub = false)
	{
		// Types not listed below yield an empty string.
		string parentName = string.Empty;
		switch (type) {
		case Refer.WeaponType.Sword:
		case Refer.WeaponType.Axe:
		case Refer.WeaponType.Spear:
		case Refer.WeaponType.Rod:
		case Refer.WeaponType.RiderLance:
		case Refer.WeaponType.Berserker:
			parentName = WEAPON_POS_R;
			break;
		case Refer.WeaponType.Bow:
		case Refer.WeaponType.RuneSaber:
			parentName = WEAPON_POS_L;
			break;
		case Refer.WeaponType.Glove:
		case Refer.WeaponType.DoubleSword:
			// Only these two types read isSub: the sub weapon goes to the left bone and the main
			// weapon to the right.
			if (isSub) {
				parentName = WEAPON_POS_L;
			} else {
				parentName = WEAPON_POS_R;
			}
			break;
		case Refer.WeaponType.Orb:
			parentName = WEAPON_POS_F;
			break;
		}
		return parentName;
	}

    public static bool RaycastStageLayer(Vector3 pos1, Vector3 pos2, float radius = 0.0f)
    {
        Vector3 dir = pos2 - pos1;
        dir.y = 0;

        // True when any stage-layer collider lies on the horizontal line from pos1 toward pos2,
        // extended by radius.
        return Physics.Raycast(pos1, dir, dir.magnitude + radius, STAGE_LAYER_MASK);
    }

	/// <summary>
	/// ステータスが良好状態か
	/// - StatusTable.IsRule
	/// - StatusTable.IsDebuff
	/// - CharacterStatus.IsBad
	/// を否定した条件
	/// </summary>
	/// <param name="status"></param>
	/// <returns></returns>
	public static bool IsGoodStatus(CharacterStatus status)
	{
		// Good means status converts to true and none of the bad, rule or debuff checks holds.
		return status && !(status.IsBad() || status.IsRule() || status.IsDebuff());
	}

	/// <summary>
	/// chara から target へのベクトルの反対方向をキャラが向いているか
	/// </summary>
	public static bool IsBack( this StageObject chara, StageObject target)
	{
		if( chara == null || chara.myTransform == null || target == null || target.myTransform == null){
			return false;
		}
		Vector3 forward = target.myTransform.forward;
		Vector3 dirVec = chara.myTransform.position - target.myTransform.position;
		// Angle between target's facing and the direction from target to chara, from 0 to 180
		// degrees.
		float angle = Vector3.Angle(forward, dirVec);

		// True only past 120 degrees, so chara must be behind target: directly behind gives 180
		// and true, straight to the side gives 90 and false.
		return 120f < Mathf.Abs(angle);
	}

	public static EffectController PlayEffectSimple(this Character chara, int effectId)
	{
		// Returns null without creating anything when the character, its status transform, a
		// positive id or the effect manager is missing.
		if( chara == null || chara.statusTransform == null || effectId <= 0 || !Singleton<EffectManager>.IsValid()){
			return null;
		}
		
		Transform				parent		= chara.statusTransform;
		EffectController		controller = Singleton<EffectManager>.I.Create( effectId, parent);
		
		if( controller != null){
			// Places the effect at the status transform's origin at unit scale, with
			// isDependRotation cleared.
			controller.Parent = parent;
			controller.LocalPosition = Vector3.zero;
			controller.LocalScale = Vector3.one;
			controller.isDependRotation = false;
		}
		
		return controller;
	}

	/// <summary>
	/// スキルIDと攻撃判定No.からアタックデータを返す
	/// </summary>
	/// <param name="skillId">スキルID</param>
	/// <param name="orderNo">攻撃判定No</param>
	/// <returns>アタックデータ</returns>
	public static AttackTable.HitData GetHitData(int skillId, int orderNo)
	{
		if (orderNo < 0 || skillId < 0)
		{
			return null;
		}
		
		AttackTable.Data hitTableData = null;
		ActionSkillTable.Data actTableData = null;
		// Chain: skill entry, its first attack id only, that attack's hit list, then the
		// orderNo-th hit; any missing link gives null.
		if (ActionSkillTable.Datas.TryGetValue(skillId, out actTableData)
			 && actTableData != null
			 && !Util.Empty(actTableData.attackIds)
			 && AttackTable.Datas.TryGetValue(actTableData.attackIds[0], out hitTableData)
			 && hitTableData != null
			 && !Util.Empty(hitTableData.hitDatas)
			 && Util.Size(hitTableData.hitDatas) > orderNo)
		{
			// E.g. two hit entries accept orderNo 0 and 1; orderNo 2 fails the size check above.
			return hitTableData.hitDatas[orderNo];
		}
		return null;
	}

	public static void CheckShader( GameObject gameObject)
	{
		// Passing true includes inactive children, so disabled renderers are checked too.
		Renderer[]	renderers = (gameObject) ? gameObject.GetComponentsInChildren<Renderer>(true) : null;

		for (int i = 0, push = Util.Size(renderers); i < push; i++)
		{
			CheckShader(renderers[i]);
		}
	}

	public static void CheckShader(Renderer renderer)
	{
		if (HasLegacyShader(renderer))
		{
			ReloadShader(renderer);
		}
	}

	public static bool HasLegacyShader(Renderer renderer)
	{
		bool		hasLegacyShader = false;
		Material[]	materials = null;
		
		// Reads sharedMaterials so the check creates no material instances.
		if ((renderer == null) || (materials = renderer.sharedMaterials) == null)
		{
			return hasLegacyShader;
		}
		
		for (int j = 0, push = Util.Size(materials); j < push; j++)
		{
			Material material = materials[j];
			
			if ((material == null) || (material.shader == null) || (material.shader.name == null))
			{
				continue;
			}
			
			// An outline material counts as legacy only when it lacks the _StencilID property; one
			// such material is enough.
			if (material.shader.name.StartsWith("Custom/Outlined/") || (material.HasProperty("_OutlineColor")) || (material.HasProperty("_Outline")))
			{
				
				if (!(material.HasProperty("_StencilID")))
				{
					hasLegacyShader = true;
					break;
				}
			}
		}
		
		return hasLegacyShader;
	}
	
	public static void ReloadShader(Renderer renderer)
	{
		Material[] materials = null;
		
		// renderer.materials gives this renderer its own material instances, so the swap leaves
		// the shared assets alone.
		if ((renderer == null) || (materials = renderer.materials) == null)
		{
			return;
		}
		
		for (int j = 0, push = Util.Size(materials); j < push; j++)
		{
			Shader shader = null;
			Material material = materials[j];
			
			if ((material == null) || (material.shader == null) || (material.shader.name == null))
			{
				continue;
			}
			
			// Looks the shader up again by its current name and reassigns it; a name that can't be
			// found leaves that material as it was.
			if ((shader = Shader.Find(material.shader.name)) == null)
			{
				continue;
			}
			
			material.shader = shader;
		}
	}
}
