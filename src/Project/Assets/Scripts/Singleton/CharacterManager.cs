/*
 * Builds the animation set a Player needs for each screen, and loads per-card and per-weapon data
 * assets. Most Attach methods first add the Animation component. They then resolve motion or
 * action names from the unit and its card, turn each name into a clip path under the player
 * animation folder, and register the clip on the player. An action name can expand to several
 * motion clips, which go through SetAnimationClip. Skill animations are found by walking the
 * style, action-skill and attack tables down to action ids. The data loaders are coroutines that
 * fetch JSON text assets, unescape and deserialize them, store the result in the card, weapon or
 * global cache, and switch to the fatal out-game scene when an asset or its parsing fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Refer;

/// <summary>
/// 
/// <para>キャラクター管理クラス</para>
/// 
/// </summary>
public partial class CharacterManager : Singleton<CharacterManager>
{
	/// <summary>
	/// 行動スキルのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    private void AddAllActionAnimation(Player player)
    {
        // Carrying style changes are read only while the in-game manager singleton exists;
        // otherwise only the player's own style below is used.
        if (Singleton<InGameManager>.IsValid())
        {
            // For each carrying style change slot, the id is looked up for the equipped weapon
            // type, and ids absent from the style table are skipped. Each found style registers
            // its skill clips and is passed to SetAttackSkillId, so that call can run several
            // times.
            for (int i = 0; i < Singleton<InGameManager>.I.CarryingStyleChangeIds.Count; ++i)
            {
                int id = Singleton<InGameManager>.I.GetCarryingStyleChangeIds(i, player.EquipWeapon.type);
                if (StyleTable.Datas.ContainsKey(id))
                {
                    StyleTable.Data styleData = StyleTable.Datas[id];
                    foreach (StyleTable.Data.SkillList styleSkill in styleData.skills)
                    {
                        SetActionSkillAnimationClip(player, styleSkill.skillId);
                    }
                    player.SetAttackSkillId(styleData);
                }
            }
        }

        {
            // The player's own style is handled after the carrying styles, so its data is the last
            // passed to SetAttackSkillId. Only this style also pulls in the card and weapon skills
            // through AddActionSkillAnimation.
            int id = player.GetStyleId();
            if (StyleTable.Datas.ContainsKey(id))
            {
                StyleTable.Data styleData = StyleTable.Datas[id];
                foreach (StyleTable.Data.SkillList styleSkill in styleData.skills)
                {
                    SetActionSkillAnimationClip(player, styleSkill.skillId);
                }
                AddActionSkillAnimation(player);
                player.SetAttackSkillId(styleData);
            }
        }
    }
	/// <summary>
	/// 行動スキルのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    private void AddActionSkillAnimation(Player player)
    {
        // Card and weapon are checked independently, so a unit with only one of them still gets
        // that part's skills.
        if (player.unit != null)
        {
            if (player.unit.Card != null)
            {
                // Both regular and extra action skill ids are registered, plus the advanced job
                // start-up skill.
                SetActionSkillAnimationClip(player, (int)player.unit.Card.asId1);
                SetActionSkillAnimationClip(player, (int)player.unit.Card.asId2);
                SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId1);
                SetActionSkillAnimationClip(player, (int)player.unit.Card.asExtId2);
                SetActionSkillAnimationClip(player, player.unit.Card.advancedJobInfo.startUpSkillId);
                // Only the first two action skills also get charisma animations; the extra ones do
                // not.
                AttachPlayerCharismaSkillAnimation(player, (int)player.unit.Card.asId1);
                AttachPlayerCharismaSkillAnimation(player, (int)player.unit.Card.asId2);
            }
            if (player.unit.Weapon != null)
            {
                // A weapon skill is registered only when its type field equals 1; any other type
                // is left out.
                if (player.unit.Weapon.wsType1 == 1)
                {
                    SetActionSkillAnimationClip(player, player.unit.Weapon.wsId1);
                }
                if (player.unit.Weapon.wsType2 == 1)
                {
                    SetActionSkillAnimationClip(player, player.unit.Weapon.wsId2);
                }
            }
        }
    }

    /// <summary>
	/// プレイヤーのゲーム中のアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationArea(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        // Walk and run use variant 0 with the player's current job style scene, like the idle
        // above.
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWalkMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(0, player.jobStyleScene)));
        
        // When the dash name is null or empty, no dash clip is added.
        string dashName = player.unit.GetDashMotion(0, player.jobStyleScene);
        if (!string.IsNullOrEmpty(dashName))
        {
            player.AddAnimationClip(LoadCharacterAnimation(dashName));
        }
    }

	/// <summary>
	/// Npcのゲーム中のアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachNpcAnimationArea(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetTownIdleMotion(0, player.jobStyleScene)));
        // NPCs get only the town idle plus the six emotion actions for weapon subtype 0.
        AttachPlayerEmotionAnime(player);
    }

	/// <summary>
	/// プレイヤーのインのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationInn(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWalkMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(0, player.jobStyleScene)));

        string dashName = player.unit.GetDashMotion(0, player.jobStyleScene);
        if (!string.IsNullOrEmpty(dashName))
        {
            player.AddAnimationClip(LoadCharacterAnimation(dashName));
        }

        // The inn adds four inn idle variants on top of idle, walk, run and dash.
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetInnIdle0Motion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetInnIdle1Motion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetInnIdle2Motion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetInnIdle3Motion(0, player.jobStyleScene)));

        // The swing is an action name, so it goes through LoadAnimationClipFromActionId and
        // SetAnimationClip and may add several motion clips.
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetSwingActionName(0, player.jobStyleScene)));
    }

    /// <summary>
    /// Registers the clips for the costume preview: idle for variant 0 and for the card's weapon
    /// subtype, fixed inn and town idles, run, emotion actions, and each requested photo action.
    /// The inn and town idles use fixed scenes rather than the player's scene. Emotion indices 0,
    /// 2, 3, 4 and 5 are each registered for subtype 0 and for the card's subtype; index 1 is not.
    /// An empty photoActionIdList adds no photo clips.
    /// </summary>
    public void AttachPlayerAnimationCostume(Player player, int[] photoActionIdList)
    {
        AddAnimationComponent(player);
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(player.unit.Card.WeaponSubType, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetInnIdle3Motion(0, CardModel.Param.JobStyleScene.Inn)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetTownIdleMotion(0, CardModel.Param.JobStyleScene.Town)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetEmotionActionName(0, player.unit.Card.WeaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(0, 0, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(0, player.unit.Card.WeaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(2, 0, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(2, player.unit.Card.WeaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(3, 0, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(3, player.unit.Card.WeaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(4, 0, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(4, player.unit.Card.WeaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(5, 0, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(5, player.unit.Card.WeaponSubType, player.jobStyleScene)));
        for (int i = 0; i < photoActionIdList.Length; ++i)
        {
            int photoActionId = photoActionIdList[i];
            // Each photo action id becomes an action name for this card, which is then expanded to
            // its motion clips.
            string photoActionName = CardModel.Param.GetPhotoStudioActionName(player.unit.Card, photoActionId);
            SetAnimationClip(player, LoadAnimationClipFromActionId(photoActionName));
        }
    }

	/// <summary>
	/// プレイヤーのパーティ編成のアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationTeamEdit(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWalkMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(0, player.jobStyleScene)));
        
        string dashName = player.unit.GetDashMotion(0, player.jobStyleScene);
        if (!string.IsNullOrEmpty(dashName))
        {
            player.AddAnimationClip(LoadCharacterAnimation(dashName));
        }
    }

	/// <summary>
	/// プレイヤーのパーティ編成のアニメーションを読み込み、ロード完了時にアニメーションを再登録し、指定されたメソッドを実行する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationTeamEditAfterLoad(Player player, System.Action onComplete = null)
    {
        // A null player returns before any load, and onComplete is not invoked in that case.
        if (player == null)
        {
            return;
        }
        
        // The list covers the same idle, walk, run and optional dash motions that
        // AttachPlayerAnimationTeamEdit adds, so those assets are requested up front.
        List<string> names = new List<string>();
        names.Add(GetPlayerAnimationPath(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        names.Add(GetPlayerAnimationPath(player.unit.GetWalkMotion(0, player.jobStyleScene)));
        names.Add(GetPlayerAnimationPath(player.unit.GetRunMotion(0, player.jobStyleScene)));

        string dashName = player.unit.GetDashMotion(0, player.jobStyleScene);
        if (!string.IsNullOrEmpty(dashName))
        {
            names.Add(GetPlayerAnimationPath(player.unit.GetDashMotion(0, player.jobStyleScene)));
        }

        // The player is passed as the load owner. Once the batch completes, the team edit clips
        // are attached if the player check passes, and onComplete runs either way.
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(names, player, (AssetsModel assets) =>
            {
                if (player != null)
                {
                    AttachPlayerAnimationTeamEdit(player);
                }
				Util.SafeInvoke(onComplete);
				return;
            }));
    }

	/// <summary>
	/// プレイヤーのソウルボードのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationSoulBoard(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
    }

	/// <summary>
	/// プレイヤーのガチャプレビューのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationGachaPreview(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        // The gacha preview adds the change-appear and change-return actions, each possibly
        // several clips.
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetChangeAppearActionName(0, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetChangeReturnActionName(0, player.jobStyleScene)));
    }

	/// <summary>
	/// プレイヤーのガチャ中のアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationGacha(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(player.CurrentWeaponSubType, player.jobStyleScene)));
    }

    /// <summary>
    /// Registers only the card's gacha result motion, variant 0, in the player's scene.
    /// </summary>
    public void AttachPlayerAnimationGachaResult(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetGachaResultMotion(0, player.jobStyleScene)));
    }

	/// <summary>
	/// プレイヤーのポータルロビーのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationPortalLobby(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        // The portal lobby adds idle, then the emotion set for subtype 0.
        AttachPlayerEmotionAnime(player);
    }

    /// <summary>
    /// The portal room adds idle, walk and run plus the emotion actions for subtype 0. No dash is
    /// attempted here, unlike the field set.
    /// </summary>
    public void AttachPlayerAnimationPortalRoom(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetWalkMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetRunMotion(0, player.jobStyleScene)));

        AttachPlayerEmotionAnime(player);
    }

    /// <summary>
    /// Registers the card's idle, computed with its extendData, and then one idle per given weapon.
    /// GetIdleMotion is passed as the function that picks each weapon's motion name.
    /// </summary>
    public void AttachPlayerAnimationEquipWeapon(Player player, List<WeaponModel.Param> weapons)
    {
        AddAnimationComponent(player);
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetIdleMotion(player.unit.Card.extendData, 0, player.jobStyleScene)));
        List<string> weaponIdlePathList = player.unit.GetWeaponMotions(weapons, player.jobStyleScene, 0, player.unit.Card.GetIdleMotion);
        foreach (string path in weaponIdlePathList)
        {
            player.AddAnimationClip(LoadCharacterAnimation(path));
        }
    }

    /// <summary>
	/// プレイヤーのソウルボードのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationForSoulBoard(Player player)
    {
        // Performs the same single idle registration as AttachPlayerAnimationSoulBoard.
        AddAnimationComponent(player);
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
    }

    /// <summary>
	/// プレイヤーのキャラ紹介のアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationForJoin(Player player)
    {
        // The character introduction needs only the idle clip.
        AddAnimationComponent(player);
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.GetIdleMotion(0, player.jobStyleScene)));
    }

	/// <summary>
	/// プレイヤーのタウンのアニメーションを追加する
	/// @param player プレイヤー
	/// </summary>
    public void AttachPlayerAnimationTown(Player player)
    {
        // Animationコンポーネントをアタッチ
        AddAnimationComponent(player);

        // アニメーションを追加
        AttachPlayerEmotionAnime(player);
        // Town uses the card's town-specific idle, walk and run, added after the emotion actions.
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetTownIdleMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetTownWalkMotion(0, player.jobStyleScene)));
        player.AddAnimationClip(LoadCharacterAnimation(player.unit.Card.GetTownRunMotion(0, player.jobStyleScene)));
    }
   
	/// <summary>
	/// プレイヤーに感情表現のアニメーションを追加する
	/// @param player プレイヤー
	/// @param weaponSubType 武器のサブタイプ
	/// </summary>
    public void AttachPlayerEmotionAnime(Player player, int weaponSubType = 0)
    {
        // A missing unit or card ends the call silently. Otherwise emotion indices 0 through 5 are
        // registered in order, six actions for the given weapon subtype.
        if (player.unit == null)
        {
            return;
        }

        if (player.unit.Card == null)
        {
            return;
        }

        // 感情表現のアニメを登録
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(0, weaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(1, weaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(2, weaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(3, weaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(4, weaponSubType, player.jobStyleScene)));
        SetAnimationClip(player, LoadAnimationClipFromActionId(player.unit.GetEmotionActionName(5, weaponSubType, player.jobStyleScene)));
    }

	/// <summary>
	/// プレイヤーにリレーの感情表現のアニメーションを追加する
	/// @param player プレイヤー
	/// @param weaponSubType 武器のサブタイプ
	/// </summary>
    public void AttachPlayerRelayEmotionAnime(Player player, int weaponSubType = 0) 
    {
        // Relay emotions come from the generated in-game data. Without the manager, its generate
        // object or its relay action list, nothing is registered.
        if ( ! Singleton<InGameManager>.IsValid() )
        {
            return;
        }
        if ( Singleton<InGameManager>.I.generate == null )
        {
            return;
        }
        if ( Singleton<InGameManager>.I.generate.relayActionList == null )
        {
            return;
        }
        // Relay actions are looked up by the card's cId, and each action name may expand to
        // several motion clips.
        List<string> actionNameList = Singleton<InGameManager>.I.generate.GetRelayActionNameList(player.unit.Card.cId);
        for ( int i=0 ; i<actionNameList.Count ; ++i )
        {
            // アクションで登録
            SetAnimationClip(player , LoadAnimationClipFromActionId(actionNameList[i]));
        }
    }

    /// <summary>
	/// プレイヤーにアクションアニメーションを追加する
	/// @param player プレイヤー
	/// @param actionName アクション名
	/// @param weaponSubType 武器のサブタイプ
	/// </summary>
    public void AttachPlayerAction(Player player , string actionName , int weaponSubType = 0) 
    {
        // アクションで登録
        SetAnimationClip(player , LoadAnimationClipFromActionId(actionName));
    }

    /// <summary>
	/// リレーの感情表現アニメーションのリストを読み込む
	/// @param units ユニットリスト
	/// </summary>
    public HashSet<string> GetRelayEmotionAnimPathList(List<UnitModel.Param> units)
    {
        // The set is returned empty whenever the in-game data is absent. Being a HashSet, it drops
        // paths shared across units or actions; for example, two units whose relay actions use the
        // same motion yield one path.
        HashSet<string> pathList = new HashSet<string>();
        if (!Singleton<InGameManager>.IsValid())
        {
            return pathList;
        }
        if (Singleton<InGameManager>.I.generate == null)
        {
            return pathList;
        }
        if (Singleton<InGameManager>.I.generate.relayActionList == null)
        {
            return pathList;
        }
        for (int i = 0; i < units.Count; ++i)
        {
            List<string> actionNameList = Singleton<InGameManager>.I.generate.GetRelayActionNameList(units[i].Card.cId);
            for (int j = 0; j < actionNameList.Count; ++j)
            {
                // アクションで登録
                List<string> motionNames = CardModel.Param.GetMotionNameFromActionId(actionNameList[j]);
                for ( int k=0 ; k<motionNames.Count ; ++k )
                {
                    // Nothing is loaded here; the set only holds .anim paths built by
                    // GetPlayerAnimationPath.
                    pathList.Add(GetPlayerAnimationPath(motionNames[k]));
                }
            }
        }
        return pathList;
    }

    /// <summary>
	/// 勝利結果演出アニメーションのリストを読み込む
	/// @param units ユニットリスト
	/// </summary>
    public HashSet<string> GetTournamentResultAnimPathList(List<UnitModel.Param> units)
    {
        // Builds the set the same way as GetRelayEmotionAnimPathList, with the same guards and
        // from the same relay action lists.
        HashSet<string> pathList = new HashSet<string>();
        if (!Singleton<InGameManager>.IsValid())
        {
            return pathList;
        }
        if (Singleton<InGameManager>.I.generate == null)
        {
            return pathList;
        }
        if (Singleton<InGameManager>.I.generate.relayActionList == null)
        {
            return pathList;
        }
        for (int i = 0; i < units.Count; ++i)
        {
            List<string> actionNameList = Singleton<InGameManager>.I.generate.GetRelayActionNameList(units[i].Card.cId);
            for (int j = 0; j < actionNameList.Count; ++j)
            {
                // アクションで登録
                List<string> motionNames = CardModel.Param.GetMotionNameFromActionId(actionNameList[j]);
                for (int k = 0; k < motionNames.Count; ++k )
                {
                    pathList.Add(GetPlayerAnimationPath(motionNames[k]));
                }
            }
        }
        return pathList;
    }

	/// <summary>
	/// プレイヤーに冒険スキルアニメーションを追加する
	/// @param player プレイヤー
	/// @param scene 現在のインやタウンなどの情報
	/// </summary>
    private void AttachPlayerAdventureSkillAnime(Player player , CardModel.Param.JobStyleScene scene)
    {
        // Only adventure quests carry adventure skills; for any other quest the method returns at
        // once.
        if ( ! Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest )
        {
            return;
        }
        foreach (QuestGenerateModel.AdventureSkill data in Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adventureSkills)
        {
            int skillId = data.adSkillId;
            // Rider lance cards take the rider variant of the skill id. For example, an entry with
            // adSkillId 10 and adSkillIdRider 11 registers 11 for a rider lance card.
            if ( player.unit.Card.WeaponType == WeaponType.RiderLance )
            {
                skillId = data.adSkillIdRider;
            }
            this.SetActionSkillAnimationClip(player, skillId);
            // Besides the skill clips, the adventure type selects extra motion names for variant 0
            // in the given scene.
            Refer.AdventureSkill adType = (Refer.AdventureSkill)data.adType;
            List<string> animPathList = player.unit.Card.GetAdventureSkillAnimationNames(adType, 0, scene);
	        foreach (string path in animPathList)
	        {
		        player.AddAnimationClip(LoadCharacterAnimation(path));
	        }
        }
    }

	/// <summary>
	/// スキルアクションIDからスキルアニメーションを読み込む
	/// @param skillId スキルID
	/// </summary>
    public List<AnimationClip> LoadAnimationClipsFromSkillId(int skillId)
    {
        // An empty list is returned when the table is not loaded or has no entry for skillId.
        List<AnimationClip> clips = new List<AnimationClip>();

        if (ActionSkillTable.Datas == null)
        {
            return clips;
        }

        if (!ActionSkillTable.Datas.ContainsKey(skillId))
        {
            return clips;
        }

        ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];
        foreach (int attackId in actionSkill.attackIds)
        {
            // Attack ids absent from the attack table are skipped, so the result may cover fewer
            // attacks than the skill lists.
            if (!AttackTable.Datas.ContainsKey(attackId))
            {
                continue;
            }

            AttackTable.Data attack = AttackTable.Datas[attackId];
            // Touchable skills pass their touch action length and other skills pass 0. Clips are
            // appended in attack order.
            List<AnimationClip> attackClips = LoadAnimationClipFromActionId(attack.actionId, actionSkill.Touchable ? actionSkill.TouchActionLength : 0);
            foreach ( AnimationClip attackClip in attackClips )
            {
                clips.Add(attackClip);
            }
        }
        return clips;
    }

    /// <summary>
	/// スキルアクションIDからスキルアニメーションを読み込む
	/// @param actionId
	/// @param touchActionLength タッチ時のアクション最大数。
	/// </summary>
    public static List<AnimationClip> LoadAnimationClipFromActionId(string actionId, int touchActionLength = 0)
    {
        // This method is static but resolves clips through the CharacterManager instance, so the
        // singleton must exist. Motion names whose clip loads as null are dropped, so the list can
        // be shorter than the names or empty.
        List<AnimationClip> attackClips = new List<AnimationClip>();

        List<string> attack = CardModel.Param.GetMotionNameFromActionId(actionId, touchActionLength, false);
        foreach ( string motionName in attack )
        {
            AnimationClip attackClip = CharacterManager.I.LoadCharacterAnimation(motionName);

            if (attackClip == null)
            {
                continue;
            }

            attackClips.Add(attackClip);
        }
        return attackClips;
    }

    /// <summary>
    /// アクションスキルデータが存在するかチェック
    /// </summary>
    /// <param name="skillId">The skill id.</param>
    private bool IsActionSkillData(int skillId)
    {
        // Negative ids are treated as absent before the table is touched.
        if (skillId < 0)
        {
            return false;
        }

        if (ActionSkillTable.Datas == null)
        {
            return false;
        }

        if (!ActionSkillTable.Datas.ContainsKey(skillId))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns true as soon as any hit of any listed attack carries effectId. It indexes the table
    /// directly, so callers check the id with IsActionSkillData first, as both callers here do.
    /// </summary>
    private bool IsTargetStatus(int effectId , int skillId)
    {
        ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];

        foreach (int attackId in actionSkill.attackIds)
        {
            if (!AttackTable.Datas.ContainsKey(attackId))
            {
                continue;
            }

            AttackTable.Data attack = AttackTable.Datas[attackId];
            if ( attack.hitDatas.Exists ( hit => hit.effect == effectId ) )
            {
                return true;
            }
        }
        return false;
    }


    // 変身スキルかチェック
    private bool IsTransfromSkill(int skillId)
    {
        if ( ! IsActionSkillData(skillId) )
        {
            return false;
        }
        // Looks for effect 73 among the skill's attack hits.
        return IsTargetStatus( 73 , skillId );
    }


    // 通常攻撃変身スキルかチェック
    private bool IsChangeNormalAttackSkill(int skillId)
    {
        if (!IsActionSkillData(skillId))
        {
            return false;
        }
        // Looks for effect 83 among the skill's attack hits.
        return IsTargetStatus(83, skillId);
    }

    /// <summary>
    /// 攻撃序盤モーションがどれに変わるか＆変身後の通常攻撃が何Hitになるか。
    /// @param skillId　スキルId
    /// @param ef　現状73か83のみ
    /// @param NormalAttackMotionBaseId 変更先の攻撃序盤モーションId のモーションID設定値
    /// @param SpecialAttackMotionAddNum 通常攻撃のId増加値(Hit数)
    /// </summary>
    private void GetAttackMotionData(int skillId , int ef , ref int NormalAttackMotionBaseId , ref int SpecialAttackMotionAddNum)
    {
        // The loop visits every attack without stopping, so when several attacks have a hit with
        // effect ef and value 0, the last one sets both outputs. With no match, the ref values
        // keep whatever the caller passed in.
        ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];
        // 存在しないスキルシーケンス
        if ( actionSkill == null )
        {
            NormalAttackMotionBaseId = -1;
            SpecialAttackMotionAddNum = -1;
            return;
        }
        
        foreach (int attackId in actionSkill.attackIds)
        {
            if (!AttackTable.Datas.ContainsKey(attackId))
            {
                continue;
            }

            AttackTable.Data attack = AttackTable.Datas[attackId];

            AttackTable.HitData hit = attack.hitDatas.Find(d => d.effect == ef && d.value == 0);
            if ( null != hit )
            {
                // Example: for ef 83, a matching hit with num2 5 and statVal2 3 gives base id 5
                // and add count 3. For ef 73, the base id is always 160 and only the add count
                // comes from the hit.
                if (ef == 73)
                {
                    // スキルが特殊変身モーションを持っている。
                    NormalAttackMotionBaseId = 160;
                }
                else
                {
                    // スキルが通常攻撃モーションを変更しているもの
                    NormalAttackMotionBaseId = hit.num2;	//< 変更先のモーション値
                }
                SpecialAttackMotionAddNum = hit.statVal2;   //< ヒット数
            }
        }
    }

    public AnimationClip LoadCharacterAnimation(string name)
    {
        // A null or empty name gives null without touching ResourceManager. The as cast also gives
        // null when the loaded asset is not an AnimationClip.
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        string path = GetPlayerAnimationPath(name);
        return ResourceManager.I.Load(path) as AnimationClip;
    }

    /// <summary>
    /// Example: "Idle01" maps to "Character/Animations/Player/Idle01.anim". The same mapping builds
    /// both preload lists and synchronous loads, so both refer to the same asset.
    /// </summary>
    public static string GetPlayerAnimationPath(string name)
    {
        return "Character/Animations/Player/" + name + ".anim";
    }

    /// <summary>
    /// Loads with style level 0 and no town manager, and finishes when LoadDefaultData does.
    /// </summary>
    public IEnumerator LoadCarryingStyleChangeDefaultData (int defaultId)
    {
        yield return StartCoroutine(LoadDefaultData(defaultId));
    }
    
    public IEnumerator LoadCardDefaultData(CardModel.Param card, int weaponSubType = 0, TownManager townManager = null)
    {
        // The id depends on the weapon subtype, so each subtype can have its own entry in
        // card.defaultData.
        int defaultId = card.GetDefaultDataId(weaponSubType);
        
        //カード内に存在していれば読み込まない
        if (card.defaultData != null && card.defaultData.ContainsKey(defaultId)) yield break;
        
        // A default advanced job uses style level 1; any other uses its advanced job style level.
        // The same level keys the global cache.
        int advStyleLevel = (card.IsDefaultAdvancedJob()) ? 1 : card.advancedJobInfo.styleLevel;
        yield return StartCoroutine(LoadDefaultData(defaultId, advStyleLevel, townManager));
        
        // After the load, the data is taken from the global cache and written into the card,
        // replacing any entry for this id. Nothing is written when the cache has none.
        CardModel.Param.DefaultData defaultData = (Singleton<GlobalDataManager>.IsValid()) ? Singleton<GlobalDataManager>.I.GetDefaultData(advStyleLevel, defaultId) : null;
        if (defaultData != null) {
            if (!card.defaultData.ContainsKey(defaultId)) {
                card.defaultData.Add(defaultId, defaultData);
            }
            else {
                card.defaultData[defaultId] = defaultData;
            }
        }
    }
    
    public IEnumerator LoadDefaultData(int defaultId, int styleLevel = 0, TownManager townManager = null)
    {
        // An entry already cached for this style level and id ends the coroutine without loading.
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.HasDefaultData(styleLevel, defaultId)) yield break;
        
        string path = CardModel.Param.GetDefaultDataPath(styleLevel, defaultId);
        if(townManager != null) {
            // The town manager, when given, is told the path before the request starts.
            townManager.AddSetupAsyncDownloadRequestHashList(path);
        }
        
        CardModel.Param.DefaultData defaultData = null;
        
        yield return StartCoroutine(ResourceManager.I.LoadAsync(path, this, (AssetModel asset) => {
            // TextAsset版を呼ぶ
            if (asset == null) {
                // A missing asset, or an asset with no content, sends the game to the fatal
                // out-game scene and skips the unload below.
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }
            if (null == asset.asset) {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }
            
            TextAsset textAsset = (TextAsset)asset.asset;
            
            CardModel.Param.DefaultDataJson defaultDataJson = null;
            try {
                // JSONにデコード
                // HACK:TextAssetがEncodeしているよう
                string jsonStr = Regex.Unescape(textAsset.text);
                // The text is unescaped with Regex.Unescape before deserializing. A parse error
                // also leads to the fatal scene, leaves defaultData null, and still reaches the
                // unload.
                defaultDataJson = JSONSerializer.Deserialize<CardModel.Param.DefaultDataJson>(jsonStr);
            }
            catch(System.Exception) {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }
            
            if (defaultDataJson != null)
            {
                //読み込んだ情報を基にデフォルトデータ作成
                defaultData = new CardModel.Param.DefaultData(defaultDataJson);
            }
            
            // The asset is released once parsed, so only the built DefaultData is kept.
            ResourceManager.I.Unload(path, this);
        }));
        
        // Runs after the load has finished; the value stored is null when parsing failed.
        if (Singleton<GlobalDataManager>.IsValid()) Singleton<GlobalDataManager>.I.AddDefaultData(styleLevel, defaultId, defaultData);
    }

    /// <summary>
    /// This is not an iterator, so the path is built and registered with the town manager at call
    /// time, before the returned coroutine starts. The card's extendData is set only when the load
    /// succeeds.
    /// </summary>
    public IEnumerator LoadCardExtendData(CardModel.Param card, TownManager townManager = null)
    {
        string path = card.GetExtendDataPath();
        if(townManager != null) {
            townManager.AddSetupAsyncDownloadRequestHashList(path);
        }
        return LoadExtendData(path, (CardModel.Param.ExtendData extendData) =>
            {
                card.extendData = extendData;
            });
    }

    public IEnumerator LoadWeaponExtendDatas(List<WeaponModel.Param> weapons)
    {
        // Weapons with styleId 0 or less are skipped; the others load one after another.
        for (var i = 0; i < weapons.Count; i++)
        {
            var weapon = weapons[i];
            if (weapon.styleId <= 0) {
                continue;
            }
            yield return StartCoroutine(LoadWeaponExtendData(weapon));
        }

    }

    /// <summary>
    /// Follows the same pattern as LoadCardExtendData, without town manager registration, writing
    /// into weapon.extendData.
    /// </summary>
    public IEnumerator LoadWeaponExtendData(WeaponModel.Param weapon)
    {
        string path = weapon.GetExtendDataPath();
        return LoadExtendData(path, (CardModel.Param.ExtendData extendData) =>
        {
            weapon.extendData = extendData;
        });
    }

    /// <summary>
    /// Returns ResourceManager's load coroutine directly, so nothing happens until the caller runs
    /// it, for example with StartCoroutine.
    /// </summary>
    public IEnumerator LoadExtendData(string path, System.Action<CardModel.Param.ExtendData> setExtendData) {
        return ResourceManager.I.LoadAsync(path, this, (AssetModel asset) => {
            // TextAsset版を呼ぶ
            if (asset == null) {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }
            if (null == asset.asset) {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            TextAsset textAsset = (TextAsset)asset.asset;

            try
            {
                // JSONにデコード
                // HACK:TextAssetがEncodeしているよう
                string jsonStr = Regex.Unescape(textAsset.text);
                CardModel.Param.ExtendData extendData = JSONSerializer.Deserialize<CardModel.Param.ExtendData>(jsonStr);

                // The setter runs only after a successful parse. An exception, including one
                // thrown by the setter, leads to the fatal scene.
                Util.SafeInvoke(setExtendData, extendData);
            }
            catch (System.Exception) {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }

            // Reached after a parse failure too, so the text asset is released either way, but not
            // when the asset itself was null.
            ResourceManager.I.Unload(path, this);
        });

    }

    /// <summary>
    /// Waits for the inn loader over the current deck's hand units.
    /// </summary>
    public IEnumerator LoadAsyncHandUnits()
    {
        yield return StartCoroutine(LoadUnitsForInn(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
    }

    /// <summary>
    /// Waits for the in-game loader over the current deck's hand units.
    /// </summary>
    public IEnumerator LoadAsyncHandUnitsForInGame()
    {
        yield return StartCoroutine(LoadUnitsForInGame(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits));
    }

    /// <summary>
    /// Loads area resources for the current deck's hand leader unit.
    /// </summary>
    public IEnumerator LoadLeaderUnitArea()
    {
        yield return StartCoroutine(LoadUnitForArea(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit));
    }

    /// <summary>
    /// Runs the same area load for any given unit.
    /// </summary>
    public IEnumerator LoadSpecifyUnitArea(UnitModel.Param unit)
    {
        yield return StartCoroutine(LoadUnitForArea(unit));
    }

}
