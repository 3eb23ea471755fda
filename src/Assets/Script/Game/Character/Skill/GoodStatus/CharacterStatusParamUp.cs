/*
 * Turns the rows that follow a hit in the attack table into passive rate conditions on the owning
 * Player, and removes them again. Setup calls InitializeConditions, which builds a SettingData
 * from the hit and passes it to SetupConditions. SetupConditions first removes whatever this
 * instance added before. It then reads the following rows, turns each into a ParamUpData and then
 * into a Condition, and adds that Condition to both the player's passiveSkillStatusRateConditions
 * and currentConditions. currentConditions is the record used to remove exactly those entries,
 * both on the next setup and in OnDestroy. Owners that are not a Player get no conditions.
 */
using System;
using System.Collections.Generic;

public abstract class CharacterStatusParamUp : CharacterStatusGoodStatus
{
    // キャラ攻撃力アップ条件
    private class Condition : PassiveSkillStatusRateCondition
    {
        // 使用可能なパラメータ群は既に用意されているので、コンストラクタに入れるだけでOKです。
        public Condition(ParamUpStatusRateCondition param)
            : base(param)
            { }
        
        // 発動条件パラメータがないことは分かっているのでここは空です。
        public override void SetupInvokeValue(Player player) {}

        // 発動条件パラメータがないため、スキル効果を常に有効化しておけば
        // 攻撃力アップが有効となります。
        public override bool IsEffective(Player player) { return true; }
    }
    /// <summary>
    /// These are the conditions this instance has put into the player's list. Keeping the exact
    /// objects lets RemoveCurrentConditions take out only these, leaving other skills' entries in
    /// place.
    /// </summary>
    List<CharacterStatusParamUp.Condition> currentConditions = new List<CharacterStatusParamUp.Condition>();



    protected CharacterStatusParamUp()
        : base()
    {}

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup( owner , hit );
        InitializeConditions();
    }

    public override void Setup(Character owner, AttackTable.HitData hit, int effectId)
    {
        base.Setup(owner, hit, effectId);
        InitializeConditions();
    }

    /// <summary>
    /// SetupConditionsを呼び出す。
    /// このクラスを継承したクラスで上記を呼び出すため呼び出しやすいように用意。
    /// </summary>
    protected virtual void InitializeConditions()
    {
        SetupConditions(new SettingData(hit));
    }
    /// <summary>
    /// 発動条件の作成
    /// </summary>
    protected void SetupConditions( SettingData setting )
    {
        // Clearing first means that running setup again replaces the earlier conditions instead of
        // stacking duplicates in the player's list.
        RemoveCurrentConditions();

        Player player = this.owner as Player;
        if( player == null ) return; // CharacterEnemyでは呼ばないものとする

        // Returns null only when the attack has no row list. In that case nothing is added, and
        // the earlier conditions stay removed.
        System.Collections.Generic.List<ParamUpData> paramUpDatas = GetParamUpDatas( setting );

        if( paramUpDatas == null ) return;


        foreach( ParamUpData paramUpData in paramUpDatas )
        {
            Condition condition = CreateCondition( paramUpData.category , paramUpData.rate );
            if (condition == null)
            {
                continue;
            }

            player.passiveSkillStatusRateConditions.Add( condition );
            currentConditions.Add( condition );
        }
    }

    private List<ParamUpData> GetParamUpDatas( SettingData setting )
    {
        // The rows are looked up through this status's hit field by its attackId; the setting only
        // supplies the start position and the count.
        List<AttackTable.HitData> sourceSkillStatus = AttackTable.Datas[hit.attackId].hitDatas;

        if( sourceSkillStatus == null ) return null;
        
        List<ParamUpData> paramUps = new List<ParamUpData>( setting.paramUpDataNum );

        // Reads paramUpDataNum rows, starting just after this hit's own row. Example: orderId 2
        // and num0 3 on a 5-row attack read rows 3 and 4. The third pass finds Count 5 <= 5 and
        // adds nothing, so the list can be shorter than requested.
        int startLoopNo = setting.orderNo + 1;
        for( int i = 0 ; i < setting.paramUpDataNum ; ++i )
        {
            if( sourceSkillStatus.Count <= startLoopNo ) continue;

            paramUps.Add( CreateParamUpData( sourceSkillStatus[ startLoopNo ] ) );
            ++startLoopNo;
        }

        return paramUps;
    }

    /// <summary>
    /// 派生先によって何番目を使用するか変わるので、その時の引数を調整するために。
    /// </summary>
    protected virtual ParamUpData CreateParamUpData( AttackTable.HitData hit )
    {
        return new ParamUpData( hit );
    }

    /// <summary>
    /// キャラ攻撃力アップ条件の作成
    /// </summary>
    private Condition CreateCondition( Refer.PassiveSkillParameterUpCategory category , int rate )
    {
        ParamUpStatusRateCondition param = new ParamUpStatusRateCondition();

        // The list has six slots, all zero. Only slot 1 (the category) and slot 2 (the rate) carry
        // values; the other slots are passed as zero.
        const int PARAMETER_COUNT = 6; // SetupParameter呼び出し時に使用。
        List<int> parameters = new List<int>( PARAMETER_COUNT );

        for( int i = 0 ; i < PARAMETER_COUNT ; ++i )
        {
            // 0でもセットする必要があるので0で初期化
            parameters.Add( 0 );
        }

        // 必要な情報を設定
        parameters[ 1 ] = ( int )category;
        parameters[ 2 ] = rate;

        param.SetupParameter( parameters , string.Empty );

        return new Condition( param );
    }

    /// <summary>
    /// 今発生しているステータスバフの削除
    /// </summary>
    private void RemoveCurrentConditions()
    {
        Player player = this.owner as Player;
        if( player == null ) return; // CharacterEnemyでは呼ばないものとする

        foreach( CharacterStatusParamUp.Condition condition in currentConditions )
        {
            // Removal is by object reference, so only the instances created by this status are
            // removed.
            player.passiveSkillStatusRateConditions.Remove( condition );
        }
        currentConditions.Clear();
    }

    protected override void OnDestroy()
    {
        // Removes this status's conditions from the player when it is destroyed, so they stop
        // applying once the status is gone.
        RemoveCurrentConditions();

        base.OnDestroy();
    }

    // セットアップ情報
    protected class SettingData
    {
        public int orderNo;
        public int paramUpDataNum;

        public SettingData( AttackTable.HitData hit )
        {
            // orderId is this hit's position in the attack's row list, and num0 is how many of the
            // following rows hold parameter ups.
            orderNo = hit.orderId;
            paramUpDataNum = hit.num0;
        }
        public SettingData( QuestGenerateModel.Attack.HitInfo hit )
        {
            orderNo = hit.orderId;
            paramUpDataNum = hit.num0;
        }
    }

    // 複数ヒットのバフで使用する情報
    protected class ParamUpData
    {
        public Refer.PassiveSkillParameterUpCategory category;
        public int rate;

        public ParamUpData( AttackTable.HitData hit )
        {
            // On each following row, num0 picks the category and num1 the rate. Derived classes
            // can read other fields by overriding CreateParamUpData.
            category = ( Refer.PassiveSkillParameterUpCategory )hit.num0;
            rate = hit.num1;
        }
    }
}
