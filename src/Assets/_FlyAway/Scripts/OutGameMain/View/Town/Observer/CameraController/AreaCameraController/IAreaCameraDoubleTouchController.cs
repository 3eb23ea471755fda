/// <summary>
/// 2点タッチ中のサブステート(待機/ズーム/回転)から見た操作対象
/// </summary>
public interface IAreaCameraDoubleTouchController
{
	// 2点ともほぼ動いていない
	bool Holding();

	/// <summary>
	/// Conditions for leaving the current two-finger sub-state.
	/// </summary>
	bool ShouldTransitionToZoom();
	bool ShouldTransitionToRotate();

	void TransitionToIdle();
	void TransitionToZoom();
	void TransitionToRotate();

	/// <summary>
	/// Applies one update of the active gesture.
	/// </summary>
	void Zoom();
	void Rotate();
}
