/*
 * Opens the museum top menu. Open registers this object as the museum's current menu, destroys any
 * previous one and reparents itself under the museum with an identity local transform.
 * CreateListItem then unregisters and destroys this object if it is still current, and
 * instantiates and opens the story viewer category list under the museum in its place.
 */
using UnityEngine;

public class UI_MuseumTopMenu : MonoBehaviour {
	// カテゴリリストのプレハブをアタッチ
	public GameObject m_AnchorMenu;


	UI_Museum museum;

	public void Open(UI_Museum in_museum){
		museum = in_museum;
		if(museum != null)
		{
			GameObject yetDeletingMenu = museum.CurrentMenu;
			museum.CurrentMenu = this.gameObject;		

			if(yetDeletingMenu != null)
			{
				//以前のメニューがあれば消去
				Destroy (yetDeletingMenu);			
			}
			
		}else
		{
			Destroy (this.gameObject);
		}

		this.transform.parent = museum.transform;
		this.transform.localPosition = Vector3.zero;
		this.transform.localRotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;

		
		CreateListItem();
	}


	private void CreateListItem(){

		if(museum != null && museum.CurrentMenu == this.gameObject)
		{
			museum.CurrentMenu = null;
			// Unity runs Destroy at the end of the frame, so the rest of this method still runs.
			Destroy (this.gameObject);
		}



		GameObject categoryList = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/Museum/UI_MuseumStoryViewerCategoryList"));

		categoryList.transform.parent = museum.transform;
		categoryList.transform.localScale = Vector3.one;
		categoryList.transform.localPosition = Vector3.zero;

		UI_MuseumStoryViewerCategoryList scrObj = categoryList.GetComponent<UI_MuseumStoryViewerCategoryList>();
		scrObj.Open (museum);
	}

}
