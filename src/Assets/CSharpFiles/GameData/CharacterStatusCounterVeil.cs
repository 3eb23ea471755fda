/*
 * Stacking parameter-up status. Each Setup up to setupLimit (hit.num1, or 3 by default) adds one
 * stack, and the stack count multiplies the rate built in CreateParamUpData. Further Setups only
 * reset the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusCounterVeil : CharacterStatusParamUp {
	private int setupNum = 0;
	private int setupLimit = 3;

//メソッド
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// カウンターベイルの付加回数が規定回数以内のとき重複する
		// 規定回数をhitDataの発動回数から参照するように変更
		if( 0 < hit.num1 ) {
			setupLimit = hit.num1;
		}
		// With a limit of 3, the fourth application only restarts the timer and keeps three
		// stacks.
		if( setupLimit <= setupNum ) {
			ResetTimer();
			return;
		}
		setupNum++;

		base.Setup( owner, hit, hit.num2 );
	}


	//親クラスから設定
	protected override int GetStatusId()
	{
		return (int)Refer.Status.CounterVeil;
	}

	protected override CharacterStatusParamUp.ParamUpData CreateParamUpData( AttackTable.HitData hit ) {
		CharacterStatusParamUp.ParamUpData data = new CharacterStatusParamUp.ParamUpData( hit );
		// The third stack turns a row rate r into 3r.
		data.rate = data.rate * setupNum;
		return data;
	}



	//=================================================================================
	//　カウンタベイル専用のバフエフェクト処理
	//=================================================================================
	public static void GetEffectIds( QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids ) {
		// Only num2 is listed, which is the effect id Setup passes to the base.
		if( 0 < hitInfo.num2 ) {
			ids.Add( hitInfo.num2 );
		}
	}

	//=================================================================================
	//　カウンタベイル専用のバフSE処理
	//=================================================================================
	public static void GetSeNameList( QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList ) {

	}
}
