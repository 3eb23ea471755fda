/*
 * Provides two abstract IState bases. StateBase<T> keeps a MonoBehaviour owner passed to its
 * constructor and exposes it through an overridable property; StateBaseWithoutOwner has no owner.
 * Both give every hook an empty default. Update returns the same state, so a state stays put until
 * a subclass returns another one, and GetID returns -1 unless overridden.
 */
using UnityEngine;

public abstract class StateBase<T> : IState
    where T : UnityEngine.MonoBehaviour
{
    private T   _owner;

    public  virtual T   owner
    { get { return _owner; }
      set { _owner = value; }
    }

	protected StateBase(T owner)
	{
		_owner = owner;
	}

	/// <summary>ステート毎のIDを取得（1桁目はT(インスタンス)毎に固有にしてください）</summary>
	public	virtual int GetID()
	{ return -1; }

	/// <summary>ステート開始時処理(1回)</summary>
	public	virtual void Start()				{ }

	/// <summary>更新処理</summary>
	public	virtual IState Update()				{ return this; }

	public	virtual void FixedUpdate()			{ }

	/// <summary>ステート開始前処理(1回)</summary>
	public	virtual void OnEnter(IState prev_state)	{ }

	/// <summary>ステート終了前処理(1回)</summary>
	public	virtual void OnExit(IState next_state)	{ }

	public	virtual void OnDrawGizmos()			{ }

}

/// <summary>
/// Has the same defaults as StateBase&lt;T&gt;, for states that need no owner reference.
/// </summary>
public abstract class StateBaseWithoutOwner : IState
{
	protected StateBaseWithoutOwner()
	{
	}

	/// <summary>ステート毎のIDを取得（1桁目はT(インスタンス)毎に固有にしてください）</summary>
	public virtual int GetID()
	{ return -1; }

	/// <summary>ステート開始時処理(1回)</summary>
	public virtual void Start() { }

	/// <summary>更新処理</summary>
	public virtual IState Update() { return this; }

	public virtual void FixedUpdate() { }

	/// <summary>ステート開始前処理(1回)</summary>
	public virtual void OnEnter(IState prev_state) { }

	/// <summary>ステート終了前処理(1回)</summary>
	public virtual void OnExit(IState next_state) { }

	public virtual void OnDrawGizmos() { }

}
