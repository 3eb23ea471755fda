/*
 * Handles the end of the summon-monster status, the guard-disabled effect, recovery from shield
 * break, and passive skill lookup. Ending and removing are paired with setup calls so no stale
 * status, effect or callback is left behind.
 */
using UnityEngine;

public partial class Player : Character
{
		//　サモンズ状態終了
		public void RemoveSummonsMonsterBuff()
		{
			CharacterStatus characterStatus = GetStatus(Refer.Status.SummonsMonster);
			if(characterStatus != null)
			{
				characterStatus.End();
				RemoveStatus(Refer.Status.SummonsMonster);
			}
		}
	
		/**
		 * \brief ガード機能無効化エフェクトを生成 
		 */
		public void CreateShieldDisableEffect()
		{
			// The existing effect is destroyed first so only one disabled-guard effect is held and
			// the old handle is not lost.
			DestroyShieldDisableEffect();
			
			// 生成
			m_DisableGurdEffect = PlayEffect(SwordGuardDisableEffectId, string.Empty, Vector3.zero);
		}
		
		/**
		 * \brief ガード機能無効化エフェクトを消滅させる 
		 */
		public void DestroyShieldDisableEffect()
		{
			if(m_DisableGurdEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(m_DisableGurdEffect,true);
				// Clearing the field makes repeated calls do nothing.
				m_DisableGurdEffect = null;
			}
		}
		
		/**
		 * \brief シールド無効状態を解除する
		 */
		public void RemoveShieldDisable()
		{
			IsShieldBreak = false;
			ShieldBreakTime = 0f;
			
			if (this.onRecoveryShieldBreak != null)
			{
				// The callback runs once and is then cleared, so it fires only for this recovery.
				this.onRecoveryShieldBreak() ;
				this.onRecoveryShieldBreak = null ;
			}
			
			// ガーディアン装備時は王家Ｌｖ０戻し
			if(this.m_shieldType == Player.ShieldType.ADV_LANCER_GUARD && this.m_shieldLevel == 1 )
			{
				// Level drops from 1 back to 0 only with this shield type.
				ChangeShieldLevel(0);						
			}
		}

		/**
		 * \brief パッシブスキル取得
		 * @param category ：種類
		 */
		public override PassiveSkill GetPassiveSkill(Refer.PassiveSkillCategory category)
		{
			// Returns the first passive whose category matches, or null if none does.
			for (int i = 0; i < PassiveSkills.Count; ++i)
			{
				PassiveSkill passive = PassiveSkills[i];
				if (passive.Category == (int)category)
					return passive;
			}
			return null;
		}
}
