using UnityEngine;

/// <summary>
/// 即タッチ用のアイコンクラス.
/// </summary>
public class JustTouchIcon : MonoBehaviour {
	/// <summary>
	/// Sprite that is popped in, floated and faded; it must be assigned in the inspector.
	/// </summary>
	[SerializeField]
	exSprite spr;

	public Transform parent { get; set; }
	private float velY;
	private float jumpY;
	private bool isAlpha;

	/// <summary>
	/// Icon that pops up above a tracked world object, hops once, fades and then destroys itself.
	/// Start squashes the sprite flat and eases its Y scale to 1 over 0.75 s with an overshoot.
	/// Each frame after that, the parent's screen position is recomputed and a jump height is
	/// simulated: 200 px/s upward with -500 px/s² gravity. The icon peaks at 0.4 s, then fades out
	/// over 0.5 s. At 0.8 s the height returns to 0 and the object is destroyed.
	/// </summary>
	void Start() {
		velY = 200.0f;
		spr.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		
		iTween.ScaleTo(spr.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeOutBack));
		transform.localScale = Vector3.one;
	}

	void Update() {
		// A false result means the parent is gone, behind the camera, or the jump has landed; each
		// of these ends the icon.
		if(!this.UpdatePosition()) {
			this.OnCompleteExclamation();
		}
	}

	private bool UpdatePosition() {
		if(this.parent == null) return false;

		Vector3 screenPos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(this.parent.position);
		// A negative z means the parent is behind the 3D camera, so the icon is removed.
		if(screenPos.z < 0.0f) {
			return false;
		}
		
		velY += (-500.0f * Singleton<TimeManager>.I.DeltaTime3D);

		// The fade starts once, at the top of the jump, when upward velocity reaches 0. isAlpha
		// stops the tween from restarting every frame.
		if (!isAlpha && velY <= 0.0f) {
			System.Action<float> valueTo = (float v) => {
				Color color = spr.color;
				color.a = v;
				spr.color = color;
			};
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.5f, "onupdate", valueTo));
			isAlpha = true;
		}

		jumpY += velY * Singleton<TimeManager>.I.DeltaTime3D;
		// The icon is back at its starting height, so the jump is over.
		if(jumpY < 0.0f) {
			jumpY = 0.0f;
			return false;
		}

		screenPos += new Vector3(0.0f, jumpY, 0.0f);
		
		// Keeps the icon at least 16 px inside every screen edge so it stays visible when the
		// parent is off-screen.
		float border = 16.0f;
		if(screenPos.x < border) {
			screenPos.x = border;
		} else if(Screen.width - border < screenPos.x) {
			screenPos.x = Screen.width - border;
		}
		if(screenPos.y < border) {
			screenPos.y = border;
		} else if(Screen.height - border < screenPos.y) {
			screenPos.y = Screen.height - border;
		}

		screenPos.z = 0.0f;
		// The clamped screen point is turned into 2D UI camera world space. Z is reset so the
		// point falls on that camera's near plane.
		transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(screenPos);
		transform.localScale = Vector3.one;
		
		return true;
	}
	
	private void OnUpdateExclamation(float value) {
	}

	private void OnCompleteExclamation() {
        Destroy(gameObject);
    }
}
