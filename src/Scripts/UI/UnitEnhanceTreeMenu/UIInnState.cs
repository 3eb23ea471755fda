	/// <summary>
	/// Base for UI states with overridable enter, per-frame update and exit hooks, all empty by
	/// default.
	/// </summary>
	public abstract class UIInnState
	{
		public virtual void OnEnter()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void OnExit()
		{
		}
	}
