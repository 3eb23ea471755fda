/*
 * Every 7 seconds of game time, Update clears the previous round and spawns a new one. Each round
 * is a 2-second attack box on the StageAction layer plus three steam effects at fixed local
 * positions. DestroySteam removes both parts, and OnDestroy calls it so neither outlives the
 * panel. The first burst comes 7 seconds after the panel starts, not at once.
 */
using UnityEngine;

public class SteamPanel : PlacementObject
{
	private AttackCollision ac;
	private const int steamNum = 3;
	private EffectController[] steams = new EffectController[3];
	private Vector3[] steamPosies = new Vector3[3];
	
	private float timer = 0.0f;
	
	protected override void Start()
	{
		base.Start();
		// Three emitters spaced 0.48 apart along x and centred on the panel, one per steamNum
		// slot.
		steamPosies[0] = new Vector3(0.48f,-0.048f,0.038f);
		steamPosies[1] = new Vector3(0.0f,-0.048f,0.038f);
		steamPosies[2] = new Vector3(-0.48f,-0.048f,0.038f);
	}
	
	protected override void Update()
	{
		base.Update();
		
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		
		if(timer >= 7.0f)
		{
			DestroySteam();
			CreateSteam();
			timer = 0;
		}
		
	}
	
	private void CreateSteam()
	{
		// Attack id 20004000 must be in the table, or the lookup fails before anything spawns.
		AttackTable.Data data = AttackTable.Datas[20004000];
		ac = AttackCollision.CreateAttackBoxCollision(this,gameObject,data,0, Vector3.zero,Vector3.one,string.Empty,2.0f);
		ac.SetCollisionData(2.0f, new Vector3(0,0.5f,0), new Vector3(2.0f,1.0f,1.0f), GetAttackValueFromGenerateData(100), 100);
		ac.SetupAttacker(this);
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");
		
		int count = 0;
		foreach(Vector3 v in steamPosies)
		{
			EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Steam, myTransform);
			steams[count] = effect;
			steams[count].transform.parent = myTransform;
			steams[count].transform.localPosition = v;
			steams[count].LocalScale = myTransform.localScale;
			count++;
		}
	}
	
	private void DestroySteam()
	{
		if(ac != null)
		{
			Destroy(ac.gameObject);
			ac = null;
		}
		
		for(int i=0; i<steamNum; i++)
		{
			Singleton<EffectManager>.I.Destroy(steams[i]);
			steams[i] = null;
		}
	}
	
	protected override void OnDestroy()
	{
		DestroySteam();
		
		base.OnDestroy();
	}
}
