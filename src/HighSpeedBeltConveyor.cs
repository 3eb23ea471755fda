/*
 * Belt conveyor whose Start runs the base setup first, then overrides the belt speed to 5.
 */
using UnityEngine;

public class HighSpeedBeltConveyor :
    BeltConveyor
{
	//=========================================================================
	///	Unity標準関数定義
	//=========================================================================
	protected override void Start()
	{
        base.Start();
        //ベルトレートのデフォルトを変更
        speed = 5.0f;
	}
}
