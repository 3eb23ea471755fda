/// <summary>
/// 射撃モード中のカメラの動かし方（FieldCamera が毎フレーム呼ぶ）
/// </summary>
public interface ISnipeCameraUpdater
{
	/// <summary>
	/// Moves the given field camera for one frame using this implementation's aiming rule.
	/// </summary>
	void Update(FieldCamera fieldCamera);
}
