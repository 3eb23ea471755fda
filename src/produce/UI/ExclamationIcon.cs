/*
 * Makes a pop-up icon that follows a 3D transform on the 2D UI. It pops in by tweening the
 * sprite's vertical scale from 0 to 1 over 0.75 seconds. Its offset above the target starts rising
 * at 200 units per second and slows by 500 per second squared. When the speed reaches zero, the
 * icon starts a 0.5-second fade. It destroys itself when the parent is null, when the target is
 * behind the camera, or when the offset falls back below zero. With these numbers, it peaks 40
 * screen units up after 0.4 seconds and lands at about 0.8 seconds.
 */
using UnityEngine;

public class ExclamationIcon : MonoBehaviour {

	[SerializeField] private exSprite spr;

	public Transform parent { get; set; }

	private float velY;
	private float jumpY;
	private bool isAlpha;

	// Use this for initialization
	void Start () {
		velY = 200f;
		spr.scale = new Vector2(1f, 0f);
		iTween.ValueTo(
			spr.gameObject,
			iTween.Hash(
				"from", new Vector2(1f, 0f),
				"to", Vector2.one,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutBack,
				"onupdate", (System.Action<Vector2>)
					((Vector2 v)=>
						{
							spr.scale = v;
						}
				)
				)
			);

		transform.localScale = Vector3.one;
	}
	
	// Update is called once per frame
	void Update () {
		// Any false result from UpdatePosition ends the icon by destroying its GameObject.
		if(!UpdatePosition()) {
			OnCompleteExclamation();
		}
	}

	private bool UpdatePosition() {
		if(parent == null) {
			return false;
		}

		var posOnScreen = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.position);
		// A negative screen z means the target is behind the 3D camera.
		if(posOnScreen.z < 0f) {
			return false;
		}

		// 速度を落としていき
		// 0以下になったらフェードアウトを開始する
		velY += -500f * Singleton<TimeManager>.I.DeltaTime3D;
		// isAlpha makes sure the fade tween starts only once, on the first frame the speed is no
		// longer positive.
		if(!isAlpha && velY <= 0f) {
			System.Action<float> onUpdateExclamation =
				(float v) =>
				{
					var c = spr.color;
					c.a = v;
					spr.color = c;
				};

			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"from", 1f,
					"to", 0f,
					"time", 0.5f,
					"onupdate", onUpdateExclamation));
			isAlpha = true;
		}

		jumpY += velY * Singleton<TimeManager>.I.DeltaTime3D;
		// The offset is clamped to zero on landing, and that frame reports the end.
		if(jumpY < 0f) {
			jumpY = 0f;
			return false;
		}

		// 計算上移動させ足りないのでキレイに下に落すために並行移動
		posOnScreen += new Vector3(0f, jumpY, 0f);
		// 画面外いかないように計算
		var offset = 16f;

		// Keeps the icon at least 16 pixels inside every screen edge before converting to the 2D
		// camera's world space.
		if(posOnScreen.x < offset) {
			posOnScreen.x = offset;
		}
		else if(Screen.width - offset < posOnScreen.x) {
			posOnScreen.x = Screen.width - offset;
		}
		if(posOnScreen.y < offset) {
			posOnScreen.y = offset;
		}
		else if(Screen.height - offset < posOnScreen.y) {
			posOnScreen.y = Screen.height - offset;
		}
		posOnScreen.z = 0f;
		transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(posOnScreen);
		transform.localScale = Vector3.one;

		return true;

	}

	private void OnUpdateExclamation(float value) {

	}

	private void OnCompleteExclamation() {
		Destroy(gameObject);
	}
}
