/*
 * Object monster that circles a centre point as a satellite of a Monster_2101 parent and moves
 * without gravity. It requests its satellite values from the parent through SetSatelliteParam,
 * then places itself each update by rotating a fixed distance around the centre.
 */
using UnityEngine;

//-------------------------------------------
// Monster_2101の衛星
//-------------------------------------------
public class Monster_2110 : ObjectMonster
{
	// 衛生関連パラメータ
	public Vector3 SatellitePos { get; set; }
	public float SatelliteAngle { get; set; }
	public float SatelliteSpeed { get; set; }
	public float SatelliteDistance { get; set; }


	private Monster_2101 parentMonster2101;	// 2101
	private float updateTimer;				// 位置調整用カウンター
	private bool isSetSatelliteParam;		// 衛星用パラメータが設定済みか？

	protected override void Awake()
	{
		base.Awake();
		this.sizeType = Monster.SizeType.Large;
	}

	protected override void Start()
	{
		base.Start();
		this.IsGravity = false;
		this.isSetSatelliteParam = false;
	}

	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		bool result = base.SetParentMonster(parent, parentTransform);
		this.parentMonster2101 = this.parentMonster as Monster_2101;
		return result;
	}

	public override void UpdatePosition()
	{
		if (this.parentMonster2101 != null)
		{
			// 追加時に使う衛星用パラメータ取得
			if (!this.isSetSatelliteParam)
			{
				// Retried on each update until the parent reports success.
				this.isSetSatelliteParam = this.parentMonster2101.SetSatelliteParam(this);
			}
		}
		else
		{
			// 親が死んでいたら位置調整しない
			return;
		}

		// 位置調整を行う
		this.updateTimer += Singleton<TimeManager>.I.DeltaTime3D;

		// 角度計算
		float angle = this.updateTimer * this.SatelliteSpeed * 10.0f;

		// 衛星の位置計算
		var distance = Vector3.forward * this.SatelliteDistance;

		// 中心から距離＋角度分回転させた位置に、衛星は配置される
		var pos = this.SatellitePos + Quaternion.AngleAxis(this.SatelliteAngle + angle, Vector3.up) * distance;
		// The timer grows by the 3D delta time, and the orbit angle is timer × speed × 10 degrees
		// added to SatelliteAngle. Speed 3 after 2 seconds adds 60 degrees, placing the monster
		// SatelliteDistance from SatellitePos along forward rotated about the up axis. Without a
		// parent, the timer stops and the position is left as it is.
		myTransform.position = pos;
	}
}
