/*
 * A skill pumpkin bomb that only its own shooter can trigger. IsValidCollision replaces the parent
 * checks with a shooter match, a stage state check and CheckPlayerStatus. Hit plays the skill with
 * the skill voice off and clears IsChangeAmbientColor on myChara before destroying the bomb.
 */
using UnityEngine;

// ■自分自身に当たるとスキル実行するPumpkinBomb

public class PumpkinBombPlaySkillMyself : PumpkinBombPlaySkill
{
	public PumpkinBombPlaySkillMyself()
	{
	}

    /// <summary>
    /// Does not call the parent, so the Friend, born-state, helper and UserController checks are
    /// skipped.
    /// </summary>
    protected override bool IsValidCollision( Collider collider )
    {
        Player player = collider.GetComponent<Player>();
        if( null == player ) {
            return false;
        }
        if( player != shooter ) {
            return false;
        }

        if( Singleton<StageManager>.IsValid() ) {
            // Skipped when no StageManager exists.
            if( Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3 ) {
                return false;
            }
        }
        if( !CheckPlayerStatus(player) ) {
            return false;
        }

        return true;
    }

    protected override void Hit( Character character )
    {
        if( execSkill ) {
            return;
        }

        Player player = character as Player;
        if( null == player ) {
            return;
        }

        UserController cont = player.controller as UserController;
        if( null != cont ) {
            cont.ResetCharge( false );
            cont.InvalidatePunicon();
        }
        player.Idle();

        Character.PlaySkillParam param = new Character.PlaySkillParam();
        param.skillVoice = false;
        player.PlaySkill( GetSkillId(), param );

        // Set on CharacterManager's myChara, not on the player argument.
        Singleton<CharacterManager>.I.myChara.IsChangeAmbientColor = false;
        execSkill = true;

        GameObject.Destroy( gameObject );
    }
}
