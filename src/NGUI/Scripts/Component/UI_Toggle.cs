/*
 * A two-state toggle that shows onObj or offObj. Flipping it through OnButton goes through the
 * IsValid setter into SetValid, which raises onChangeValid with Index only when the toggle turns
 * on. The new state is then passed to the delegate stored by SetDelegate.
 */
using System;
using UnityEngine;

public class UI_Toggle : MonoBehaviour {

	[SerializeField]
	bool isValid = true;

	[SerializeField]
	GameObject onObj;
	[SerializeField]
	GameObject offObj;

	private Action<bool> m_onComplete;

    // save data index.
    public int Index
    {
        set; get;
    }

    public bool IsValid
    {
        set
        {
            this.isValid = value;
            SetValid(this.isValid);
        }
        get { return this.isValid; }
    }

    /// <summary>
	/// 状態書き換え
    /// 有効状態になった時だけイベントを発行する
    /// </summary>
	public void SetValid(bool isValid){
		onObj.SetActive(isValid);
		offObj.SetActive(!isValid);
        if(isValid != false) Util.SafeInvoke<int>(this.onChangeValid, this.Index);
	}

    // 有効になった時のイベントコールバック.
    public event Action<int> onChangeValid;

	public void OnButton( GameObject obj ){
        // The flip goes through the property so the objects and the event are updated before
        // m_onComplete receives the new value.
        this.IsValid = !this.isValid;
		if (m_onComplete != null) m_onComplete(IsValid);
	}

	public void SetDelegate( Action<bool> onComplete )
	{
		m_onComplete = onComplete;
	}

}
