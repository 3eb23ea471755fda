/*
 * Moves this object up and down along local Z around its start position, amplitude 1, one sine
 * cycle per 2 units of timer.
 */
using UnityEngine;

public class UI_AreaEventShip : MonoBehaviour 
{
	private float timer = 0f;
	
	private Vector3 localBasePos;

	void Start()
	{
		localBasePos = transform.localPosition;
	}
	
	private void Update()
	{
		// 上下移動
		transform.localPosition = localBasePos + new Vector3(0, 0, Mathf.Sin(Mathf.Deg2Rad * timer * 180f) * 1f);
		
		// 経過時間更新
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		
		if(timer > 360f) timer -= 360f;
	}
}
