/// <summary>
/// Sets rotation speed to 0.7 after base setup, only rotates in UpdatePosition, and ignores every
/// status passed to Status.
/// </summary>
public class Monster_0024 : LowMonster {

	protected override void Awake() {
		base.Awake();
		RotateSpeed = 0.7f;
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();
	}

	// 位置更新
	public override void UpdatePosition() {
		UpdateRotation();
	}
	

	// 状態異常
	public override void Status(StatusData status) {
	}
}
