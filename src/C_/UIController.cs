/*
 * Base class for UI screens: it gives a default Open and Close, a pointer ("finger") overlay and a
 * tracked asset bundle load. CreateFinger and DestroyFinger work with UIManager's button cache.
 * Creating a finger first destroys any earlier one, which restores the cached button states, then
 * caches them again and disables every button outside the finger's parent. RequestAssetBundle and
 * IsCompleteAssetBundleRequest share request_count and complete_count, so a caller starts a load
 * and then polls until the two match.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIController : MonoBehaviour
{
	[Serializable]
	public class UIBadge
	{
		[SerializeField]
		private UISprite m_SpriteBg;
		[SerializeField]
		private UILabel m_LabelNum;

		[NonSerialized]
		private int m_num;

		/// <summary>
		/// Stores the raw count but clamps the text: zero or less hides the background, 1 to 99
		/// shows the number, and anything larger shows "99+". So SetNum(150) displays "99+" while
		/// Num still returns 150.
		/// </summary>
		public void SetNum(int num)
		{
			m_num = num;
			if(num < 1)
			{
				m_LabelNum.text = string.Format("0");
				m_SpriteBg.gameObject.SetActive(false);
			}
			else if(num > 99)
			{
				m_SpriteBg.gameObject.SetActive(true);
				m_LabelNum.text = string.Format("99+");
			}
			else
			{
				m_SpriteBg.gameObject.SetActive(true);
				m_LabelNum.text = string.Format("{0}", num);
			}
		}

	    public bool IsActive { get { return m_SpriteBg.gameObject.activeSelf; } }
		public int Num { get { return m_num; } }
	}
	
	protected int request_count;
	protected int complete_count;
	
	protected UI_Finger ixs;
	protected GameObject m_FingerNoCirce;
	
	public virtual void Open(System.Action<bool> onComplete)
	{
		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	public virtual void Close()
	{
	}

	public virtual bool OpenUnitEditList( PortalUnitEditState unitEditState, System.Action onCloseUnitEditList ) { return false; }

	public enum PortalUnitEditState
	{
		Quest	= 0,
		Select2,
		SearchNum,
		MutualFollowerRoom,
		InviteToMulti
	}
	
	protected UI_Finger CreateFinger(GameObject parent, bool disableOtherButtons = true,
		bool isCacheButtons = true, bool isStartCenter = false, float y = 0f, float z = 0f, string layer = "")
	{
		// Replacing an existing finger restores the button states cached for it, so the cache
		// taken below starts from the states before any finger was shown.
		DestroyFinger();

		string path;
		// Parents on either of the two listed layers get the 3D prefab; every other layer uses the
		// standard one.
		switch (LayerMask.LayerToName(parent.layer))
		{
			case "WCAT_UI (3D)":
			case "StageObject":
				path = "UI_Finger3D";
				break;
			default:
				path = "UI_Finger";
				break;
		}

		var FingerObject = Instantiate(Resources.Load("UI/Prefabs/" + path)) as GameObject;
		FingerObject.transform.parent = parent.transform;
		FingerObject.transform.localScale = Vector3.one;
		FingerObject.transform.localPosition = new Vector3(0, y, z);
		ixs = FingerObject.GetComponent<UI_Finger> ();

		// An explicit layer is applied to the whole finger hierarchy and setLayerToParent is
		// cleared, so the parent's layer does not replace the one chosen here.
		if (layer != string.Empty)
		{
			GameObjectHelper.SetLayerRecursively(FingerObject, LayerMask.NameToLayer(layer));
			ixs.setLayerToParent = false;
		}
		
		if (disableOtherButtons)
		{
			// Caching must come before disabling; otherwise DestroyFinger would restore the
			// disabled states.
			if (isCacheButtons)
			{
				UIManager.I.CacheButtonsEnable();
			}
			UIManager.I.DisableButtonsExceptTarget(parent);
		}

		// The real finger stays hidden while a second prefab travels to it. A 0.2 s tween holds it
		// at the world origin, then after a 0.3 s delay a 0.5 s eased tween moves it to f times
		// the finger's world x and y. When that ends, the prefab is destroyed and the finger is
		// shown.
		if(isStartCenter)
		{
			FingerObject.SetActive(false);
			
			GameObject FingerNoCirceObject = Instantiate(Resources.Load ("UI/Prefabs/UI_FingerNoCircke") ) as GameObject;
			FingerNoCirceObject.transform.parent = parent.transform;
			FingerNoCirceObject.transform.localScale = Vector3.one;
			FingerNoCirceObject.transform.position = Vector3.zero;
			m_FingerNoCirce = FingerNoCirceObject;
			
			iTween.ValueTo( FingerNoCirceObject.gameObject, iTween.Hash( "from", 0, "to", 1, "time", 0.2f, "onupdate", (Action<float>)((f) => {
				FingerNoCirceObject.transform.position = new Vector3(0, 0, 0); }),
			"oncomplete", (Action)(delegate(){
				iTween.ValueTo( FingerNoCirceObject.gameObject, iTween.Hash( "from", 0, "to", 1, "delay", 0.3f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", (Action<float>)((f) => {
					FingerNoCirceObject.transform.position = new Vector3(FingerObject.gameObject.transform.position.x * f,
						FingerObject.gameObject.transform.position.y * f , 0); }),
				"oncomplete", (Action)(()=>{
					Destroy(FingerNoCirceObject);
					FingerObject.SetActive(true);}) ));}) ));
		}
		
		return this.ixs;
	}
	
	protected void DestroyFinger(bool restoreOtherButtons = true)
	{
		if (restoreOtherButtons)
		{
			UIManager.I.RestoreButtonsEnable();
        }

		if(ixs!=null) 
		{
			UnityEngine.Object.Destroy(ixs.gameObject);
			ixs = null;
		}
		
		if(m_FingerNoCirce != null)
		{
			Destroy(m_FingerNoCirce.gameObject);
			m_FingerNoCirce = null;
		}
	}

	protected void RequestAssetBundle(List<string> paths)
	{
		// An empty list changes neither counter, so IsCompleteAssetBundleRequest keeps returning
		// what the previous request left, or true if no request has run.
		if( paths.Count > 0 )
		{
			request_count = paths.Count;
			complete_count = 0;
			
			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (assets) =>
			{
                // On success the completion count jumps straight to the request count. On failure
                // a Yes/No dialog either retries the whole list, which resets the counters, or
                // turns off the frontal collider and switches to the fatal scene.
                if (assets.error == 0)
                {
                    complete_count = paths.Count;
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestAssetBundle(paths);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }, true));
		}
	}

	protected bool IsCompleteAssetBundleRequest()
	{
		return ( request_count == complete_count );
	}
}
