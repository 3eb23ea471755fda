/*
 * Shows one world-map area tile with its area and name textures, a "new", "cleared" or "complete"
 * badge, and the clear percentage for each difficulty. OpenImmediate stores the area data, both
 * click callbacks and the textures, then redraws through UpdateView. UpdateView also runs on every
 * OnEnable and reads m_Area directly, so an area must be set before the tile is enabled. OnButton
 * sends a press on the "ClearStatus" object to the reward callback and any other press to the
 * plain click callback.
 */
using UnityEngine;

public class UI_WorldArea : MonoBehaviour {
	[SerializeField] UITexture m_TextureArea;
	[SerializeField] UITexture m_TextureName;
	[SerializeField] UISprite m_SpriteNew;
	[SerializeField] GameObject m_ObjClearStatus;

	[SerializeField] UISprite m_spriteNormalCrown;
	[SerializeField] UISprite m_spriteNormalCrownShine;
	[SerializeField] UILabel m_labelNormalClear;

	[SerializeField] UISprite m_spriteHardCrown;
	[SerializeField] UISprite m_spriteHardCrownShine;
	[SerializeField] UILabel m_labelHardClear;

	[SerializeField] GameObject m_StatusNightmare;
	[SerializeField] UISprite m_SriteNightmareBorder;
	[SerializeField] UISprite m_spriteNightmareCrown;
	[SerializeField] UISprite m_spriteNightmarCrownShine;
	[SerializeField] UILabel m_labelNightmarClear;

	public AreaModel.Param m_Area;

	System.Action<UI_WorldArea> m_OnClick = null;

	System.Action<UI_WorldArea> m_OnClickReward = null;

	/// <summary>
	/// After CleanUpAssets drops the texture references, unloading unused assets lets Unity free
	/// the area and name textures.
	/// </summary>
	void OnDestroy() {
		CleanUpAssets();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Stops the badge tween, whose completion would otherwise schedule the next loop, and drops
	/// the callbacks so no click reaches the caller after cleanup.
	/// </summary>
	public void CleanUpAssets() {
		iTween.Stop(m_SpriteNew.gameObject);
		this.m_Area = null;
		m_OnClick = null;
		m_OnClickReward = null;
		m_TextureArea.mainTexture = null;
		m_TextureName.mainTexture = null;
	}


	void OnEnable() {
		UpdateView();
	}

	public void OpenImmediate( AreaModel.Param area, Texture textureArea, Texture textureName, System.Action<UI_WorldArea> onClick, System.Action<UI_WorldArea> onClickReward )
	{
		this.m_Area = area;
		m_OnClick = onClick;
		m_OnClickReward = onClickReward;
		
		m_TextureArea.mainTexture = textureArea;
		m_TextureName.mainTexture = textureName;
		UpdateView();
	}
	
	void UpdateView() {
		bool isActive           = (m_Area.AreaStatus != AreaModel.Param.Status.Lock);
		bool isNew              = (m_Area.AreaStatus == AreaModel.Param.Status.New);
		bool isCleared          = m_Area.hasAreaCleard;
		bool isExistNightmare   = m_Area.questList.ShowNightmare;
		// Full clear needs the area cleared and every shown difficulty at 100 or more. For
		// example, normal 100, hard 100 and nightmare 80 gives "cleared" when nightmare is shown,
		// but "complete" when it is not.
		bool isFullCleared      = isExistNightmare ? (isCleared && (m_Area.normalPercent >= 100) && (m_Area.hardPercent >= 100) && (m_Area.nightmarePercent >= 100)) 
																					   : (isCleared && (m_Area.normalPercent >= 100) && (m_Area.hardPercent >= 100));

		UIButton button = m_TextureArea.gameObject.GetComponent<UIButton>();
		// Both the collider and isEnabled follow the lock state, so a locked tile neither takes
		// hits nor looks pressable.
		button.collider.enabled = button.isEnabled = isActive;

		m_TextureName.gameObject.SetActive(isActive);

		// The badge is visible when the area is new or cleared, and "new" wins over both clear
		// texts.
		m_SpriteNew.gameObject.SetActive(isNew ? true : isCleared);
		m_SpriteNew.spriteName = isNew ? "txt_new" : (isFullCleared ? "txt_complete" : "txt_cleared");
		// Resizes the sprite to the chosen sprite's own size, since the three badge texts are
		// swapped on the same sprite.
		m_SpriteNew.MakePixelPerfect();
		if (isNew) {
			NewAnimation(m_SpriteNew.gameObject, 1f);
		}

		if(isCleared) {
			m_ObjClearStatus.SetActive(true);

			m_spriteNormalCrownShine.gameObject.SetActive(m_Area.normalPercent >= 100);
			m_labelNormalClear.text = m_Area.normalPercent.ToString() + "%";
			

			m_spriteHardCrownShine.gameObject.SetActive(m_Area.hardPercent >= 100);
			m_labelHardClear.text = m_Area.hardPercent.ToString() + "%";

			/* 悪夢 */
			if(isExistNightmare) {
				m_StatusNightmare.gameObject.SetActive(true);
				// The border uses the middle frame when the nightmare row is shown below it, and
				// the bottom frame otherwise.
				m_SriteNightmareBorder.spriteName = "comp_achieve_frame_middle";

				m_spriteNightmarCrownShine.gameObject.SetActive(m_Area.nightmarePercent >= 100);
				m_labelNightmarClear.text = m_Area.nightmarePercent.ToString() + "%";
			} else {
				m_StatusNightmare.gameObject.SetActive(false);
				m_SriteNightmareBorder.spriteName = "comp_achieve_frame_bottom";
			}
		} else {
			m_ObjClearStatus.SetActive(false);
		}
	}

	/// <summary>
	/// Runs a repeating pop: after delay, a 0.01 s tween squashes the object to 1.25 x 0.5, then a
	/// 0.75 s elastic tween returns it to scale 1, and its completion restarts the cycle with a
	/// 1.75 s delay. Because every tween carries the same name, StopByName cancels any earlier
	/// loop, so repeated UpdateView calls do not stack animations.
	/// </summary>
	public void NewAnimation(GameObject obj, float delay) {
		const string animationName = "NewAnimation";
		iTween.StopByName (obj, animationName);
		Vector3 startScale = new Vector3 (1.25f, 0.50f, 1f);

		System.Action doAnimation = () => {
			System.Action animationCompleteAction = () => {
				this.NewAnimation(obj, 1.75f);
			};
			// Setting the squashed scale directly makes the elastic tween start from it even if
			// the first tween did not land exactly.
			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj,iTween.Hash(
				"name", animationName, 
				"scale", Vector3.one,
				"islocal", true,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", animationCompleteAction));
		};

		iTween.ScaleTo(obj, iTween.Hash(
			"name", animationName, 
			"scale", startScale,
			"islocal", true,
			"time", 0.01f,
			"delay", delay,
			"oncomplete", doAnimation));
	}

	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
		case "ClearStatus":
			if (m_OnClickReward != null) m_OnClickReward( this );
			break;
			
		default:
			if (m_OnClick != null) m_OnClick( this );
			break;
		}
	}
}
