/*
 * Draws a town character's overhead icon, made of its face texture, name and an event logo, and
 * keeps it over the character each frame. Setup binds the icon to a TownCharacter and a card,
 * starts loading the face texture asynchronously, and creates the event logo as a separate object
 * under the TownManager. LateUpdate then projects the character's position from the 3D camera into
 * the 2D UI and scales both parts by camera distance. Clicks reach OnClickIcon, which passes the
 * selection to the character, and OnDestroy removes the logo, since it is not a child of this
 * object.
 */
using System.Collections;
using UnityEngine;
public class UI_CitizenIcon : MonoBehaviour {
	enum State {
		Idle,
		Select,
	}

	[SerializeField] GameObject faceIconObject;
	[SerializeField] UITexture faceTexture;
	[SerializeField] UILabel loveValueLabel;
	[SerializeField] UISprite loveSprite;
	[SerializeField] UISprite eventSprite;

	[SerializeField] protected GameObject loveStatusObject;
	[SerializeField] UIProgressBar progressBar;

	[SerializeField] GameObject eventLogoPrefab;

	[SerializeField] UISprite bgSprite;
	[SerializeField] UILabel nameLabel;

	private TownCharacter targetChara;
	private State state;
	private GameObject eventLogoObject;
	private BoxCollider eventLogoCollider;

	[SerializeField] GameObject iconPosObject;
	[SerializeField] GameObject heartPrefab;
	[SerializeField] UISprite shineSprite;
	[SerializeField] GameObject shineBeginObject;
	[SerializeField] GameObject shineEndObject;

	// 好感度アップ
	public IEnumerator ProcessLoveUp(int nowValue, int nextValue, int maxValue){
		// Spawns the love-up effect 1.5 units above the character's local position and ends at
		// once, so a caller that yields on it does not wait.
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.LoveUp, targetChara.transform);
		if (null != effect) {
			Vector3 pos = targetChara.transform.localPosition;
			pos.y += 1.5f;
			effect.LocalPosition = pos;
			effect.PlayDefault();
		}
		yield break;
	}
	

	public void Setup(TownCharacter target, CardModel.Param card) {
		targetChara = target;
		state = State.Idle;

		loveStatusObject.SetActive(false);
		loveValueLabel.text = card.love.ToString();

		// The greeting-name format from the message table is filled in with the card name.
		nameLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GREET_NAME_FORMAT), card.name);

		// visibleをUpdate側でやらないのは、Updateで実行されるまでにPos位置が変わる可能性があるから

		faceIconObject.gameObject.SetActive(false);
		loveSprite.gameObject.SetActive(false);
		eventSprite.gameObject.SetActive(false);
		// アクティブ化している間はまだ絵が描画されないので、
		// しばらく非表示しておいて
		gameObject.SetActive(true);

		faceTexture.gameObject.SetActive(false);

		// The face stays hidden until the icon texture loads. A null asset leaves it hidden, and
		// the texture is not applied if faceTexture is gone by then.
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(card.GetImagePath(CardModel.Param.ImageKind.Icon),
		                                                      this,
		                                                      (asset) => {
			if (asset == null) {
				return;
			}

			Texture2D tex = asset.asset as Texture2D;
			if (faceTexture != null) {
				faceTexture.mainTexture = tex;
				
				faceTexture.gameObject.SetActive(true);
			}
		}, true, false, true, false));

		// The logo is parented to the TownManager rather than to this icon, and it sends its
		// button messages to this object.
		eventLogoObject = Instantiate(eventLogoPrefab) as GameObject;
		eventLogoObject.transform.parent = Singleton<TownManager>.I.transform;
		eventLogoObject.transform.localScale = Vector3.one;
		eventLogoObject.GetComponent<UIButtonMessage>().target = gameObject;
		eventLogoCollider = eventLogoObject.GetComponent<BoxCollider>();

		if(targetChara.HasActiveEvent()){
			ShowEventIcon(true);
		}else{
			ShowEventIcon(false);
		}
	}

	void OnDestroy() {
		if (null != eventLogoObject) {
			Destroy(eventLogoObject);
		}
		eventLogoObject = null;
	}

	/// <summary>
	/// LateUpdate runs after Update, so the icon follows the character's position for the current
	/// frame.
	/// </summary>
	void LateUpdate() {
		if (null == Singleton<CameraManager>.I.root3D) {
			return;
		}
		if (null == targetChara) {
			return;
		}
		// Camera distance is too far?
		TownCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		var polar = cam.GetCurrentModePolar();
		float scale = 1f; 
		// The icons shrink once the camera is farther than half its maximum distance. For example,
		// at three quarters of the maximum the scale is 0.5 / 0.75 ≈ 0.67.
		if (TownCamera.kMaxDistance / 2.0f < polar.d) {
			scale = TownCamera.kMaxDistance / 2.0f / polar.d;
			faceIconObject.transform.localScale = new Vector3(scale, scale, 1.0f);
			eventLogoObject.transform.localScale = new Vector3(scale, scale, 1.0f);
		} else {
			faceIconObject.transform.localScale = Vector3.one;
			eventLogoObject.transform.localScale = Vector3.one;
		}

		var worldPos = targetChara.transform.position;
		// The anchor sits twice the character scale's height above the character's position.
		worldPos.y += Singleton<TownManager>.I.CharactorScale.y * 2.0f;

		Vector3 viewportPos = Singleton<CameraManager>.I.root3D.WorldToViewportPoint(worldPos);
		Vector3 ui_world = Singleton<CameraManager>.I.root2D.ViewportToWorldPoint(viewportPos);
		ui_world.z = 0f;
		faceIconObject.transform.position = ui_world;

		// The logo sits half its collider height above the face anchor, scaled along with the
		// icon.
		ui_world.y += (eventLogoCollider.size.y * 0.5f) * scale;
		eventLogoObject.transform.position = ui_world;
	}

	private void OnClickIcon() {

		// Clicks are ignored when the state is not Idle and while the town is in an explore
		// transition.
		if (state != State.Idle) {
			return;
		}
		
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.IsExploreTransition) {
			// トランジション中は押周無効
			return;
		}
		
		// 押されたキャラクターはアクティブにする
		if (null != targetChara) {
			targetChara.InvokeOnSelect();
		}
	}

	public void ShowEventIcon(bool bShow){
		if(eventLogoObject != null){
			eventLogoObject.SetActive(bShow);
		}
	}
}
