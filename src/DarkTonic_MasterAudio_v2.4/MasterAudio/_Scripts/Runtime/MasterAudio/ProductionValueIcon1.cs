/*
 * Keeps a resource icon over a building and fades its child sprites in or out. Show starts a fade
 * and records the target building. LateUpdate first moves the icon, every frame, from the
 * building's world position into the 2D UI camera's space, then steps the alpha until the fade
 * ends. After a fade-out it deactivates the object and clears the target. The gold and soul
 * setters swap the sprite, and the button handler passes the tap on to the building.
 */
using UnityEngine;


/// <summary>
/// World空間に表示される収穫時に生産数値を表示するUIの制御
/// </summary>
public class ProductionValueIcon : MonoBehaviour {

	// ==========================================================================================
    public static string[] RESOURCE_ICON_NAME = {"icn_money", "icn_soul"};
    // ==========================================================================================
	// inspector
	[SerializeField]	private			GameObject						goldObject;


	// ==========================================================================================
	// member

	private					Building							targetBuilding;
	/// <summary>
	/// Current fade alpha, stepped by 0.2 per frame toward 1 when showing and toward 0 when hiding.
	/// </summary>
	private					float								alphaValue;
	/// <summary>
	/// Requested visibility; Show ignores a call that repeats it.
	/// </summary>
	private					bool								bShow;
	/// <summary>
	/// True while a fade is running; once false, LateUpdate only repositions the icon.
	/// </summary>
	private					bool								bProcess;

	// ==========================================================================================
	// MonoBehaviour params
	void LateUpdate()
	{

		// 必ずWorldRootに設置されているので毎回Screen座標にオブジェクトを重ねる
		if ((null != targetBuilding) && (null != targetBuilding.ModelObject)) {
			Vector3 pos = targetBuilding.ModelObject.transform.position;
			pos.y += 4f;
			// A point 4 units above the model goes through the 3D camera to viewport coordinates,
			// then back out through the 2D camera so the icon sits over the building; z is
			// flattened to 0.
			Vector3 current = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos);
			current = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( current );
			current.z = 0;
	        this.transform.position = current;
		}
		
		if (!this.bProcess){
	        return;
		}
		// お金処理
		UpdateSpriteAlpha();
		if (this.bShow == true) {
			if (1f <= this.alphaValue){
				this.bProcess = false;
			} else {
				this.alphaValue += 0.2f;
			}
		} else {
			if (true == this.gameObject.activeInHierarchy) {
				if (0f >= this.alphaValue) {
					// A finished fade-out drops the target, so a later Show with a null target
					// leaves no building to track or to tap.
					this.gameObject.SetActive(false);
					this.targetBuilding = null;
					this.bProcess = false;
				} else {
					this.alphaValue -= 0.2f;
				}
			}
		}
	}


	// ==========================================================================================
	// methods

    void UpdateSpriteAlpha()
    {
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach( UISprite s in sprites){
            s.alpha = this.alphaValue;
        }
    }


	/// <summary>
	/// 表示を管理する
	/// </summary>
	public void Show( bool show, Building target = null )
	{
		if (show == this.bShow) {
			return;
		}
		// Activated even when hiding so that LateUpdate runs the fade-out; a null target keeps the
		// previous building.
		this.gameObject.SetActive(true);
		if (null != target) {
			this.targetBuilding = target;
		}
		this.bProcess = true;
		this.bShow = show;
		if (show == true) {
			this.alphaValue = 0;
		} else {
			this.alphaValue = 1;
		}
	}
	

	private void OnButton()
	{
        if( null == targetBuilding)
            return;
		// Taps are ignored while the town is in its explore transition.
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.IsExploreTransition) {
			return;
		}
			
		
		this.targetBuilding.PickingProductionValue();
	}


    /// <summary>
    ///表示フラグを返す
    /// </summary>
    public bool IsShow()
    {
        return this.bShow;
    }

	/// <summary>
	/// アイコンをゴールドに変更
	/// </summary>
	public void SetGoldIcon()
	{
		UISprite sp = goldObject.GetComponent<UISprite>();
		if(null != sp)
		{
			sp.spriteName = RESOURCE_ICON_NAME[(int)DropItem.DropType.Resource_gold];
		}
	}

	/// <summary>
	/// アイコンをソウルに変更
	/// </summary>
	public void SetSoulIcon()
	{
		UISprite sp = goldObject.GetComponent<UISprite>();
		if(null != sp)
		{
			sp.spriteName = RESOURCE_ICON_NAME[(int)DropItem.DropType.Resource_soul];
		}
	}
	

}
