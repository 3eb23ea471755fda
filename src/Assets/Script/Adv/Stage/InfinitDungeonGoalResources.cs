using UnityEngine;

/// <summary>
/// InifinitDungeonGoalに付与するリソースデータ参照クラス
/// </summary>
public class InfinitDungeonGoalResources : MonoBehaviour
{
	/// <summary>
	/// ゴールに入ったときのエフェクト
	/// </summary>
	[Tooltip("ゴールに入ったときのエフェクト")]
	public GameObject effect;

	/// <summary>
	/// クリアしたときのSE
	/// </summary>
	[Tooltip("クリアしたときのSE")]
	public string runningSeName;

	/// <summary>
	/// ゴールに入ったときのSE
	/// </summary>
	[Tooltip("ゴールに入ったときのSE")]
	public string seName;

	/// <summary>
	/// 走っている最中のカメラアニメーション
	/// </summary>
	[Tooltip("走っている最中のカメラアニメーション")]
	public GameObject cameraAnimationRunning;

	/// <summary>
	/// ゴールにたどり着いたときのカメラアニメーション
	/// </summary>
	[Tooltip("ゴールにたどり着いたときのカメラアニメーション")]
	public GameObject cameraAnimationArrived;

	/// <summary>
	/// ゴールに入ったときのアニメーション
	/// </summary>
	[Tooltip("ゴールに入ったときのアニメーション")]
	public AnimationClip characterAnimation;

	/// <summary>
	/// αアニメーションの速度
	/// </summary>
	[Tooltip("αアニメーションの速度")]
	public float alphaFadeTime = 1f;

	/// <summary>
	/// ゴールにたどり着いたアニメーションを開始する秒数
	/// </summary>
	[Tooltip("ゴールにたどり着いたアニメーションを開始する秒数")]
	public float startArrivedAnimationTime = 2f;
}
