namespace AnimationOrTween
{
	/// <summary>
	/// Direction the animation can play.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are -1 and +1, so negating the value swaps them and leaves Toggle,
		/// the default, unchanged.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		/// <summary>
		/// The signs match DisableCondition: -1 pairs with DisableAfterReverse and 1 with
		/// DisableAfterForward, so the two can be compared as ints.
		/// </summary>
		Forward = 1,
	}

	/// <summary>
	/// Conditions affecting whether the object will get disabled after the animation finishes.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Disable the game object if the animation is playing in reverse, and we're arriving at the start of it.
		/// </summary>

		DisableAfterReverse = -1,

		/// <summary>
		/// Don't attempt to disable the game object at the end of the animation.
		/// </summary>

		DoNotDisable = 0,

		/// <summary>
		/// Disable the game object if the animation is playing forward, and we're arriving at the end of it.
		/// </summary>

		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do when the animation(s) start playing.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing.
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// Enable the game object and start playing the animation(s) from the beginning.
		/// </summary>

		EnableThenPlay = 1,
	}

	/// <summary>
	/// Animation trigger conditions.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Activated on click.
		/// </summary>

		OnClick = 0,

		/// <summary>
		/// Activated on mouse hover.
		/// </summary>

		OnHover = 1,

		/// <summary>
		/// Activated on mouse or touch press.
		/// </summary>

		OnPress = 2,

		/// <summary>
		/// Activates on hover, and deactivates when the mouse leaves the object.
		/// </summary>

		OnHoverTrue = 3,

		/// <summary>
		/// Deactivates on hover, and activates when the mouse leaves the object.
		/// </summary>

		OnHoverFalse = 4,

		/// <summary>
		/// Activates on press, and deactivates when the touch or mouse button gets released.
		/// </summary>

		OnPressTrue = 5,

		/// <summary>
		/// Deactivates on press, and activates when the touch or mouse button gets released.
		/// </summary>

		OnPressFalse = 6,

		/// <summary>
		/// Activated on activation.
		/// </summary>

		OnActivate = 7,

		/// <summary>
		/// Activates on activation, and deactivates on deactivation.
		/// </summary>

		OnActivateTrue = 8,

		/// <summary>
		/// Deactivates on activation, and activates on deactivation.
		/// </summary>

		OnActivateFalse = 9,

		/// <summary>
		/// Values 10 to 13 continue the explicit sequence. Every Trigger member has a distinct
		/// value, so new ones start at 14.
		/// </summary>
		OnDoubleClick = 10,

		OnSelect = 11,

		/// <summary>
		/// OnSelectTrue and OnSelectFalse pair like the hover, press and activate pairs above, each
		/// True member one below its False member.
		/// </summary>
		OnSelectTrue = 12,

		OnSelectFalse = 13,
	}
}
