/*
 * Keeps a name label floating above a StageObject. Start shows the label. While it is displayed,
 * Update hides it when the parent is inactive or IsPredactionUnableAct is true. Otherwise Update
 * projects a point above the parent through the 3D camera's viewport into the 2D camera's world
 * space and scales the label by the stage's HP bar scale. DispOn is called only from Start, so
 * once the label is hidden isDisplay stays false and Update no longer moves it.
 */
using UnityEngine;

public class UI_Name : MonoBehaviour {

    public StageObject parent;
    public UILabel nameLabel;

    protected bool isDisplay = false;

    /// <summary>
    /// Multiplied by the parent's Height, so a parent 2 units tall gets its label 2.4 units above
    /// its position.
    /// </summary>
    protected Vector3 labelOffset = Vector3.up * 1.2f;

	// Use this for initialization
	void Start () {
        DispOn();
	}
	
	// Update is called once per frame
	void Update () {
        if (isDisplay)
        {
            // With no parent, the label is neither hidden nor moved.
            if (parent != null)
            {
                if (!parent.gameObject.activeInHierarchy || parent.IsPredactionUnableAct())
                {
                    DispOff();
                    return;
                }
            }

            // 位置
            if (parent != null)
            {
                // ワールド座標
                Vector3 worldPos = parent.myTransform.position + labelOffset * parent.Height;
                // ビューポート座標
                if (Singleton<CameraManager>.IsValid())
                {
                    Vector3 viewportPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
                    // 2Dカメラ基準変換
                    if (Singleton<CameraManager>.I.root2D != null)
                    {
                        viewportPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewportPos);
                        // Z is zeroed so the label stays on the 2D UI plane.
                        viewportPos.z = 0.0f;
                        this.transform.position = viewportPos;
                    }
                }
                if (Singleton<StageManager>.IsValid())
	            {
	                this.transform.localScale = new Vector3(Singleton<StageManager>.I.HpBarScale, Singleton<StageManager>.I.HpBarScale, 1f);
                }
            }
        }
	}

    /// <summary>
    /// 表示ON
    /// </summary>
    private void DispOn()
    {
        isDisplay = true;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 表示OFF
    /// </summary>
    private void DispOff()
    {
        isDisplay = false;
        this.gameObject.SetActive(false);
    }
}
