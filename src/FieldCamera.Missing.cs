public partial class FieldCamera
{
	/// <summary>
	/// 強制カメラから、強制したときと同じ時間をかけて元に戻す
	/// </summary>
	public void ReturnPolarFromForced()
	{
		// Delegates to the timed overload, using the stored forcedLerpTime as the duration.
		ReturnPolarFromForced(this.forcedLerpTime);
	}
}
