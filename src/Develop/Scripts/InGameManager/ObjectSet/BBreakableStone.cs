/*
 * A stone that only certain accessories can break. SetupQuestData reads the allowed accessory ids
 * from the placement data. Every hit, whether it arrives as a Collider or as an AttackCollision,
 * goes through HitReaction_Impl. That method passes the hit to the base breakable reaction only
 * when the attacking Player has one of the allowed accessories equipped; otherwise it plays a
 * guard sound and effect instead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 資格チェック付き壊せる石
/// </summary>
public class QualifiedBreakableStone : BreakableObjectBase
{
    // ガード時のエフェクト
    private EffectController guardEffect;

    // 実行時に設定
    private List<int> attackableAccessoryIds = new List<int>();


    /// <summary>
    /// 破壊時のエフェクト
    /// </summary>
    public override void PlayBreakEffect()
    {
        // 何もしない.
    }

    /// <summary>
    /// 破壊時のSE
    /// </summary>
    public override void PlayBreakSE()
    {
        // 差し替え.
        Singleton<SoundManager>.I.Play( SoundManager.SE.statue, false );
    }

    /// <summary>
    /// データのセットアップ
    /// </summary>
    public override void SetupQuestData( InGameManager.PlacementObject data )
    {
        // Base setup runs first so that baseData is filled before it is read below.
        base.SetupQuestData( data );

        InGameManager.PlacementObject obj = this.baseData as InGameManager.PlacementObject;
        if( obj == null ) return ;
        if( obj.generateData == null ) return ;

        // 仕様メモ : talkEventNameにカンマ区切りで破壊可能なアクセサリIDが設定されているためここで検知する
        string eventName = obj.generateData.talkEventName;

        if( string.IsNullOrEmpty( eventName ) ) return ;

        // Example: "12,x,34" yields ids 12 and 34, because parts that fail int.TryParse, such as
        // "x" or the empty part after a trailing comma, are skipped.
        string[] idStrings = eventName.Split( ',' );

        // Clearing before filling stops ids from an earlier setup call from piling up.
        this.attackableAccessoryIds.Clear();
        foreach( string id in idStrings )
        {
            int resultInt = 0;
            if( int.TryParse( id , out resultInt ) == true )
            {
                this.attackableAccessoryIds.Add( resultInt );
            }
        }
    }


    #region BreakableObjBase Method

    /// <summary>
    /// ヒットリアクション : Collider版
    /// </summary>
    protected override void HitReaction( Collider collider )
    {
        var ac = collider.gameObject.GetComponent<AttackCollision>();
        this.HitReaction_Impl( ac );
    }

    /// <summary>
    /// ヒットリアクション : AttackCollision版
    /// </summary>
    protected override void HitReaction( AttackCollision ac )
    {
        this.HitReaction_Impl( ac );
    }

    /// <summary>
    /// ヒットリアクション
    /// </summary>
    private void HitReaction_Impl( AttackCollision ac )
    {
        if( ac == null || ac.Attacker == null ) return ;
        // With no ids configured the hit is ignored entirely, so the stone cannot be broken and
        // shows no guard reaction either.
        if( this.attackableAccessoryIds == null || this.attackableAccessoryIds.Count == 0 ) return;

        // 攻撃したキャラクターの攻撃の中で、破壊できるかをチェック
        Player player = ac.Attacker as Player;
        // Hits from attackers that are not a Player are ignored as well.
        if( player == null ) return ;
        List<AccessoryModel.Param> accParams = player.unit.Accessories;

        bool isValid = false;
        // Accessories are matched by accessoryId alone, and one match in any slot is enough to
        // allow the break.
        for( int idx = 0, mx = accParams.Count ; idx < mx ; ++idx )
        {
            // 壊せていい属性を持っていたら破壊
            if( this.attackableAccessoryIds.Contains( accParams[ idx ].accessoryId ) == true )
            {
                isValid = true;
                break ;
            }
        }

        // 壊せない属性を持っている場合はガードした時の挙動
        if( isValid == false )
        {
            this.PlayGurdReaction();
            return ;
        }

        base.HitReaction( ac );
        
    }
    #endregion


    /// <summary>
    /// ガードした時の挙動
    /// </summary>
    private void PlayGurdReaction()
    {
        Singleton<SoundManager>.I.Play( SoundManager.SE.guard );
        if( this.guardEffect != null )
        {
            Singleton<EffectManager>.I.Destroy( this.guardEffect );
            this.guardEffect = null;
        }
        // Any earlier guard effect is destroyed first, so repeated hits leave only one guard
        // effect alive.
        this.guardEffect = Singleton<EffectManager>.I.Create( EffectManager.Effect.PuzzleSwitchSkillAtk , transform );
        this.guardEffect.LocalScale = Vector3.one;
        this.guardEffect.myTransform = myTransform;
    }

}
