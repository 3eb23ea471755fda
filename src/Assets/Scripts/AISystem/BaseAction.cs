/*
 * Base for a state's actions: Enter clears the finished flag and calls OnEnter, and the runtime
 * calls OnUpdate each frame until Finish sets the flag.
 */
namespace AISystem
{
	/// <summary>
	/// ステートに入った時に実行する処理. 終わったら Finish を呼ぶ.
	/// </summary>
	[System.Serializable]
	public abstract class BaseAction
	{
		[System.NonSerialized]
		public AIRuntimeController owner;

		private bool m_isFinished;

		public bool IsFinished { get { return m_isFinished; } }

		/// <summary>
		/// Needs owner to be set, which SetAIController does; before that, this throws.
		/// </summary>
		public UnityEngine.GameObject gameObject { get { return owner.gameObject; } }

		public UnityEngine.Transform transform { get { return owner.transform; } }

		public virtual void OnAwake() { }

		public virtual void OnEnter() { }

		public virtual void OnUpdate() { }

		public void Finish()
		{
			m_isFinished = true;
		}

		public void Enter()
		{
			m_isFinished = false;
			OnEnter();
		}

		/// <summary>実行用の複製（AIController.CreateRuntimeCopy）.</summary>
		public BaseAction Clone()
		{
			return (BaseAction)MemberwiseClone();
		}
	}
}
