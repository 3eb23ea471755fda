/*
 * A beehive that sits on a BeehiveTree. Once infested, its HitObject child carries a sure-hit
 * attack credited to the parent tree, with power from the tree's generate data, defaulting to 50.
 * SetupInfestToChara reuses or adds a character's bee-infest status and initializes it with the
 * given hit.
 */
using UnityEngine;

/// <summary>
/// ハチの木:蜂の巣
/// </summary>
public class Beehive : StageObject
{
	public bool isInfest;
	public GameObject hitObject;
	public BeehiveTree parentTree;
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;
	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		hitObject = this.transform.FindChild("HitObject").gameObject;
		attackSphere = hitObject.GetComponent<SphereCollider>();
		// Keeps the hive's own collider from colliding with its attack sphere.
		Physics.IgnoreCollision(attackSphere, this.collider);
	}

	/// <summary>
	/// Needs parentTree set beforehand; BeehiveTree assigns it in its Awake.
	/// </summary>
	public void SetupInfest()
	{
		isInfest = true;
		attackCollision = hitObject.gameObject.AddComponent<AttackCollision>();//毎回追加する必要もないかも
		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, parentTree.GetAttackValueFromGenerateData(50), 100);
		attackCollision.SetupAttacker(parentTree);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20008000].hitDatas[0];
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}
	
	public CharacterStatusBeeInfest SetupInfestToChara(Character chara, AttackTable.HitData hit)
	{
		CharacterStatusBeeInfest status = chara.GetComponent(typeof(CharacterStatusBeeInfest)) as CharacterStatusBeeInfest;
		if(status == null)
		{
			status = chara.gameObject.AddComponent<CharacterStatusBeeInfest>();
		}
		status.Setup(chara, hit);
		return status;
	}
}
