/*
 * A press switch that, on its first validation, resets every stage move object, then resets every
 * press switch half a second later, and after another half second reloads the current stage.
 */
using UnityEngine;
using System.Collections;

public class ResetSwitch : PressSwitch {

	protected override void Validate(){
		// Already valid means the reset coroutine has started, so it is not started again.
		if(IsValid) return;
		base.Validate();
		StartCoroutine(Reset());
	}

	protected override void InvalidSE(){
	}

	IEnumerator Reset(){
		foreach (MoveObject mo in Singleton<StageManager>.I.moveObjects) {
			mo.Reset();
		}
		yield return new WaitForSeconds(0.5f);
		foreach(SwitchBase sw in Singleton<StageManager>.I.switchs){
			PressSwitch psw = sw as PressSwitch;
			if(psw == null) continue;
			psw.Reset();
		}
		yield return new WaitForSeconds(0.5f);
		Singleton<StageManager>.I.IsFirstStage = false;
		Singleton<StageManager>.I.ChangeStage(Singleton<StageManager>.I.CurrentStage.data.stageId, -1, Vector3.forward);
	}
}
