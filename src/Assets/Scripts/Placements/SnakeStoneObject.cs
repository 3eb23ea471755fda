/*
 * A stone that spawns a fire effect with a growing hitbox every five seconds of 3D time. Update
 * counts time, replaces the old fire with a new prefab instance under fireRoot, and gives it a
 * sure-hit AttackCollision. An iTween value tween then calls OnUpdateFileHitBox for half a second
 * to stretch the box forward.
 */
using UnityEngine;

/// <summary>
/// スネークストーンの当たり判定クラス
/// </summary>
public class SnakeStoneObject : PlacementObject
{
	/// <summary>
	/// 攻撃データのインデックスキー
	/// </summary>
	private const int ATTACK_DATA_INDEX_KEY = 20002000;

	[SerializeField]
	private Transform fireRoot = null;

	/// <summary>
	/// 攻撃カウント
	/// </summary>
	float counter = 0;

	/// <summary>
	/// 次の発射定数
	/// </summary>
	float spaceTime = 5;

	/// <summary>
	/// 炎のオブジェクト
	/// </summary>
	GameObject fireObj;

	/// <summary>
	/// 当たり判定
	/// </summary>
	private AttackCollision ac;
	/// <summary>
	/// 当たり判定
	/// </summary>
	private BoxCollider bx;

	/// <summary>
	/// スタート
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// Looks the child up by name, replacing any value assigned in the inspector.
		this.fireRoot = myTransform.FindChild("obj_00020012fire");
	}

	/// <summary>
	/// アップデート
	/// </summary>
	protected override void Update()
	{
		// The counter starts at 0, so the first fire appears only after more than 5 seconds.
		if (this.counter > this.spaceTime)
		{

			// エフェクト生成
			if (this.fireObj != null)
			{
				Object.Destroy(this.fireObj);
				this.fireObj = null;
			}
			this.ac = null;
			this.counter = 0;
			this.bx = null;

			this.fireObj = (GameObject)Object.Instantiate(Resources.Load("Weapon/Prefabs/bullet/wep_blt_obj_00020012fire"));
			this.fireObj.transform.parent = this.fireRoot;
			this.fireObj.transform.localPosition = new Vector3(0, 0, 0);
			this.fireObj.transform.localRotation = Quaternion.identity;
			this.fireObj.transform.localScale = new Vector3(1, 1, 1);
			this.ac = this.fireObj.AddComponent<AttackCollision>();
			this.bx = (BoxCollider)this.fireObj.GetComponent(typeof(BoxCollider));
			// Zero depth at spawn; the tween grows it.
			this.bx.size = new Vector3(1f, 1f, 0f);

			ac.SetCollisionData(4f, this.bx.center, this.bx.size, GetAttackValueFromGenerateData(100), 100);

			ac.SetupAttacker(this);
			ac.attack.IsSurehit = true;
			if (AttackTable.Datas.ContainsKey(ATTACK_DATA_INDEX_KEY))
			{
				ac.hit = AttackTable.Datas[ATTACK_DATA_INDEX_KEY].hitDatas[0];
			}
			// iTween calls the update method by name, so the string must match the method's name.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateFileHitBox"));
		}

		this.counter += Singleton<TimeManager>.I.DeltaTime3D;

		base.Update();
	}

	/// <summary>
	/// 当たり判定の更新処理
	/// </summary>
	void OnUpdateFileHitBox(float rate)
	{
		// The box reaches 3 units at rate 1. The centre sits at half the depth, so the box runs
		// forward from the origin: rate 0.5 gives depth 1.5, centre 0.75.
		this.bx.size = new Vector3(1f, 1.0f, rate * 3f);
		this.bx.center = new Vector3(0f, 0, (this.bx.size.z * .5f));
	}

}
