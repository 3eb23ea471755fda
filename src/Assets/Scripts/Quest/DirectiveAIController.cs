/*
 * Runs a player character with two AI models from quest data, slot 0 and slot 1, one of them
 * active at a time. A click on the character's icon toggles a pending request in the runtime AI's
 * ChangeIndex parameter and records the local player character's position. ChangeDirectiveAIIndex
 * moves a pending request into changeAIIndex, and MyLateUpdate then swaps the model and rebuilds
 * the runtime controller. The controller also scores enemy-team encampment battle stones in the
 * sensor area as hate targets, and it adds hate from damage only when the AI's IsHateDamage
 * parameter allows it.
 */
using UnityEngine;
using System.Collections.Generic;
using FriendAI;

public class DirectiveAIController : PlayableAIController {
    /// <summary>
    /// Effect id that PlayDefendEffect passes to owner.PlayEffect.
    /// </summary>
    public const int EFFECT_ID_DEFEND = 12778;

    /// <summary>
    /// Icon from the in-game UI for this player's slot; it stays null when the owner is not a
    /// Player, and both click handlers are attached to it in Start.
    /// </summary>
    private UI_InGamePlayer charaIcon = null;

    // 優先するAIのインデックス
    private int aiIndex = 0;
    // 最優先AI
    private DirectiveAIModel[] aiModelList = new DirectiveAIModel[2] { null, null };
    // AIの最優先を変更する
    private int changeAIIndex = -1;

    // 指定位置
    private Vector3 keepPosition = Vector3.zero;

    // 守る人を守るためのエフェクト
    private EffectController defendEffect = null;

    protected override void Start() {
        base.Start();

        // Runs after base.Start so the runtime AI's TargetMode parameter can be read; if no
        // runtime controller exists yet, targetMode keeps its earlier value.
        SetTargetMode();

        var player = this.owner as Player;
        if (player != null) {
            // DirectiveAIType mirrors the selected slot and is updated again by ChangeAI and
            // SwitchAI.
            player.DirectiveAIType = aiIndex;

            this.charaIcon = Singleton<InGameManager>.I.InGameUI.playerInfos[player.PlayerSlotNo];
            if (this.charaIcon != null) {
                // One click fires both handlers: SwitchAI requests the other AI, and
                // SetKeepMyCharaPos stores the local player's position, not this owner's.
                charaIcon.OnClickedIcon += SwitchAI;
                charaIcon.OnClickedIcon += SetKeepMyCharaPos;
                charaIcon.SetDirectiveAIIconActive(true);
                // These sprite calls read both aiModelList entries, so SetupAIController must have
                // filled slots 0 and 1 before Start runs.
                this.ChangeAIBaseIconSprite();
                this.ChangeAIIconOffSprite(this.aiIndex);
                this.ChangeAIIconOnSprite(this.aiIndex);
            }
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Removes the same handlers Start added, so the UI stops calling into a destroyed
        // controller.
        if(this.charaIcon != null) {
            this.charaIcon.OnClickedIcon -= SetKeepMyCharaPos;
            this.charaIcon.OnClickedIcon -= SwitchAI;
            this.charaIcon = null;
        }
    }

    public override void SetupAIController(Refer.WeaponType weaponType, int aiid) {
        var player = this.owner as Player;
        // Each info's orderNo picks its slot and must be 0 or 1; the first info for a slot wins
        // and later ones are ignored.
        List<QuestGenerateModel.PlayableAIInfo> aiInfoList = Singleton<InGameManager>.I.LookUpPlayableAIInfoList(player.unit.Card);
        foreach (var info in aiInfoList) {
            if (this.aiModelList[(int)info.orderNo] == null) {
                // Every model shares this weaponType; the AI asset comes from "AISystem/Player/"
                // plus the info's asset name.
                this.aiModelList[(int)info.orderNo] = new DirectiveAIModel(weaponType, info.assetType, info, this.GetAIController(AssetModel.FriendAI.GetAIAssetPath("AISystem/Player/" + info.aiAssetName)));
            }
        }

        // The active model must exist for aiIndex (initially 0), or the next line dereferences
        // null.
        this.aiModel = this.aiModelList[this.aiIndex];
        this.SetupAIController(this.aiModelList[this.aiIndex].AIController);
    }

    /// <summary>
    /// Writes the request straight into ChangeIndex and updates the icons and DirectiveAIType at
    /// once; aiIndex itself only changes after ChangeDirectiveAIIndex and MyLateUpdate run.
    /// </summary>
    public void ChangeAI(int index) {
        if (this.aiRuntimeController != null) {
            var type = this.aiRuntimeController.controller.GetParameter("ChangeIndex") as AISystem.IntParameter;
            if (type != null) {
                type.Value = index;
                this.ChangeAIIconOffSprite(index);
                this.ChangeAIIconOnSprite(index);

                var player = this.owner as Player;
                if (player != null) {
                    player.DirectiveAIType = index;
                }
            }
        }
    }

    public void SwitchAI() {
        if (this.aiRuntimeController != null) {
            var type = this.aiRuntimeController.controller.GetParameter("ChangeIndex") as AISystem.IntParameter;
            if (type != null) {

                // A negative value means no request is pending, so the opposite of the active slot
                // is asked for, e.g. aiIndex 0 gives 1; a pending 1 flips back to 0, the slot
                // already in use.
                if (type.Value < 0) {
                    type.Value = 1 - this.aiIndex;
                } else {
                    type.Value = 1 - type.Value;
                }

                this.ChangeAIIconOffSprite(type.Value);
                this.ChangeAIIconOnSprite(type.Value);

                var player = this.owner as Player;
                if (player != null) {
                    player.DirectiveAIType = type.Value;
                }
            }
        }
    }

	// AIの種類を変更の指示確認
    public void ChangeDirectiveAIIndex() {
        // Takes a pending request out of ChangeIndex and resets the parameter to -1 so the same
        // request is not taken twice.
        if (this.aiRuntimeController != null) {
            var type = this.aiRuntimeController.controller.GetParameter("ChangeIndex") as AISystem.IntParameter;
            if (type != null && type.Value >= 0) {
                this.changeAIIndex = type.Value;
                type.Value = -1;
            }
        }
    }
    // 変更するものがあれば処理する
    public override void MyLateUpdate() {
        // Applies at most one stored change per late update and clears it so the model is rebuilt
        // only once.
        if (this.changeAIIndex >= 0) {
            this.aiIndex = this.changeAIIndex;
            this.changeAIIndex = -1;
            this.OnChangedAIId(this.aiIndex);
        }
    }

    // AIが変更された
    public void OnChangedAIId(int index) {
        // Destroys the current runtime AI and builds it again from the chosen model's controller;
        // aiRuntimeController must not be null here.
        this.aiModel = this.aiModelList[index];
        this.aiRuntimeController.DestroyAIController();
        this.aiRuntimeController.originalController = this.aiModelList[index].AIController;
        this.aiRuntimeController.SetAIController();
    }

    private void ChangeAIIconOnSprite(int index) {
        // Only the selected slot gets an icon name and the other gets an empty string; e.g. index
        // 1 gives front "" and back set to model 1's active icon, and an index other than 0 or 1
        // leaves both empty.
        string front = (index !=0) ? string.Empty : this.aiModelList[0].GetActiveIconName();
        string back = (index !=1) ? string.Empty : this.aiModelList[1].GetActiveIconName();
        this.charaIcon.ChangeDirectiveAIIconOnSprite(front, back);
    }

    private void ChangeAIIconOffSprite(int index) {
        // Same slot selection as ChangeAIIconOnSprite, using the inactive icon names.
        string front = (index !=0) ? string.Empty : this.aiModelList[0].GetDeactiveIconName();
        string back = (index !=1) ? string.Empty : this.aiModelList[1].GetDeactiveIconName();
        this.charaIcon.ChangeDirectiveAIIconOffSprite(front, back);
    }

    private void ChangeAIBaseIconSprite() {
        string front = this.aiModelList[0].GetBaseIconName();
        string back = this.aiModelList[1].GetBaseIconName();
        this.charaIcon.ChangeDirectiveAIBaseIconSprite(front, back);
    }

    private void SetKeepPos() {
        // Uses this owner's own position, unlike SetKeepMyCharaPos, which uses the local player
        // character.
        this.keepPosition = this.owner.myTransform.position;
    }

    private void SetKeepMyCharaPos() {
        this.keepPosition = Singleton<CharacterManager>.I.myChara.myTransform.position;
    }

    private void UpdateKeepPos() {
        if (this.aiRuntimeController != null) {
            // Copies the stored keep position into the runtime AI's KeepPos parameter when that
            // parameter exists.
            var type = this.aiRuntimeController.controller.GetParameter("KeepPos") as AISystem.Vector3Parameter;
            if (type != null) {
                type.Value = this.keepPosition;
            }
        }
    }

    private void SetDistance() {
        if (this.aiRuntimeController != null) {
            var type = this.aiRuntimeController.controller.GetParameter("Distance") as AISystem.FloatParameter;
            if (type != null) {
                // Sends the current sensor radius to the AI; owner.SensorArea must not be null.
                type.Value = this.owner.SensorArea.radius;
            }
        }
    }

    public void PlayDefendEffect() {
        // The effect is sized only when the owner is a Player; other owners get it at its default
        // size.
        this.defendEffect = this.owner.PlayEffect(EFFECT_ID_DEFEND, this.owner.name, Vector3.zero);
        if (this.defendEffect != null && this.owner is Player) {
            var player = this.owner as Player;
            float aiRate = 1f;
            // The rate comes from CurrentAIInfo for a PlayableAIController, from the shared
            // friendAIInfo for a FriendAIController, and is 1 otherwise.
            if (this.owner.controller is PlayableAIController) {
                aiRate = CurrentAIInfo.sensorAreaUpRate;
            } else if (this.owner.controller is FriendAIController) {
                aiRate = FriendAIController.friendAIInfo.sensorAreaUpRate;
            }
            var size = player.GetSensorRadiusSkilled(player.GetWeaponDefaultRadius()) * aiRate;
            // Start size is half of radius times rate, e.g. skilled radius 10 and rate 1.5 give
            // 15, then 7.5.
            this.defendEffect.SetParticleStartSize(size / 2f);
        }
    }

    public void StopDefendEffect() {
        if (this.defendEffect != null) {
            this.owner.StopEffect(this.defendEffect);
            // Clearing the field makes a second StopDefendEffect call do nothing.
            this.defendEffect = null;
        }
    }

    protected override void UpdateSensorInside() {
        if (this.owner.SensorArea == null) {
            return;
        }
        IState state = this.owner.StateContext.CurrentState;
        Character.StateID current = (Character.StateID)state.GetID();
        // The sensor lists are refreshed only in idle and move states; in any other state the
        // lists from the last refresh stay in use.
        switch (current) {
        case Character.StateID.Idle:
        case Character.StateID.Move:
        case Character.StateID.MoveToPos:
        case Character.StateID.MoveAction:
        case Character.StateID.MoveSync:
            // Resets the radius to GetSensorRadius on every refresh, overwriting whatever value it
            // held before.
            this.owner.SensorArea.radius = this.owner.GetSensorRadius();
            this.insideCharacters = this.owner.SensorArea.GetCharactersInside(this.owner.SensorArea.FilterOtherTeamId);
            // さくの城門とのヘイト値のために追加
            if (this.insideObjects.Count > 0) {
                // Removes each old object's hate so that object hate is rebuilt from scratch;
                // UpdateHate adds it again for objects still in range.
                foreach(var obj in this.insideObjects) {
                    this.owner.RemoveFromHateMap(obj);
                }
                this.insideObjects.Clear();
            }
            // Only enemy-team encampment battle stones pass FilterOtherTeamIdObject into the list.
            this.insideObjects = this.owner.SensorArea.GetPlacementObjectsInside(ref this.insideObjects, FilterOtherTeamIdObject);
            break;
        }
    }

    private bool FilterOtherTeamIdObject(StageObject owner, StageObject target) {
        // Accepts a target only if it is an EncampmentBattleStone and its TeamID differs from the
        // owner's.
        if (target is EncampmentBattleStone && owner.TeamID != target.TeamID) {
            return true;
        }
        return false;
    }

    protected override void UpdateHate() {
        if (this.isActiveAndEnabled && 0 < this.insideObjects.Count) {
            foreach (var targetPlacement in this.insideObjects) {
                if (targetPlacement == null || targetPlacement.IsDead()) continue;
                if (!this.owner.IsMatchedRerationShip(targetPlacement, Relationship.Type.Enemy)) continue;
                // Objects already in the hate map are skipped, so each object gets its hate once
                // per sensor refresh instead of building up every update.
                if (this.owner.ContainsHateMap(targetPlacement)) continue;

                // Defaults to 0.1 unless the runtime AI defines ObjectHate.
                float plus = 0.1f;
                if (this.aiRuntimeController != null) {
                    var type = this.aiRuntimeController.controller.GetParameter("ObjectHate") as AISystem.FloatParameter;
                    if (type != null) {
                        plus = type.Value;
                    }
                }
                this.owner.AddHate(targetPlacement, 0f, plus);
            }
        }

        // Runs the base hate update even when the component is inactive or no objects are inside.
        base.UpdateHate();
    }

    protected override bool IsHitRaycastTarget() {
        // 破壊対象に対して判定
        // 味方という事で多少甘めに見てます(9.0f)
        if (this.owner.TargetObject is PlacementObject) {
            // The height is dropped, so the ray is horizontal and only as long as the horizontal
            // distance to the target.
            Vector3 rayDirection = this.owner.TargetObject.GetCenterPosition() - this.owner.GetCenterPosition();
            rayDirection.y = 0f;

            Ray ray = new Ray(this.owner.GetCenterPosition(), rayDirection);
            RaycastHit hit = new RaycastHit();
            // Only the Stage and StageObject layers can stop the ray.
            int layerMask = (1 << LayerMask.NameToLayer("Stage") | 1 << LayerMask.NameToLayer("StageObject"));
            if (Physics.Raycast(ray, out hit, rayDirection.magnitude, layerMask)) {
                // A battle stone in the way does not count as a block.
                if (hit.transform.gameObject.GetComponent<EncampmentBattleStone>() != null) {
                    return false;
                }
                // A hit within 3 units of the target's center does not count as a block, e.g. a
                // hit 2 units away gives 4 < 9 and returns false.
                if ((this.owner.TargetObject.GetCenterPosition() - hit.point).sqrMagnitude < (3f * 3f)) {
                    return false;
                }
                return true;
            }
        }
        // Also reached when the target is a placement object but the ray hits nothing.
        return this.owner.IsHitRaycastTarget();
    }

    private void SetTargetMode() {
        if (this.aiRuntimeController != null) {
            var type = this.aiRuntimeController.controller.GetParameter("TargetMode") as AISystem.IntParameter;
            // Defaults to MaxHate when the AI has no TargetMode parameter.
            this.targetMode = (type != null) ? (ControllerBase.TargetMode)type.Value : ControllerBase.TargetMode.MaxHate;
        }
    }

    public override void OnDamage(DamageData damage) {
        if (this.aiRuntimeController != null) {
            // Damage is forwarded to the runtime AI before any check, even when the attacker is
            // not a Character.
            this.aiRuntimeController.InvokeDamage(damage);
        }

        var attacker = damage.Attacker as Character;
        if (attacker == null) {
            return;
        }

        // ダメージヘイト制がオフは以降処理を行わない
        bool isHateDamage = true;
        if (this.aiRuntimeController != null) {
            var type = this.aiRuntimeController.controller.GetParameter("IsHateDamage") as AISystem.BoolParameter;
            if (type != null) {
                isHateDamage = type.Value;
                // Enabling damage hate also forces MaxHate mode; if the parameter is missing, hate
                // is still added but the mode stays as it is.
                if (isHateDamage) {
                    this.targetMode = ControllerBase.TargetMode.MaxHate;
                }
            }
        }
        
        if (isHateDamage) {
            //　受けたダメージヘイト計算
            float damageHate = attacker.AddHatePlus;
            int totalDamageValue = damage.DamageValue + damage.ElementDamageValue;
            // Hate is AddHatePlus plus ratio times total damage, or plus 1 when the total is 0 or
            // less; e.g. plus 5, ratio 0.5 and 80+20 damage give 55, and zero damage gives 6.
            damageHate += (totalDamageValue > 0) ? attacker.AddHateRatio * totalDamageValue : 1;
            this.owner.AddHate(attacker, 0, damageHate);
        }
    }
}
