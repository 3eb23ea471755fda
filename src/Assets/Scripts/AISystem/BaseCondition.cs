namespace AISystem
{
	/// <summary>
	/// 遷移の条件. ステートに入る時 OnEnter、遷移の判定毎に Validate が呼ばれる.
	/// </summary>
	[System.Serializable]
	public abstract class BaseCondition
	{
		[System.NonSerialized]
		public AIRuntimeController owner;

		/// <summary>AIController の組み立て時に一度だけ.</summary>
		public virtual void OnAwake() { }

		public virtual void OnEnter() { }

		public virtual bool Validate() { return false; }

		/// <summary>実行用の複製（AIController.CreateRuntimeCopy）.</summary>
		public BaseCondition Clone() { return (BaseCondition)MemberwiseClone(); }
	}
}
