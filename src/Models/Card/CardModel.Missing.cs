public partial class CardModel
{
	public partial class Param
	{
		//--------------------------------------------------
		// アセット名取得
		//--------------------------------------------------
		// 表示に使うシーン（スタイル変更を使う場合、上位職はコスチュームの見た目）
		public JobStyleScene GetJobStyleScene(bool isJobStyleChange)
		{
			// Costume is chosen only when style change is requested and the job is advanced;
			// otherwise the result is None.
			return (isJobStyleChange && IsAdvancedJob) ? JobStyleScene.Costume : JobStyleScene.None;
		}

		// 基本のプレイヤープレハブのパス
		public string GetAssetCharaPrefabBaseName()
		{
			// Always uses the None scene, whatever the style-change setting.
			return GetModelPath(JobStyleScene.None);
		}

		// シーン別の待機モーションのパス
		public string GetAssetCharaAnimationName(JobStyleScene scene)
		{
			// Looks up the idle motion name with index 0 for the given scene, then turns it into a
			// path.
			return GetMotionPath(GetAnimationNameByType(Refer.DefaultSettingMotion.idle, 0, scene));
		}
	}
}
