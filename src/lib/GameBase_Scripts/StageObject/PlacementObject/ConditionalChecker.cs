/*
 * Checks whether an attack, a damaging collider or a player meets the conditions configured for a
 * placement object, an enemy parameter or a treasure box. Each constructor parses comma-separated
 * ID lists and an "id:num" item list from its source, then locks the checker. A null source
 * returns before locking, so IsValidAttackable accepts every attack. While the checker is locked,
 * an attack must pass both the equipment, skill and job match (any one list matching is enough)
 * and the bound-count rule. The layer-based methods and IsValidPlayer do not consult the lock.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConditionalChecker
{

        /// <summary>
        /// A required stock item: the id to look up and the minimum num the player must hold.
        /// </summary>
        public class ItemData
        {
            public int id;
            public int num;
        }
        private List<int> attackableAccessoryIds = new List<int>();
        private List<int> attackableWeaponIds = new List<int>();
        private List<int> attackableSkillIds = new List<int>();
        private List<int> attackableJobIds = new List<int>();
        private List<int> attackableBounds = new List<int>();
        private List<string> attackableBoundsCondition = new List<string>();
        /// <summary>
        /// Stays null unless item data was given, which IsValidPlayer treats as no item condition.
        /// </summary>
        private List<ItemData> attackableItemDatas;
        private List<int> attackableElementDatas = new List<int>();
        /// <summary>
        /// Set by every constructor that gets past its null checks; UnLock clears it.
        /// </summary>
        private bool isLocking;

        public ConditionalChecker(InGameManager.PlacementObject po)
        {
            if (po == null)
            {
                return;
            }
            if (po.generateData == null)
            {
                return;
            }
            // A null field leaves its list at the empty list it was created with.
            IntParser(po.generateData.accessoryIds, ref attackableAccessoryIds);
            IntParser(po.generateData.weaponIds, ref attackableWeaponIds);
            IntParser(po.generateData.skillIds, ref attackableSkillIds);
            IntParser(po.generateData.jobIds, ref attackableJobIds);
            IntParser(po.generateData.bounds, ref attackableBounds);
            StrParser(po.generateData.boundsCondition, ref attackableBoundsCondition);
            SetupCheckItemData(po.generateData.itemData);
            IntParser(po.generateData.elementTypes, ref attackableElementDatas);
            SetUpLock();
        }

        public ConditionalChecker(QuestGenerateModel.Stage.EnemyParam sep)
        {
            if (sep == null)
            {
                return;
            }
            // Same parsing as the placement-object constructor, read straight from the enemy
            // parameter.
            IntParser(sep.accessoryIds,ref attackableAccessoryIds);
            IntParser(sep.weaponIds, ref attackableWeaponIds);
            IntParser(sep.skillIds, ref attackableSkillIds);
            IntParser(sep.jobIds, ref attackableJobIds);
            IntParser(sep.bounds, ref attackableBounds);
            StrParser(sep.boundsCondition, ref attackableBoundsCondition);
            SetupCheckItemData(sep.itemData);
            IntParser(sep.elementTypes, ref attackableElementDatas);
            SetUpLock();
        }

        public ConditionalChecker(InGameManager.TreasureBox tb)
        {
            if (tb == null)
            {
                return;
            }

            IntParser(tb.data.accessoryIds, ref attackableAccessoryIds);
            IntParser(tb.data.weaponIds, ref attackableWeaponIds);
            IntParser(tb.data.skillIds, ref attackableSkillIds);
            
            IntParser(tb.data.jobIds, ref attackableJobIds);
            IntParser(tb.data.bounds, ref attackableBounds);
            
            StrParser(tb.data.boundsCondition, ref attackableBoundsCondition);
            SetupCheckItemData(tb.data.itemData);
            IntParser(tb.data.elementTypes, ref attackableElementDatas);
            SetUpLock();
        }

        /// <summary>
        /// Example: "101:2,102:1" yields two entries, id 101 needing 2 and id 102 needing 1.
        /// Parsing stops at the first entry that lacks a ':' or has a non-integer part, keeping the
        /// entries added before it. Calling this again with a non-empty string replaces the list.
        /// </summary>
        public void SetupCheckItemData(string itemDataStr)
        {
            if (!string.IsNullOrEmpty(itemDataStr))
            {
                attackableItemDatas = new List<ItemData>();
                string[] itemDataCollection = itemDataStr.Split(',');

                foreach (string item in itemDataCollection)
                {
                    string[] id_num = item.Split(':');
                    if (id_num.Length < 2)
                    {
                        return;
                    }

                    int id;
                    int num;
                    if (!int.TryParse(id_num[0], out id) ||
                        !int.TryParse(id_num[1], out num))
                    {
                        return;
                    }

                    ItemData itemData = new ItemData();
                    itemData.id = id;
                    itemData.num = num;
                    attackableItemDatas.Add(itemData);
                }
            }
        }
        /// <summary>
        /// Null leaves the list as it was; otherwise the list is replaced and non-integer pieces
        /// are dropped, so "3,x,7" gives 3 and 7, and an empty string gives an empty list.
        /// </summary>
        private void IntParser(string data, ref List<int> list)
        {
            if (null == data)
            {
                return;
            }
            string[] stringNum = data.Split(',');
            list.Clear();
            int num = 0;
            foreach (string strNum in stringNum)
            {
                if (int.TryParse(strNum, out num))
                {
                    list.Add(num);
                }
            }
        }
        /// <summary>
        /// Same rules as IntParser, for float values.
        /// </summary>
        private void FloatParser(string data, ref List<float> list)
        {
            if (null == data)
            {
                return;
            }
            string[] stringNum = data.Split(',');
            list.Clear();
            float num = 0;
            foreach (string strNum in stringNum)
            {
                if (float.TryParse(strNum, out num))
                {
                    list.Add(num);
                }
            }
        }
        /// <summary>
        /// Keeps every piece as it is, including empty or space-padded ones, so "Equal, Less" gives
        /// "Equal" and " Less"; IsValidBoundNum reads only the first.
        /// </summary>
        private void StrParser(string data, ref List<string> list)
        {
            if (null == data)
            {
                return;
            }
            string[] stringNum = data.Split(',');
            list.Clear();
            foreach (string strNum in stringNum)
            {
                list.Add(strNum);
            }
        }

        /// <summary>
        /// Example: a locked checker with weapon list 5 accepts an attack from a player holding
        /// weapon 5 only if the bound rule also passes. Both checks run because &amp;= does not
        /// short-circuit.
        /// </summary>
        public bool IsValidAttackable(AttackCollision ac)
        {
            if (!IsLocking())
            {
                return true;
            }
            bool value = true;
            value &= IsValidAttackableConditional(ac);
            value &= IsValidBoundNum(ac);

            return value;
        }
        /// <summary>
        /// Only player attackers can pass. Lists are tried in the order accessory, weapon, skill,
        /// job; empty lists are skipped and the first match returns true. If all four lists are
        /// empty, every attack fails.
        /// </summary>
        private bool IsValidAttackableConditional(AttackCollision ac)
        {
            if (ac == null || ac.Attacker == null)
            {
                return false;
            }
            Player player = ac.Attacker as Player;
            if (player == null)
            {
                return false;
            }

            if (attackableAccessoryIds != null && attackableAccessoryIds.Count >= 1)
            {
                System.Collections.Generic.List<AccessoryModel.Param> accessoryList = player.unit.Accessories;
                for(int i=0,max=accessoryList.Count;i<max;++i)
                {
                    if (attackableAccessoryIds.Contains(accessoryList[i].accessoryId))
                    {
                        return true;
                    }
                }
            }
            if (attackableWeaponIds != null && attackableWeaponIds.Count >= 1)
            {
                if (attackableWeaponIds.Contains(player.unit.Weapon.weaponId))
                {
                    return true;
                }
            }
            if (attackableSkillIds != null && attackableSkillIds.Count >= 1)
            {
                if (attackableSkillIds.Contains(ac.skillId))
                {
                    return true;
                }
            }
            if (attackableJobIds != null && attackableJobIds.Count >= 1)
            {
                // The job is matched against the equipped weapon's type cast to int.
                if (attackableJobIds.Contains((int)player.EquipWeapon.type))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Overload for callers that have a skill id and an attacker instead of an AttackCollision.
        /// A negative skill id fails outright. A non-player attacker can still pass through the
        /// skill list, because the other three lists need a player.
        /// </summary>
        public bool IsValidAttackableConditional(int skillId, StageObject attacker)
        {
            if (skillId < 0 || attacker == null)
            {
                return false;
            }
            Player player = attacker as Player;
            if (player != null && attackableAccessoryIds != null && attackableAccessoryIds.Count >= 1)
            {
                System.Collections.Generic.List<AccessoryModel.Param> accessoryList = player.unit.Accessories;
                for (int i = 0,max=accessoryList.Count; i < max; ++i)
                {
                    if (attackableAccessoryIds.Contains(accessoryList[i].accessoryId))
                    {
                        return true;
                    }
                }
            }
            if (player != null && attackableWeaponIds != null && attackableWeaponIds.Count >= 1)
            {
                if (attackableWeaponIds.Contains(player.unit.Weapon.weaponId))
                {
                    return true;
                }
            }
            if (attackableSkillIds != null && attackableSkillIds.Count >= 1)
            {
                if (attackableSkillIds.Contains(skillId))
                {
                    return true;
                }
            }
            if (player != null && attackableJobIds != null && attackableJobIds.Count >= 1)
            {
                if (attackableJobIds.Contains((int)player.EquipWeapon.type))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Passes when the attack has no bound count (-1) or either bound list is empty. Only the
        /// first entry of each list is used, and an unknown condition string fails.
        /// </summary>
        private bool IsValidBoundNum(AttackCollision ac)
        {
             
            if (ac == null)
            {
                return false;
            }
            if (ac.BoundNum == -1 || attackableBounds.Count == 0 || attackableBoundsCondition.Count == 0)
            {
                return true;
            }
            string condition = attackableBoundsCondition[0];
            switch (condition)
            {
                case "Equal":
                    // Equal compares the count modulo m_boundColorCountMax, while Less and Greater
                    // use the raw count; with a maximum of 3, BoundNum 4 matches a configured 1.
                    if (ac.BoundNum % BoundColorBulletController.m_boundColorCountMax == attackableBounds[0])
                    {
                        return true;
                    }
                    break;
                case "Less":
                    if (ac.BoundNum < attackableBounds[0])
                    {
                        return true;
                    }
                    break;
                case "Greater":
                    if (ac.BoundNum > attackableBounds[0])
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }
            
            return false;
        }
        public bool IsLocking()
        {
            return isLocking;
        }
        /// <summary>
        /// After this, IsValidAttackable accepts every attack.
        /// </summary>
        public void UnLock()
        {
            isLocking = false;
        }
        public void SetUpLock()
        {
            isLocking = true;
        }

        /// <summary>
        /// Independent of the lock and the ID lists, this checks only who attacked. When the
        /// generate data targets monsters, the attacker must be on the Monster or MonsterAction
        /// layer. Otherwise it must be on Player or PlayerAction, or be a player whose UI slot is
        /// marked changeable.
        /// </summary>
        public bool IsValidAttackCollisionForPlacementObject(AttackCollision ac, bool IsAttackable, InGameManager.Data baseData)
        {
            if (!IsAttackable)
            {
                return false;
            }

            bool bIsMonsterTarget = false;
            if (null != baseData)
            {
                InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
                if (null != po.generateData && po.generateData.target == (int)HitTarget.Monster)
                {
                    bIsMonsterTarget = true;
                }
            }

            // Puppet attackers never count.
            if (ac == null || ac.Attacker == null || ac.Attacker.IsPuppet)
            {
                return false;
            }

            if(ac!=null&&ac.Attacker!=null)
            {
                int layer = ac.Attacker.gameObject.layer;
                bool playerChangeable = false;

                Player playerTest = ac.Attacker as Player;
                if(playerTest!=null)
                {
					int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( playerTest.PlayerSlotNo );
					// The range check keeps an unmapped slot number from indexing past
					// playerInfos.
					if( 0 <= uiSlotNo && uiSlotNo < Singleton<InGameManager>.I.InGameUI.playerInfos.Length ) {
						if (Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable)
						{
							playerChangeable = true;
						}
					}
                }

                if (bIsMonsterTarget)
                {
                    if (layer == LayerMask.NameToLayer("Monster") ||
                    layer == LayerMask.NameToLayer("MonsterAction"))
                    {
                        return true;
                    }
                }
                else
                {
                    if (layer == LayerMask.NameToLayer("Player") ||
                    layer == LayerMask.NameToLayer("PlayerAction") ||
                    playerChangeable)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the collision check, this reads the layer of the collider itself, which must
        /// carry an AttackCollision: MonsterAction for monster-targeted objects, PlayerAction
        /// otherwise.
        /// </summary>
        public bool IsValidDamageForPlacementObject(Collider collider, bool IsAttackable, InGameManager.Data baseData)
        {
            if (!IsAttackable)
            {
                return false;
            }

            bool bIsMonsterTarget = false;
            if (null != baseData)
            {
                InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
                if (null != po.generateData && po.generateData.target == (int)HitTarget.Monster)
                {
                    bIsMonsterTarget = true;
                }
            }

            AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
            if (ac == null || ac.Attacker == null || ac.Attacker.IsPuppet)
            {
                return false;
            }

            int layer = collider.gameObject.layer;
            if (bIsMonsterTarget)
            {
                if (layer == LayerMask.NameToLayer("MonsterAction"))
                {
                    return true;
                }
            }
            else
            {
                if ( layer == LayerMask.NameToLayer("PlayerAction"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any one condition passing is enough, tried in the order accessory, weapon, job, stock
        /// items, element; there is no skill check here. The item check reads the stock of the
        /// global player data rather than the given player.
        /// </summary>
        public bool IsValidPlayer(Player player)
        {
            if (player == null)
            {
                return false;
            }
            if (attackableAccessoryIds != null && attackableAccessoryIds.Count >= 1)
            {
                System.Collections.Generic.List<AccessoryModel.Param> accessoryList = player.unit.Accessories;
                for (int i = 0, max = accessoryList.Count; i < max; ++i)
                {
                    if (attackableAccessoryIds.Contains(accessoryList[i].accessoryId))
                    {
                        return true;
                    }
                }
            }
            if (attackableWeaponIds != null && attackableWeaponIds.Count >= 1)
            {
                if (attackableWeaponIds.Contains(player.unit.Weapon.weaponId))
                {
                    return true;
                }
            }
            if (attackableJobIds != null && attackableJobIds.Count >= 1)
            {
                if (attackableJobIds.Contains((int)player.EquipWeapon.type))
                {
                    return true;
                }
            }
			if(attackableItemDatas!=null&&attackableItemDatas.Count>0)
			{
				if (HasValidItem(Singleton<GlobalDataManager>.I.m_Player.stockItems))
				{
					return true;
				}
			}
            if (IsValidElementType(player))
            {
                return true;
            }
            return false;
        }
		/// <summary>
		/// Every listed item must be present with at least its count: a requirement of 101:2 passes
		/// with 3 in stock and fails with 1 or none. An empty requirement list returns true.
		/// </summary>
		private bool HasValidItem(List<ItemModel.Param> playerStockItems)
		{
			foreach (var checkData in attackableItemDatas)
			{
				ItemModel.Param data = playerStockItems.Find(o => o.iId == checkData.id);
				
				if (data != null && data.num >= checkData.num)
				{
					continue;
				}
				return false;
			}
			return true;
		}
        /// <summary>
        /// Element values of 0 or below are ignored.
        /// </summary>
        private bool IsValidElementType(Player player)
        {
            if (attackableElementDatas == null || attackableElementDatas.Count <= 0)
            {
                return false;
            }

            if (player.unit != null)
            {
                // The card's element is checked first, and a match there returns without looking
                // further.
                if (player.unit.Card != null)//Cardから属性を探す
                {
                    int elem = player.unit.Card.elementType;
                    if (elem > 0)
                    {
                        if (-1 != attackableElementDatas.FindIndex(o => o == elem))
                        {
                            return true;
                        }
                    }
                }
                {//ElementUpから属性を探す
                    // The weapon's element is consulted only when the player has no ElementUp
                    // status; with one, its element replaces the weapon's even when it does not
                    // match.
                    CharacterStatusElementUp elementUpStatus = player.GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
                    if (elementUpStatus != null)
                    {
                        int elem = (int)elementUpStatus.GetElement();
                        if (elem > 0)
                        {
                            if (-1 != attackableElementDatas.FindIndex(o => o == elem))
                            {
                                return true;
                            }
                        }
                    }
                    else if (player.unit.Weapon != null)
                    {//Weaponから属性を探す
                        int elem = player.unit.Weapon.elem;
                        if (elem > 0)
                        {
                            if (-1 != attackableElementDatas.FindIndex(o => o == elem))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
