namespace AISystem
{
	using System;

	/// <summary>
	/// Compares the guard count of the target monster with its barrier life.
	/// 
	///    <param name="who">
	///    Target string.
	///    </param>
	/// 
	///    <param name="comparer">
	///    Condition comparer.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class CompareGuardNumWithEnemyBarrierHP : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;

		/// <summary>
		/// Condition comparer.
		/// </summary>
		public IntComparer comparer;
		
		private Monster m_target = null;

		/// <summary>
		/// Enemy barrier life.
		/// </summary>
		private int m_barrierHP;

		public override void OnEnter() 
		{
			// Any name other than "Owner" or an empty name is read as a GameObjectParameter.
			// Otherwise the owner is used.
			UnityEngine.GameObject gameObject = (("Owner" != who)
			                                     && (!string.IsNullOrEmpty(who))? 
			                                     ((GameObjectParameter) this.owner.GetParameter(who)).Value:
			                                     ((UnityEngine.Component) this.owner).gameObject);
			if (gameObject != null) {
				// Only a Monster is accepted. Any other object leaves m_target null, and Validate
				// returns false.
				this.m_target = gameObject.GetComponent<Monster>();
				if (this.m_target != null) {
					// The barrier life is read once on entry, while GuardNum is read on every
					// Validate. For example, a barrier of 3 at entry and a GuardNum of 4 make
					// Greater hold.
					this.m_barrierHP = this.m_target.GetMonsterBarrierLife();
				}
			}
		}
		
		public override bool Validate()
		{
			if (null != this.m_target) {
				switch (this.comparer)
				{
				case IntComparer.Equal:
					return this.m_target.GuardNum == this.m_barrierHP;
				case IntComparer.NotEqual:
					return this.m_target.GuardNum != this.m_barrierHP;
				case IntComparer.Greater:
					return this.m_target.GuardNum > this.m_barrierHP;
				case IntComparer.Less:
					return this.m_target.GuardNum < this.m_barrierHP;
				}
			}
			// This is reached with no Monster, or with a comparer not listed above.
			return false;
		}
	}
}
