public partial class AreaExtendData
{
	public partial class BasicParam
	{
		public partial class UIEnvironmentScreenEffect
		{
			/// <summary>再生タイプ (effectType)</summary>
			public enum EffectType
			{
				ZOOM = 2,	// 値は src/ から不明 (1,2 はマップ3D側に置く再生タイプ: UI_Area.LoadScreenEffect)
			}
		}
	}
}
