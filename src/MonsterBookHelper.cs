/*
 * Builds monster-book content: it converts quest monster records into MonsterInfo, instantiates a
 * viewable model for a monster and its parts with a looping animation, and derives the weak,
 * resistant and absorbing attack and element lists plus the race and ailment text shown for it.
 * Model creation calls CreateWeaponModel and CreateCardModel first, because CreateMonster and
 * GetMonsterAssetsPath take their results, and then branches on whether the monster id is human.
 * The UI helpers create components from assets and destroy them. Each Network method wraps one
 * server request: it blocks input with the common UI's frontal collider until the reply arrives,
 * then retries or moves to the fatal scene on error.
 */
using System;
using System.Collections.Generic;
using static MonsterBook;
using MonsterBookExtension;
using UnityEngine;

public static class MonsterBookHelper
{
	public static class Monster
	{
		/// <summary>
		/// Base uniform scale per size class. Human models always use entry 0, and other monsters
		/// use the entry at MonsterInfo.GetSize(), so that value must stay within these six
		/// entries; the per-monster scale is multiplied on top afterwards.
		/// </summary>
		private static float[] _MonsterBaseScale = new float[]{ 0.52f, 0.208f, 0.156f, 1.0f, 1.0f, 1.0f };

		/// <summary>
		/// A weaponId of 0 means the monster has no weapon of its own, so the default weapon for
		/// its weaponClass is used; any other id yields a fresh Param that carries only that id.
		/// </summary>
		public static WeaponModel.Param CreateWeaponModel(MonsterInfo monsterInfo)
		{
			WeaponModel.Param param;
			if(monsterInfo.weaponId == 0)
			{
				// 基本武器を使用
				param = WeaponModel.GetDefaultWeapon((Refer.WeaponType)monsterInfo.weaponClass);
				param.weaponId = param.weaponId;
			}
			else
			{
				param = new WeaponModel.Param();
				param.weaponId = monsterInfo.weaponId;
			}
			return param;
		}

		/// <summary>
		/// Copies the model, style and weapon fields straight from monsterInfo; only motionType is
		/// derived, looked up from the model id rather than stored on the monster.
		/// </summary>
		public static CardModel.Param CreateCardModel(MonsterInfo monsterInfo)
		{
			CardModel.Param param = new CardModel.Param();
			param.cardId = monsterInfo.modelId;
			param.styleId = monsterInfo.styleId;
			param.weaponClass = monsterInfo.weaponClass;
			param.weaponSubId = monsterInfo.weaponSubId;
			param.motionSubType = monsterInfo.motionSubType;
			param.motionType = CharacterUtility.GetMotionType(monsterInfo.modelId);
			return param;
		}

		/// <summary>
		/// For humans, lists the body model, the weapon model (plus its second model for
		/// DoubleSword) and the weapon-dependent animation. For other monsters, lists the body's
		/// and then each part's model and animation.
		/// </summary>
		public static List<string> GetMonsterAssetsPath(MonsterInfo monsterInfo, CardModel.Param cardParam, WeaponModel.Param weaponParam)
		{
			List<string> resultList = new List<string>();
			if(MonsterUtility.IsHuman(monsterInfo.id))
			{
				resultList.Add(MonsterBookHelper.Monster.GetHumanModelAssetPath(monsterInfo));
				resultList.Add(weaponParam.GetModelPath());
				if(weaponParam.WeaponType == Refer.WeaponType.DoubleSword)
				{
					resultList.Add(weaponParam.GetModelPath(true));
				}
				resultList.Add(MonsterBookHelper.Monster.GetHumanAnimationAssetPath((int)cardParam.motionType, (Refer.WeaponType)cardParam.weaponClass, cardParam.weaponSubId));
			}
			else
			{
				resultList.Add(MonsterBookHelper.Monster.GetModelAssetPath(monsterInfo));
				resultList.Add(MonsterBookHelper.Monster.GetAnimationAssetPath(monsterInfo));
				// Each part adds its model path and then its animation path, in the same order in
				// which CreateMonster instantiates and animates the parts.
				for(int index = 0, size = Util.Size(monsterInfo.partsList); index < size; ++index)
				{
					resultList.Add(MonsterBookHelper.Monster.GetModelAssetPath(monsterInfo.partsList[index]));
					resultList.Add(MonsterBookHelper.Monster.GetAnimationAssetPath(monsterInfo.partsList[index]));
				}
			}
			// GetAnimationAssetPath returns null for monsters that play no animation, so empty
			// entries are dropped rather than handed on as paths.
			resultList.RemoveAll(string.IsNullOrEmpty);
			return resultList;
		}

		/// <summary>
		/// The human branch equips a weapon and plays a motion chosen by motion type and weapon.
		/// The other branch attaches each part model to a joint of the body and animates the body
		/// and its parts separately; both branches then share the final scaling, layer and shader
		/// steps.
		/// </summary>
		public static GameObject CreateMonster(MonsterInfo monsterInfo, CardModel.Param cardParam, WeaponModel.Param weaponParam)
		{
			GameObject root;
			if(MonsterUtility.IsHuman(monsterInfo.id))
			{
				string modelAssetPath = MonsterBookHelper.Monster.GetHumanModelAssetPath(monsterInfo);
				root = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(modelAssetPath)) as GameObject;
				// The clone starts from an identity local transform, so the position, rotation and
				// scale set below are absolute rather than added to the asset's own values.
				root.transform.ResetTransform();
				
				MonsterBookHelper.Monster.SetupWeapon(root, weaponParam);

				root.transform.SetLocalPositionY(monsterInfo.y);
				root.transform.localRotation = Quaternion.Euler(0, monsterInfo.rotation, 0);

				int scaleIndex = 0;
				// Humans always take the first base scale, 0.52, before monsterInfo.scale is
				// applied at the end.
				root.transform.localScale = Vector3.one * _MonsterBaseScale[scaleIndex];

				// The human clip comes from the card's motion type and weapon settings, not from
				// the monster's model id.
				string humanAnimationAssetPath = GetHumanAnimationAssetPath((int)cardParam.motionType, (Refer.WeaponType)cardParam.weaponClass, cardParam.weaponSubId);
				AnimationClip animationClip = Singleton<ResourceManager>.I.Load(humanAnimationAssetPath) as AnimationClip;
				// Animation is optional: without an Animation component or a loaded clip, the
				// model stays in its rest pose.
				if(root.animation && animationClip)
				{
					// The clip is forced to loop so that the motion repeats in the book view
					// instead of stopping after one play.
					if(animationClip.wrapMode != WrapMode.Loop)
					{
						animationClip.wrapMode = WrapMode.Loop;
					}
					root.animation.AddClip(animationClip, animationClip.name);
					root.animation.Play(animationClip.name);
				}
			}
			else
			{
				// Two parallel lists, sized for the body plus every part, keep each MonsterInfo at
				// the same index as the GameObject built from it; index 0 is always the body.
				List<GameObject> gameObjectList = new List<GameObject>(Util.Size(monsterInfo.partsList) + 1);
				List<MonsterInfo> monsterInfoList = new List<MonsterInfo>(Util.Size(monsterInfo.partsList) + 1);

				string modelAssetPath = MonsterBookHelper.Monster.GetModelAssetPath(monsterInfo);
				root = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(modelAssetPath)) as GameObject;
				root.transform.ResetTransform();

				monsterInfoList.Add(monsterInfo);
				gameObjectList.Add(root);

				// モデルに合ったスケーリング
				root.transform.SetLocalPositionY(monsterInfo.y);
				root.transform.localRotation = Quaternion.Euler(0, monsterInfo.rotation, 0);

				// Example: GetSize() returning 2 gives a base scale of 0.156.
				int scaleIndex = (int)monsterInfo.GetSize();
				root.transform.localScale = Vector3.one * _MonsterBaseScale[scaleIndex];

				// 部品アセットの生成
				for(int index = 0, size = Util.Size(monsterInfo.partsList); index < size; ++index)
				{
					MonsterInfo partsMonsterInfo = monsterInfo.partsList[index];
					modelAssetPath = MonsterBookHelper.Monster.GetModelAssetPath(partsMonsterInfo);
					GameObject partsModelRoot = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(modelAssetPath)) as GameObject;
					// Each part is parented under the body transform named by its joint and reset
					// there, so it follows the body's position, rotation and scale.
					partsModelRoot.transform.SetParentAndReset(Util.SearchTransform(root.transform, partsMonsterInfo.joint));

					monsterInfoList.Add(partsMonsterInfo);
					gameObjectList.Add(partsModelRoot);
				}
				
				// 本体・部品アセットのアニメーション設定
				for(int index = 0, size = Util.Size(monsterInfoList); index < size; ++index)
				{
					string animationAssetPath = MonsterBookHelper.Monster.GetAnimationAssetPath(monsterInfoList[index]);
					// A null path means this body or part has no motion, so it is left unanimated.
					if(string.IsNullOrEmpty(animationAssetPath))continue;
					AnimationClip animationClip = Singleton<ResourceManager>.I.Load(animationAssetPath) as AnimationClip;
					Animation anim = gameObjectList[index].animation;
					if(anim && animationClip)
					{
						if(animationClip.wrapMode != WrapMode.Loop)
						{
							animationClip.wrapMode = WrapMode.Loop;
						}
						anim.AddClip(animationClip, animationClip.name);
						anim.Play(animationClip.name);
					}
				}
			}

			// Applied after the base scale in both branches; for example, a base of 0.208 times a
			// monster scale of 1.5 gives 0.312.
			root.transform.localScale *= monsterInfo.scale;

			// Done after the weapons and parts are attached, so every child object also ends up on
			// the Monster layer.
			Util.SetLayerInChildren(root.transform, "Monster");
			CharacterUtility.CheckShader(root);

			return root;
		}

		/// <summary>
		/// Loads the weapon model or models for the id and hangs them on the human model's right,
		/// left or front weapon joint, depending on the weapon type. Types that are not listed in
		/// the switch leave their model unparented, though it is still reset.
		/// </summary>
		private static void SetupWeapon(GameObject model, WeaponModel.Param weaponParam)
		{
			Weapon weapon = new Weapon();
			weapon.SetupModel(weaponParam.weaponId);

			Transform rightWeaponJoint = Util.SearchTransform(model.transform, "WepPos_R");
			Transform leftWeaponJoint = Util.SearchTransform(model.transform, "WepPos_L");
			Transform orbWeaponJoint = Util.SearchTransform(model.transform, "WepPos_F");

			// When no model was loaded there is nothing to attach, and the joint lookups above go
			// unused.
			if(!weapon.model)
			{
				return;
			}

			switch(weaponParam.WeaponType)
			{
			case Refer.WeaponType.Sword:
				weapon.model.transform.parent = rightWeaponJoint;
				break;
			case Refer.WeaponType.Bow:
				weapon.model.transform.parent = leftWeaponJoint;
				break;
			case Refer.WeaponType.Spear:
				weapon.model.transform.parent = rightWeaponJoint;
				break;
			case Refer.WeaponType.Rod:
				weapon.model.transform.parent = rightWeaponJoint;
				break;
			case Refer.WeaponType.Glove:
				weapon.model.transform.parent = rightWeaponJoint;
				weapon.model2.transform.parent = leftWeaponJoint;
				break;
			case Refer.WeaponType.Axe:
				weapon.model.transform.parent = rightWeaponJoint;
				break;
			case Refer.WeaponType.DoubleSword:
				weapon.model.transform.parent = rightWeaponJoint;
				weapon.model2.transform.parent = leftWeaponJoint;
				break;
			case Refer.WeaponType.RiderLance:
				weapon.model.transform.parent = rightWeaponJoint;
				break;
			case Refer.WeaponType.Orb:
				weapon.model.transform.parent = orbWeaponJoint;
				break;
			case Refer.WeaponType.Berserker:
				weapon.model.transform.parent = rightWeaponJoint;
				break;
			case Refer.WeaponType.RuneSaber:
				weapon.model.transform.parent = leftWeaponJoint;
				break;
			}

			// Each attached model is reset after parenting so that it sits exactly at its joint's
			// origin instead of keeping its previous pose.
			if(weaponParam.WeaponType == Refer.WeaponType.Glove)
			{
				// グローブ左手のみ逆向き
				weapon.model2.transform.ResetTransform();
				weapon.model2.transform.localScale = new Vector3(-1, 1, 1);
			}
			else if(weaponParam.WeaponType == Refer.WeaponType.DoubleSword)
			{
				weapon.model2.transform.ResetTransform();
			}
			weapon.model.transform.ResetTransform();
		}

		/// <summary>
		/// Monsters flagged with a picture-book model load the "view" variant of their asset;
		/// others load the normal asset for the same model id.
		/// </summary>
		public static string GetModelAssetPath(MonsterInfo monsterInfo)
		{
			if(monsterInfo.hasPictureBookModel)
			{
				return AssetModel.Monster.GetAssetPath(monsterInfo.modelId, "view");
			}
			else
			{
				return AssetModel.Monster.GetAssetPath(monsterInfo.modelId);
			}
		}

		/// <summary>
		/// Human monsters reuse the character card model for the in-game job style scene, keyed by
		/// modelId.
		/// </summary>
		public static string GetHumanModelAssetPath(MonsterInfo monsterInfo)
		{
			return CardModel.Param.GetModelPath(monsterInfo.modelId, CardModel.Param.JobStyleScene.InGame);
		}
		
		/// <summary>
		/// Starts from the model's idle motion and lets checks on the script number replace it. The
		/// checks that return null mark monsters that get no animation at all.
		/// </summary>
		public static string GetAnimationAssetPath(MonsterInfo monsterInfo)
		{
			// デフォルトはアイドリングモーション
			string motionName = MonsterUtility.GetAnimationName(monsterInfo.modelId, global::Monster.DefaultMotionId.Idle);

			// script毎の挙動
			int scriptNo = global::Monster.GetScriptNo(monsterInfo.id);
			// カルコッタ本体
			if(scriptNo == 2007)
			{
				// This case takes the Standing motion name from a fixed model id instead of from
				// the monster's own.
				motionName = MonsterUtility.GetAnimationName(20000070, global::Monster.DefaultMotionId.Standing);
			}
			// ロベリア本体
			if(scriptNo == 2038)
			{
				motionName = MonsterUtility.GetAnimationName(monsterInfo.modelId, global::Monster.DefaultMotionId.Idle1);
			}
			// ケツァル本体
			if(scriptNo == 2039)
			{
				motionName = MonsterUtility.GetAnimationName(monsterInfo.modelId, global::Monster.DefaultMotionId.Idle2);
			}
			// ファーヴニル本体
			if(scriptNo == 2108)
			{
				motionName = MonsterUtility.GetAnimationName(monsterInfo.modelId, global::Monster.DefaultMotionId.Idle1);
			}
			// 鳴竜キネイビー
			if(scriptNo == 2104)
			{
				motionName = MonsterUtility.GetAnimationName(monsterInfo.modelId, global::Monster.DefaultMotionId.Walk);
			}
			// ラディカルスターチ火
			if(scriptNo == 2124 && monsterInfo.modelId % 2 == 1)
			{
				motionName = MonsterUtility.GetAnimationName(monsterInfo.modelId, global::Monster.DefaultMotionId.Flight);
			}
			// ジーベック本体・絵札・兵士
			if(scriptNo == 2026 || scriptNo == 2027 || scriptNo == 2028)
			{
				// A null here is filtered out by GetMonsterAssetsPath and skipped by
				// CreateMonster's animation loop.
				return null;
			}
			// ヴァリアント・チルウィリアム
			if(scriptNo == 2090)
			{
				return null;
			}
			// マグダウェルヴ
			if(scriptNo == 2107)
			{
				return null;
			}
			
			return AssetModel.Monster.GetMotionAssetPath(monsterInfo.modelId, motionName);
		}

		/// <summary>
		/// Picks the default motion data id for the motion type, weapon type and weapon sub-type,
		/// then builds the clip name from it: id 1234 times 100 is 123400, padded to eight digits
		/// as anm_00123400.
		/// </summary>
		public static string GetHumanAnimationAssetPath(int motionType, Refer.WeaponType weaponType, int weaponSubType)
		{
			int defaultMotionId = CardModel.Param.GetDefaultDataId(motionType, (int)weaponType, weaponSubType);
			string animationName = "anm_" + (defaultMotionId * 100).ToString("00000000");
			
			return CardModel.Param.GetMotionPath(animationName);
		}
	}

	public static class MonsterData
	{
		/// <summary>
		/// Copies a quest monster record into a MonsterInfo field by field. The dark and light
		/// block values go into bb and wb, which the element checks below read as Dark and Light.
		/// </summary>
		public static MonsterInfo ToMonsterBookInfo(QuestGenerateModel.Monster data)
		{
			MonsterInfo info = new MonsterInfo();
			info.id = data.id;
			info.name = data.name;
			info.styleId = data.styleId;
			
			info.fireBlock = data.fireBlock;
			info.waterBlock = data.waterBlock;
			info.thunderBlock = data.thunderBlock;
			info.bb = data.darkBlock;
			info.wb = data.lightBlock;
			info.slashBlock = data.slashBlock;
			info.beatBlock = data.beatBlock;
			info.stabBlock = data.stabBlock;
			info.magicBlock = data.magicBlock;
			info.fireAbsorpt = data.fireAbsorpt;
			info.waterAbsorpt = data.waterAbsorpt;
			info.thunderAbsorpt = data.thunderAbsorpt;
			info.blackAbsorpt = data.blackAbsorpt;
			info.whiteAbsorpt = data.whiteAbsorpt;
			info.faint = data.faint;
			info.flame = data.flame;
			info.slow = data.slow;
			info.shock = data.shock;
			info.dontmove = data.dontmove;
			info.poison = data.poison;
			info.dark = data.dark;
			info.freeze = data.freeze;
			info.sleep = data.sleep;
			info.infect = data.infect;
			info.stickiness = data.stickiness;
			info.superiorsleep = data.superiorsleep;
			info.superiorflame = data.superiorflame;
			info.dominant = data.dominant;
			info.superiorfaint = data.superiorfaint;
			info.atkDown = data.atkDown;
			info.defDown = data.defDown;
			info.elementDown = data.elementDown;
			info.statusDown = data.statusDown;
			info.paramDown = data.paramDown;
			info.weakDown = data.weakDown;
			
			// Only positive race values are kept, in race, race2, race3 order, so race 3 with
			// race2 and race3 at 0 gives a one-entry lineage.
			if(data.race > 0)info.lineage.Add(data.race);
			if(data.race2 > 0)info.lineage.Add(data.race2);
			if(data.race3 > 0)info.lineage.Add(data.race3);

			info.modelId = data.modelId;

			info.weaponClass = data.weaponClass;
			info.weaponSubId = data.weaponSubId;
			info.motionSubType = data.motionSubType;

			return info;
		}

		public static class RaceData
		{
			/// <summary>
			/// Lineage races come first, then tribe entries; when both are empty the list holds
			/// MonsterRaceType.None alone, so callers always get at least one entry.
			/// </summary>
			public static List<Refer.MonsterRaceType> GetMonsterRaceTypes(QuestModel.Param.MonsterInfo monsterInfo)
			{
				List<Refer.MonsterRaceType> raceTypeList = new List<Refer.MonsterRaceType>(Util.Size(monsterInfo.lineage) + Util.Size(monsterInfo.tribe));
				for(int index = 0, size = Util.Size(monsterInfo.lineage); index < size; ++index)
				{
					raceTypeList.Add((Refer.MonsterRaceType)monsterInfo.lineage[index]);
				}
				for(int index = 0, size = Util.Size(monsterInfo.tribe); index < size; ++index)
				{
					raceTypeList.Add((Refer.MonsterRaceType)monsterInfo.tribe[index]);
				}
				if(Util.Empty(raceTypeList))
				{
					raceTypeList.Add(Refer.MonsterRaceType.None);
				}
				return raceTypeList;
			}

			public static string GetMonsterRaceTypeText(QuestModel.Param.MonsterInfo monsterInfo)
			{
				List<string> raceNameList = new List<string>();
				List<Refer.MonsterRaceType> raceTypeList = GetMonsterRaceTypes(monsterInfo);
				RaceNameMasterModel.Param param = Singleton<GlobalDataManager>.I.m_RaceNameMaster;
				for(int index = 0, size = Util.Size(raceTypeList); index < size; ++index)
				{
					raceNameList.Add(param.GetRaceName((int)raceTypeList[index]));
				}

				// Race names are joined with the common slash message; a monster with no races
				// yields the name looked up for None.
				return string.Join(Message.Common_msg.CMN_SLASH.GetMessage(), raceNameList.ToArray());
			}
		}

		public static class StatusBlockData
		{
			public static List<Refer.AbnormalState> GetAbnormalState(QuestModel.Param.MonsterInfo monsterInfo)
			{
				// Reinterprets the monster's enabled abnormal-state values as AbnormalState
				// entries.
				return MonsterBookExtension.Methods.Cast<Refer.AbnormalState>(monsterInfo.EnableAbnormalState);
			}

			/// <summary>
			/// Faint is checked separately from the enabled states: a positive faint value puts the
			/// stun name first, followed by each enabled state's name, all joined with the common
			/// comma message.
			/// </summary>
			public static string GetAbnormalStateText(QuestModel.Param.MonsterInfo monsterInfo)
			{
				List<string> abnormalList = new List<string>();
				List<Refer.AbnormalState> abnormalStateList = GetAbnormalState(monsterInfo);
				if(monsterInfo.faint > 0) abnormalList.Add(Message.Common_msg.STATUS_STAN.GetMessage());
				for(int index = 0, size = Util.Size(abnormalStateList); index < size; ++index)
				{
					abnormalList.Add(UI_MonsterInfoListItem.GetStatusName(abnormalStateList[index]));
				}

				return string.Join(Message.Common_msg.CMN_COMMA.GetMessage(), abnormalList.ToArray());
			}
		}

		/// <summary>
		/// Classifies the four weapon attributes and five elements by their block and absorb
		/// values. The predicate tables hold six entries each: indices 0 to 2 serve WeakPoint,
		/// Resistance and Absorpt normally, and 3 to 5 serve the same conditions once a monster
		/// resists at least 8 of the 9 kinds.
		/// </summary>
		public class BlockData
		{
			public enum ConditionType
			{
				WeakPoint,
				Resistance,
				Absorpt,
			}

			public static List<Refer.WeaponAttribute> GetWeaponAttributes(QuestModel.Param.MonsterInfo monsterInfo, ConditionType conditionType)
			{
				// Example: block values of 40 on everything give a resistance count of 9, so
				// WeakPoint moves to index 3 (block below 31) and returns nothing.
				if(_GetResistanceCount(monsterInfo) >= 8)
				{
					return _GetWeaponAttributes(monsterInfo, conditionType + 3);
				}
				return _GetWeaponAttributes(monsterInfo, conditionType);
			}

			public static List<Refer.ElementType> GetElementTypes(QuestModel.Param.MonsterInfo monsterInfo, ConditionType conditionType)
			{
				if(_GetResistanceCount(monsterInfo) >= 8)
				{
					return _GetElementTypes(monsterInfo, conditionType + 3);
				}
				List<Refer.ElementType> resultList = _GetElementTypes(monsterInfo, conditionType);
				// In the normal case, a weak element is kept only when IsElementIconLastJudge
				// accepts it for this monster.
				if(conditionType == ConditionType.WeakPoint)
				{
					resultList.RemoveAll(element => !UI_MonsterInfoListItem.IsElementIconLastJudge(monsterInfo, element));
				}
				// Weak elements that IsElementIconLastJudge rejects are reported under Absorpt
				// instead, alongside the elements with a positive absorb value.
				if(conditionType == ConditionType.Absorpt)
				{
					List<Refer.ElementType> _weakElementList = _GetElementTypes(monsterInfo, ConditionType.WeakPoint);
					resultList.AddRange(_weakElementList.FindAll((element)=>!UI_MonsterInfoListItem.IsElementIconLastJudge(monsterInfo, element)));
				}
				return resultList;
			}

			/// <summary>
			/// Tests the slash, beat, stab and magic block values with the condition's block
			/// predicate; because that predicate is constant false at indices 2 and 5, Absorpt
			/// never yields weapon attributes.
			/// </summary>
			private static List<Refer.WeaponAttribute> _GetWeaponAttributes(QuestModel.Param.MonsterInfo monsterInfo, ConditionType conditionType)
			{
				List<Refer.WeaponAttribute> resultList = new List<Refer.WeaponAttribute>(5);
				Predicate<int> judge = _BlockConditions[(int)conditionType];
				if(judge(monsterInfo.slashBlock)) resultList.Add(Refer.WeaponAttribute.Slash);
				if(judge(monsterInfo.beatBlock)) resultList.Add(Refer.WeaponAttribute.Beat);
				if(judge(monsterInfo.stabBlock)) resultList.Add(Refer.WeaponAttribute.Stab);
				if(judge(monsterInfo.magicBlock)) resultList.Add(Refer.WeaponAttribute.Magic);
				return resultList;
			}

			/// <summary>
			/// Each element is tested twice, once by its block value and once by its absorb value.
			/// For every index one of the two predicates is constant false, so one call adds an
			/// element at most once.
			/// </summary>
			private static List<Refer.ElementType> _GetElementTypes(QuestModel.Param.MonsterInfo monsterInfo, ConditionType conditionType)
			{
				List<Refer.ElementType> resultList = new List<Refer.ElementType>(6);
				Predicate<int> judge = _BlockConditions[(int)conditionType];
				Predicate<int> absorptJudge = _AbsorptConditions[(int)conditionType];
				if(judge(monsterInfo.fireBlock)) resultList.Add(Refer.ElementType.Fire);
				if(judge(monsterInfo.waterBlock)) resultList.Add(Refer.ElementType.Water);
				if(judge(monsterInfo.thunderBlock)) resultList.Add(Refer.ElementType.Thunder);
				if(judge(monsterInfo.bb)) resultList.Add(Refer.ElementType.Dark);
				if(judge(monsterInfo.wb)) resultList.Add(Refer.ElementType.Light);
				// 吸収値の判定
				if(absorptJudge(monsterInfo.fireAbsorpt)) resultList.Add(Refer.ElementType.Fire);
				if(absorptJudge(monsterInfo.waterAbsorpt)) resultList.Add(Refer.ElementType.Water);
				if(absorptJudge(monsterInfo.thunderAbsorpt)) resultList.Add(Refer.ElementType.Thunder);
				if(absorptJudge(monsterInfo.blackAbsorpt)) resultList.Add(Refer.ElementType.Dark);
				if(absorptJudge(monsterInfo.whiteAbsorpt)) resultList.Add(Refer.ElementType.Light);
				return resultList;
			}

			/// <summary>
			/// Counts the attributes and elements whose block value exceeds 30, giving 0 to 9; the
			/// public methods switch to indices 3 to 5 when this reaches 8.
			/// </summary>
			private static int _GetResistanceCount(QuestModel.Param.MonsterInfo monsterInfo)
			{
				return Util.Size(_GetWeaponAttributes(monsterInfo, ConditionType.Resistance)) + Util.Size(_GetElementTypes(monsterInfo, ConditionType.Resistance));
			}

			/// <summary>
			/// Indexed by ConditionType, plus 3 for high-resistance monsters. An entry is weak
			/// below 0 (normal) or below 31 (high), and resistant above 30 or above 31. For Absorpt
			/// it is never true from the block value.
			/// </summary>
			private static Predicate<int>[] _BlockConditions = new Predicate<int>[]{
				block => block < 0,
				block => block > 30,
				block => false,
				block => block < 31,
				block => block > 31,
				block => false
			};

			/// <summary>
			/// Only the Absorpt slots, 2 and 5, look at the absorb value, and they treat any
			/// positive amount as absorbing.
			/// </summary>
			private static Predicate<int>[] _AbsorptConditions = new Predicate<int>[]{
				absorpt => false,
				absorpt => false,
				absorpt => absorpt > 0,
				absorpt => false,
				absorpt => false,
				absorpt => absorpt > 0
			};
		}
	}

	public static class UI
	{
		/// <summary>
		/// Lets objects created through these helpers run their own cleanup before Release destroys
		/// them.
		/// </summary>
		public interface IReleasable
		{
			void Release();
		}

		public static T Create<T>(Transform parent) where T : Component
		{
			return UI_Util.CreateUI<T>(parent);
		}

		/// <summary>
		/// Returns default(T), which is null, when the asset fails to load or is not a GameObject.
		/// Otherwise the clone is reset under parent and the requested component is fetched, or
		/// added when it is missing.
		/// </summary>
		public static T CreateFromAsset<T>(string assetPath, Transform parent) where T : Component
		{
			T result = default(T);
			UnityEngine.Object asset = Singleton<ResourceManager>.I.Load(assetPath);
			if(asset)
			{
				GameObject clone = UnityEngine.Object.Instantiate(asset) as GameObject;
				if(clone)
				{
					clone.transform.SetParentAndReset(parent);
					result = clone.GetComponent<T>();
					if(!result)
					{
						result = clone.AddComponent<T>();
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Calls IReleasable.Release first and then destroys. The MonoBehaviour check must come
		/// before the Component check because every MonoBehaviour is a Component, and for a
		/// MonoBehaviour the whole GameObject is destroyed rather than just the component.
		/// </summary>
		public static void Release(object obj)
		{
			if(obj is IReleasable)
			{
				IReleasable releasable = (IReleasable)obj;
				if(releasable != null)
				{
					releasable.Release();
				}
			}

			if(obj is MonoBehaviour)
			{
				MonoBehaviour go = (MonoBehaviour)obj;
				if(go.gameObject)
				{
					UnityEngine.Object.Destroy(go.gameObject);
				}
			}
			else if(obj is Component)
			{
				Component component = (Component)obj;
				if(component)
				{
					UnityEngine.Object.Destroy(component);
				}
			}
			else if(obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				if(go)
				{
					UnityEngine.Object.Destroy(go);
				}
			}
		}
	}

	/// <summary>
	/// Every request raises the frontal collider before sending and lowers it as soon as the reply
	/// arrives. On error, a Yes/No dialog either repeats the same call with the same arguments,
	/// which raises the collider again, or changes to the fatal out-game scene.
	/// </summary>
	public static class Network
	{
		public static void MonsterList(int page, System.Action<MonsterListModel> onComplete)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			MonsterListModel.SendParam sendParam = new MonsterListModel.SendParam();
			sendParam.page = page;
			// Sort type, sort order and filter come from the saved common data, so each page
			// follows the current monster-book sort and filter settings.
			sendParam.sortType = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookType;
			sendParam.sortDesc = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.monsterBookOrder;
			sendParam.filterList = Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.monsterBookFilterTypes.Cast<int>();
			Singleton<NetworkManager>.I.Request<MonsterListModel.SendParam, MonsterListModel>(MonsterListModel.URL, sendParam,
				(ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.SUCCESS)
					{
						// This reply is passed through Resolve before the callback; the other
						// requests hand over the raw reply.
						Util.SafeInvoke(onComplete, ret.Resolve());
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
													                       if(sel == Dialog.Result.Yes)
													                       {
														                       // Retries recursively with the same page and
														                       // callback, with no retry limit other than the
														                       // user's choice.
														                       MonsterBookHelper.Network.MonsterList(page, onComplete);
													                       }
													                       else
													                       {
														                       SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
													                       }
												                       }
						                                          );
					}
				}
						                        );
		}

		public static void MonsterDetail(MonsterInfo monsterInfo, System.Action<DetailModel> onComplete)
		{
			// Monsters not marked new skip the request and complete synchronously with null, so
			// onComplete must accept a null DetailModel.
			if(!monsterInfo.IsNew())
			{
				Util.SafeInvoke(onComplete, (DetailModel)null);
				return;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			DetailModel.SendParam sendParam = new DetailModel.SendParam();
			sendParam.id = monsterInfo.id;
			Singleton<NetworkManager>.I.Request<DetailModel.SendParam, DetailModel>(DetailModel.URL, sendParam,
				(ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.SUCCESS)
					{
						Util.SafeInvoke(onComplete, ret);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
													                       if(sel == Dialog.Result.Yes)
													                       {
														                       MonsterBookHelper.Network.MonsterDetail(monsterInfo, onComplete);
													                       }
													                       else
													                       {
														                       SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
													                       }
												                       }
						                                          );
					}
				}
						                        );
		}

		public static void Mission(int page, bool received, System.Action<MissionModel> onComplete)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			MissionModel.SendParam sendParam = new MissionModel.SendParam();
			sendParam.page = page;
			// The received flag is sent as an int produced by ToInt.
			sendParam.isReceived = received.ToInt();
			Singleton<NetworkManager>.I.Request<MissionModel.SendParam, MissionModel>(MissionModel.URL, sendParam,
				(ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.SUCCESS)
					{
						Util.SafeInvoke(onComplete, ret);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
													                       if(sel == Dialog.Result.Yes)
													                       {
														                       MonsterBookHelper.Network.Mission(page, received, onComplete);
													                       }
													                       else
													                       {
														                       SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
													                       }
												                       }
						                                          );
					}
				}
						                        );
		}

		public static void Accept(MissionModel.Mission mission, System.Action<AcceptModel> onComplete)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			AcceptModel.SendParam sendParam = new AcceptModel.SendParam();
			sendParam.id = mission.id;
			Singleton<NetworkManager>.I.Request<AcceptModel.SendParam, AcceptModel>(AcceptModel.URL, sendParam,
				(ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.SUCCESS)
					{
						Util.SafeInvoke(onComplete, ret);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
													                       if(sel == Dialog.Result.Yes)
													                       {
														                       MonsterBookHelper.Network.Accept(mission, onComplete);
													                       }
													                       else
													                       {
														                       SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
													                       }
												                       }
						                                          );
					}
				}
						                        );
		}

		public static void AcceptAll(int page, System.Action<AcceptModel> onComplete)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			AcceptAllModel.SendParam sendParam = new AcceptAllModel.SendParam();
			sendParam.page = page;
			// Sends the AcceptAll parameters but parses the reply as an AcceptModel, the same type
			// Accept returns, so both can share one completion handler.
			Singleton<NetworkManager>.I.Request<AcceptAllModel.SendParam, AcceptModel>(AcceptAllModel.URL, sendParam,
				(ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if(ret.Error == App.Network.Error.SUCCESS)
					{
						Util.SafeInvoke(onComplete, ret);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
													                       if(sel == Dialog.Result.Yes)
													                       {
														                       MonsterBookHelper.Network.AcceptAll(page, onComplete);
													                       }
													                       else
													                       {
														                       SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
													                       }
												                       }
						                                          );
					}
				}
						                        );
		}
	}
}
