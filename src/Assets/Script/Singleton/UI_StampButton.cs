/*
 * Caches this object's UIButton in Start; setEnable toggles it, doing nothing before Start or
 * without a button.
 */
using UnityEngine;

public class UI_StampButton : MonoBehaviour {

    [SerializeField]
    public int stampId;
    private UIButton uiBtn;

	// Use this for initialization
	void Start () {
		UIButton btn = this.gameObject.GetComponent<UIButton>();
		if (btn != null)
		{
			uiBtn = this.gameObject.GetComponent<UIButton>();
		}
	}

	public void setEnable(bool flag) {
		if (null != uiBtn) {
			uiBtn.isEnabled = flag;
		}
	}
}
