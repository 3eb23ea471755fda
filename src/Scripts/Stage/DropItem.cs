/*
 * Drives a dropped pickup from its spawn burst to collection. Init resets pooled state. Start
 * reads m_Item.type, so the item must be filled in first, and picks timing, spin, launch velocity
 * and whether the drop flies to a UI icon or toward the player. Update runs the Appear, Idle or
 * Getting step for the current state, then UpdatePosture orients the model. Appear ends by calling
 * Getting, and arrival, by iTween callback or by timer, calls ItemGet. ItemGet reports the catch
 * and sets isRelease, and LateUpdate then removes the drop from the stage list and releases it
 * after the frame's updates.
 */
using UnityEngine;
using System.Collections;

public partial class DropItem : CachedObject
{
	/// <summary>
	/// Jump bounces under gravity until appearBound ground hits; FloatSpin counts timer down while
	/// an iTween started in Start raises the drop. A field that is never assigned holds Jump.
	/// </summary>
	private enum AppearMoveType
	{
		Jump,
		FloatSpin,
	}
	/// <summary>
	/// Chooses how UpdateGetting moves the drop; Curve only spins there, because its movement is
	/// the iTween path built in Getting.
	/// </summary>
	private enum GettingMoveType
	{
		Liner,
		Spin,
		Curve,
	}
	/// <summary>
	/// UI drops are moved into the 2D camera's space and flown to a HUD icon; World drops move in
	/// 3D toward the end position.
	/// </summary>
	private enum GettingSpace
	{
		World,
		UI,
	}

	public enum State
	{
		Appear,
		Idle,
		Getting,
		Max,
	}

	//--- パラメータ
	public DropItem.State SetState { set { state = value; } }
	public Vector3 Velocity { get { return velocity; } set { velocity = value; } }

	public bool extEffect;

	//--- インスペクター
	[HideInInspector]
	public Transform rotateTarget;
	public GameObject model;
	public GameObject model2;
	public TrailRenderer trail;
	public ParticleSystem particle;

	//--- 内部変数
	public Item m_Item = new Item();

	/// <summary>
	/// Length in seconds of the Getting phase; UpdateGetting divides the remaining timer by it, so
	/// it has to stay nonzero.
	/// </summary>
	private float getting_time = 1.0f;
	/// <summary>
	/// Ground-contact offset for the Jump bounce: the drop lands once its center is within radius
	/// of y = 0.
	/// </summary>
	private float radius = 0.5f;

	private Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Offset from the end position captured in Getting, which Liner and Spin shrink and rotate
	/// toward the target.
	/// </summary>
	private Vector3 distance = Vector3.zero;
	private State state = State.Appear;
	/// <summary>
	/// Shared countdown: first the FloatSpin appear time, then reset to getting_time by world-space
	/// Getting.
	/// </summary>
	private float timer = 0;

	/// <summary>
	/// Accumulated Y spin in degrees, added to startRotateY in UpdatePosture; omegaY * 1460 is
	/// degrees per second, e.g. omegaY 0.25 gives 365°/s, about 6° per frame at 60 fps.
	/// </summary>
	private float rotateY = 0;
	private float startRotateY = 0;

	private Vector3 defaultScale = Vector3.one;

	//--- 出現用
	private AppearMoveType appearMoveType;
	private float omegaY = 1.0f;
	private float appearScale = 1f;						// 何倍の大きさから BLOW するか
	private int appearBound = 1;						// 何回まで跳ねるか
	private int appearBoundCount = 0;					// 現在の跳ね回数
	private Quaternion postureRot = Quaternion.identity;// 出現姿勢

	//--- 取得用
	private GettingMoveType gettingMoveType;
	private GettingSpace gettingSpace;
	private float gettingRotate = 720f;					// 取得時の回転量
	private Vector3 startPos = Vector3.zero;

	// ゴミ箱に入れる以外に、Getting モードから close に戻るケースがあるので、その対策
	private bool isRelease = false;
	/// <summary>
	/// Captured in Awake before anything rescales the model, so Init can restore the original size
	/// when a pooled drop is reused after the UI path shrank it to 0.2 or 0.1.
	/// </summary>
	private Vector3 defaultModelScale = Vector3.one;
	private bool isSpineScale = false;

	/// <summary>
	/// Reads the scale from model, or from this object's own transform when model is unset.
	/// </summary>
	void Awake()
	{
		if (model != null)
		{
			defaultModelScale = model.transform.localScale;
		}
		else
		{
			defaultModelScale = transform.localScale;
		}
	}

	public override void Init()
	{
		base.Init();
		startRotateY = Random.Range(0f, 360f);

		defaultScale = 1f * Vector3.one;

		state = State.Appear;

		getting_time = 1.0f;

		//--- 出現用
		gettingRotate = 720.0f;
		appearBound = 1;
		appearBoundCount = 0;

		//--- サイズ調整
		if (model != null)
		{
			model.transform.localScale = defaultModelScale;
		}
		else
		{
			transform.localScale = defaultModelScale;
		}

		// レイヤーを元に戻す
		Transform[] all = GetComponentsInChildren<Transform>(true);
		// Moves every child, inactive ones included, back to layer 0, undoing the WCAT_UI layer
		// that UI-space Getting applies.
		foreach (Transform t in all)
		{
			t.gameObject.layer = 0; // "Default"
		}

		// Clears the item so Start branches on whatever is assigned after Init; m_Item has to be
		// set before Start runs.
		m_Item.type = Refer.ItemType.None;
		m_Item.name = null;
		m_Item.id = 0;
		m_Item.num = 0;
	}

	public override void Start()
	{
		base.Start();

		//--- 初期化
		float upForce = 0.0f;

		// Falls back to this object so the later model.transform writes need no null checks.
		if (model == null)
		{
			model = this.gameObject;
		}

		if (null != model2)
		{
			// Parents model2 under model so it follows the rotation and scale applied to model.
			model2.transform.parent = model.transform;
		}

		// A type matched by no branch gets upForce 0 and keeps whatever getting space, move type
		// and spin speed the fields already hold.
		if (m_Item.type == Refer.ItemType.Gold)
		{
			getting_time = 0.5f;
			omegaY = 1.0f;
			upForce = Random.Range(5.0f, 8.0f);

			gettingSpace = GettingSpace.UI;
			gettingMoveType = GettingMoveType.Curve;

			// Two ground hits before Getting; for Gold the first hit plays the drop sound and the
			// second starts the pickup.
			appearBound = 2;
		}
		else if (m_Item.type == Refer.ItemType.Soul || m_Item.type == Refer.ItemType.EventPoint)
		{
			getting_time = 0.5f;
			omegaY = 0.25f;
			postureRot = Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
			upForce = Random.Range(5.0f, 8.0f);

			gettingSpace = GettingSpace.UI;
			gettingMoveType = GettingMoveType.Curve;

			appearBound = 2;
		}
		else if (m_Item.type == Refer.ItemType.Card)
		{
			getting_time = 0.5f;
			// Rises 3 units over 0.5 s via iTween, while timer 1 keeps FloatSpin going for one
			// second before Getting.
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", transform.position + Vector3.up * 3f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1.0f;
			appearScale = 2.0f;
			appearMoveType = AppearMoveType.FloatSpin;
		}
		else if(m_Item.type == Refer.ItemType.SpecialTreasure)
		{
			getting_time = 1.8f;
			omegaY = 0.25f;
			gettingMoveType = GettingMoveType.Spin;

			upForce = Random.Range(6.0f, 9.0f);
		}
		else if (m_Item.type == Refer.ItemType.Item)
		{
			if (true == extEffect)
			{
				getting_time = 0.5f;
				// With extEffect the item floats to 1.5 units above the player's center instead of
				// straight up.
				iTween.MoveTo(gameObject, iTween.Hash(
					"position", Singleton<CharacterManager>.I.myChara.GetCenterPosition() + Vector3.up * 1.5f,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutQuad));
				omegaY = 0.4f;
				timer = 1.0f;
				appearScale = 1.0f;
				appearMoveType = AppearMoveType.FloatSpin;
			}
			else
			{
				getting_time = 1.0f;
				omegaY = 0.25f;
				gettingMoveType = GettingMoveType.Spin;

				upForce = Random.Range(6.0f, 9.0f);
			}
		}
		else if (m_Item.type == Refer.ItemType.Weapon)
		{
			getting_time = 0.5f;
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", transform.position + Vector3.up * 3f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1.0f;
			appearScale = 2.0f;
			appearMoveType = AppearMoveType.FloatSpin;
		}
		else if (m_Item.type == Refer.ItemType.TownDecoration)
		{
			getting_time = 0.5f;
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", transform.position + Vector3.up * 3f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1.0f;
			appearScale = 1.0f;
			appearMoveType = AppearMoveType.FloatSpin;
		}
		else if (m_Item.type == Refer.ItemType.RandomDropAccessory)
		{
			getting_time = 0.5f;
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", transform.position + Vector3.up * 3f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1.0f;
			appearScale = 1.0f;
			appearMoveType = AppearMoveType.FloatSpin;
		}
		else if (m_Item.type == Refer.ItemType.Sp)
		{
			upForce = Random.Range(5.0f, 8.0f);
			getting_time = 1.0f;
			omegaY = 0.0f;
			gettingMoveType = GettingMoveType.Spin;
		}
		else if (m_Item.type == Refer.ItemType.Hp)
		{
			upForce = Random.Range(5.0f, 8.0f);
			getting_time = 1.0f;
			omegaY = 0.0f;
			gettingMoveType = GettingMoveType.Spin;
		}
		else if (m_Item.type == Refer.ItemType.PassiveItem)
		{
			getting_time = 0.5f;
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", transform.position + Vector3.up * 3f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1.0f;
			appearScale = 1.0f;
			appearMoveType = AppearMoveType.FloatSpin;
		}

		//--- 半径設定
		radius = Random.Range(0.5f, 1.0f);

		//--- 力設定
		if (m_Item.type != Refer.ItemType.Card)
		{
			// Random horizontal direction at speed 0.25 to 1 plus upForce upward. Card is skipped
			// and its rise is iTween-driven; FloatSpin types never read velocity.
			velocity
				= Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.right * Random.Range(0.25f, 1.0f)
				+ Vector3.up * upForce;
		}

		//--- トレイルを切る
		if(trail != null)
		{
			// The trail stays off until a UI-space flight turns it on.
			trail.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		switch (state)
		{
			case State.Appear:
				UpdateAppear();
				break;
			case State.Idle:
				// Idle is only entered when Getting found no player, so it retries every frame
				// until one exists.
				if (Singleton<CharacterManager>.I.myChara != null)
				{
					Getting();
				}
				break;
			case State.Getting:
				UpdateGetting();
				break;
		}

		// Posture is updated in every state, after the state step has advanced rotateY.
		UpdatePosture();
	}

	private void UpdateAppear()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		rotateY += omegaY * 1460.0f * deltaTime;

		switch (appearMoveType)
		{
			case AppearMoveType.Jump:
				{
					// Gravity is applied to velocity before moving, one explicit step per frame.
					velocity += Physics.gravity * deltaTime;
					transform.position += velocity * deltaTime;

					Vector3 pos = transform.position;
					// Also requires downward velocity, so a hop that has just been reflected
					// upward is not counted again.
					if (pos.y - radius < 0f && velocity.y < 0f)
					{
						transform.position = new Vector3(transform.position.x, radius, transform.position.z);
						appearBoundCount++;
						// Reflects the vertical speed keeping 80%, e.g. landing at -10 u/s leaves
						// at 8 u/s.
						velocity.y *= -0.8f;

						// With appearBound 1 the first landing ends Appear; types set to 2 hop
						// once more first.
						if (appearBoundCount >= appearBound)
						{
							Getting();
						}
						else if (m_Item.type == Refer.ItemType.Gold)
						{
							Singleton<SoundManager>.I.Play(SoundManager.SE.gold_drop, false);
						}
					}
				}
				break;

			case AppearMoveType.FloatSpin:
				{
					if (timer <= 0f)
					{
						Getting();
					}
					else
					{
						// 姿勢
						float scale = Mathf.Max(1.0f, ((0.5f - timer) / 0.5f));
						// While timer is in (0, 1], (0.5 - timer) / 0.5 stays below 1, e.g. timer
						// 0.25 gives 0.5, so Max keeps the factor at 1 and the model holds
						// defaultScale * appearScale (2x for Card and Weapon).
						model.transform.localScale = defaultScale * scale * appearScale;

						// Decrements after scaling, so the Getting check fires on the frame after
						// timer reaches zero.
						timer -= deltaTime;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Priority: gold icon, soul icon, the event point icon, then the player's center, and finally
	/// the drop's own position when there is no player.
	/// </summary>
	private Vector3 GetEndPosition()
	{
		if (Refer.ItemType.Gold == m_Item.type)
		{
			return Singleton<InGameManager>.I.InGameUI.goldIcon.transform.position;
		}
		if (Refer.ItemType.Soul == m_Item.type)
		{
			return Singleton<InGameManager>.I.InGameUI.soulIcon.transform.position;
		}
		if (Refer.ItemType.EventPoint == m_Item.type)
		{
			GameObject p = Singleton<InGameManager>.I.QuestTypeEventController.GetEventPointIcon(this);
			// With no icon the drop's own position is returned, so the path ends where the drop
			// already is.
			return (null == p) ? transform.position : p.transform.position;
		}
		if (Singleton<CharacterManager>.I.myChara != null)
		{
			return Singleton<CharacterManager>.I.myChara.GetCenterPosition();
		}
		return transform.position;
	}

	public void Getting()
	{
		if (this.gettingSpace == GettingSpace.UI)
		{
			//--- UI空間で取得

			if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
			{
				//サイズ調整一回発動だけで良いはず
				Vector3 pos = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(this.gameObject.transform.position);
				// Projects through the 3D camera to the screen and back through the 2D camera with
				// z zeroed, so the drop keeps its screen spot in UI space.
				pos.z = 0f;
				gameObject.transform.position = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(pos);

				switch (this.m_Item.type)
				{
					case Refer.ItemType.Gold:
						// Shrinks the model to a HUD-sized scale; Init later restores
						// defaultModelScale.
						this.model.transform.localScale = Vector3.one * 0.2f;
						break;
					case Refer.ItemType.Soul:
					case Refer.ItemType.EventPoint:
						this.model.transform.localScale = Vector3.one * 0.1f;
						break;
				}

				// レイヤー変更
				Transform[] all = GetComponentsInChildren<Transform>(true);
				foreach (Transform t in all)
				{
					// Moves the whole hierarchy to the WCAT_UI layer.
					t.gameObject.layer = LayerMask.NameToLayer("WCAT_UI");
				}

				// 回転方向の決定
				bool SetLR = Random.Range(0, 2) == 0 ? true : false;

				//--- 終点座標を取得
				Vector3 endPos = GetEndPosition();

				//--- iTween
				Hashtable hash = iTween.Hash(
					"path",
					new Vector3[]
					{
					(!SetLR)? new Vector3(endPos.x - 0.1f, Mathf.Lerp(endPos.y, gameObject.transform.position.y, 0.2f), endPos.z)
						: new Vector3(endPos.x + 0.1f, Mathf.Lerp(endPos.y, gameObject.transform.position.y, 0.2f), endPos.z),
						endPos
					},
					"timer", 0.3f,
					"easetype", iTween.EaseType.easeInQuad,
					"oncomplete", "ItemGet"
				);
				// The path passes a point 0.1 left or right of the icon, at 20% of the way from
				// the icon's height toward the current height, e.g. icon y 4 and drop y 0 gives
				// 3.2, then ends on the icon; oncomplete calls ItemGet.
				iTween.MoveTo(gameObject, hash);

				if (particle != null)
				{
					particle.gameObject.SetActive(false);
				}

				if (trail != null && Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
				{
					trail.gameObject.SetActive(true);
				}
			}
			else
			{
				// With reduced rendering the catch happens at once with no flight.
				ItemGet();
			}

			// Getting state here only spins in UpdateGetting, since Curve leaves the motion to
			// iTween.
			state = State.Getting;
		}
		else if (Singleton<CharacterManager>.I.myChara != null)
		{
			timer = getting_time;

			//--- 終点座標までの距離を取得しておく
			distance = transform.position - GetEndPosition();

			// startPos is kept for the spId variant, which recomputes distance from it every
			// frame.
			startPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

			// 回転角を設定（近いほど早く回る）
			gettingRotate = Mathf.Lerp(360f, 120f, Mathf.Clamp01((distance.magnitude - 2f) / 4f));

			// gettingRotate above maps distance through clamp01((d - 2) / 4): d 2 gives 360°, d 4
			// gives 240°, d 6 or more gives 120°.
			state = State.Getting;
		}
		else
		{
			// No player and no UI target: wait in Idle.
			state = State.Idle;
		}
	}

	private void UpdateGetting()
	{
		//--- localScale
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		// lerpP becomes 1 - cos((1 - t/T) * 90°), an ease-in: t/T 1 gives 0, t/T 0.5 gives about
		// 0.29, t/T 0 gives 1.
		float lerpP = Mathf.Max(0f, timer / getting_time);
		lerpP = Mathf.Cos(0.0174532925f * ((1f - lerpP) * 90f));
		lerpP = 1f - lerpP;

		if (this.gettingMoveType == GettingMoveType.Liner)
		{
			//--- position & localScale

			// 姿勢
			rotateY += omegaY * 1460.0f * Singleton<TimeManager>.I.DeltaTime3D;

			// 移動
			this.gameObject.transform.position = GetEndPosition() + distance * (1f - (lerpP * lerpP));
			// Position keeps distance * (1 - lerpP²), e.g. lerpP 0.5 keeps 75%; scale is at least
			// 1 and shrinks from appearScale.
			this.model.transform.localScale = defaultScale * Mathf.Max(1.0f, appearScale * (1f - lerpP));

			if (timer <= 0f || Singleton<CharacterManager>.I.myChara == null)
			{
				ItemGet();
			}
		}
		else if (this.gettingMoveType == GettingMoveType.Spin)
		{
			//--- position

			// 姿勢
			rotateY += omegaY * 1460.0f * Singleton<TimeManager>.I.DeltaTime3D;
			// 移動
			if (0 < m_Item.spId)
			{
				// Recomputed from startPos each frame so the path follows a moving target, and the
				// offset reaches zero at lerpP 1.
				distance = startPos - GetEndPosition();
				this.gameObject.transform.position = GetEndPosition() + (Quaternion.Euler(0.0f, gettingRotate * lerpP, 0.0f) * (distance * (1f - (lerpP * 1f))));

				// Once 0.2 s remain, a single 0.4 s tween shrinks the object to 0.1; isSpineScale
				// stops the tween from restarting.
				if (!isSpineScale
					&& timer - 0.2f <= 0.0f
					&& Singleton<CharacterManager>.I.myChara != null)
				{
					isSpineScale = true;
					Hashtable ht = iTween.Hash(	"scale", new Vector3(0.1f, 0.1f, 0.1f),
												"delay", 0f,
												"time", 0.4f,
												"islocal", false,
												"easetype", iTween.EaseType.linear);
					iTween.ScaleTo(this.gameObject, ht);
				}

				// lerpP clamps at 1 when timer hits 0, so the drop sits on the target for another
				// 0.5 s before ItemGet.
				if (timer + 0.5f <= 0f || Singleton<CharacterManager>.I.myChara == null)
				{
					ItemGet();
				}
			}
			else
			{
				// Without spId the offset only shrinks to 20% of distance, rotated by the full
				// gettingRotate, so ItemGet fires slightly off the target.
				this.gameObject.transform.position = GetEndPosition() + (Quaternion.Euler(0.0f, gettingRotate * lerpP, 0.0f) * (distance * (1f - (lerpP * 0.8f))));

				if (timer <= 0f || Singleton<CharacterManager>.I.myChara == null)
				{
					ItemGet();
				}
			}
		}
		else if (this.gettingMoveType == GettingMoveType.Curve)
		{
			//--- position & localScale

			// 姿勢
			rotateY += omegaY * 1460.0f * Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	/// <summary>
	/// Most types face the camera through Util.LookRotation and then add the accumulated Y spin;
	/// the branch depends on type and, for some types, on whether the drop is still appearing.
	/// </summary>
	private void UpdatePosture()
	{
		//--- 回転
		Vector3 to_camera = Singleton<CameraManager>.I.root3D.transform.position - transform.position;

		if (this.m_Item.type == Refer.ItemType.Gold)
		{
			if (state == State.Appear)
			{
				// Gold faces the camera while spinning during Appear, then spins flat about world
				// Y.
				model.transform.rotation = Util.LookRotation(to_camera) * Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
			}
			else
			{
				model.transform.rotation = Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
			}
		}
		else if (this.m_Item.type == Refer.ItemType.Soul || this.m_Item.type == Refer.ItemType.EventPoint)
		{
			if (state == State.Appear)
			{
				// Soul and EventPoint tumble from their random postureRot during Appear, then lie
				// with X at 90° while spinning.
				model.transform.rotation = postureRot * Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
			}
			else
			{
				model.transform.rotation = Quaternion.Euler(90, this.startRotateY + this.rotateY, 0.0f);
			}
		}
		else if (m_Item.type == Refer.ItemType.Card)
		{
			model.transform.rotation = Util.LookRotation(to_camera) * Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 30.0f);
		}
		else if (m_Item.type == Refer.ItemType.Weapon)
		{
			model.transform.rotation = Util.LookRotation(to_camera) * Quaternion.Euler(300.0f, this.startRotateY + this.rotateY, 0.0f);
		}
		else if (m_Item.type == Refer.ItemType.TownDecoration)
		{
			model.transform.rotation = Util.LookRotation(to_camera) * Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
		}
		else if(m_Item.type == Refer.ItemType.Item || m_Item.type == Refer.ItemType.SpecialTreasure)
		{
			model.transform.rotation = Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
		}
		else if (m_Item.type == Refer.ItemType.Sp || m_Item.type == Refer.ItemType.Hp)
		{
			// Sp and Hp only face the camera; no spin is applied.
			model.transform.rotation = Util.LookRotation(to_camera);
		}
		else if (m_Item.type == Refer.ItemType.PassiveItem)
		{
            model.transform.rotation = Util.LookRotation(to_camera) * Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
		}
		else if (m_Item.type == Refer.ItemType.RandomDropAccessory)
		{
			model.transform.rotation = Util.LookRotation(to_camera) * Quaternion.Euler(0.0f, this.startRotateY + this.rotateY, 0.0f);
		}
	}

	public void ItemGet()
	{
		// Collection can be reached from the iTween callback and from timers; the flag makes later
		// calls return until LateUpdate clears it.
		if(isRelease)
		{
			return;
		}
		if (Singleton<InGameManager>.IsValid())
		{
			// The catch is reported only while an InGameManager exists.
			Singleton<InGameManager>.I.CatchItem(m_Item);
		}

		// Hp and Sp never create the pickup effect.
		if(m_Item.type == Refer.ItemType.Hp ||
			m_Item.type == Refer.ItemType.Sp)
		{
			//なし
		}
		else if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll &&
			Singleton<CharacterManager>.I.myChara != null)
		{
			//エフェクト作成
			EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.ItemGet, Singleton<CharacterManager>.I.myChara.myTransform);
			// The effect is created on the player's transform and only played when creation
			// returned one.
			if (effect != null) effect.PlayDefault();
		}

		// Defers removal to LateUpdate instead of releasing here.
		isRelease = true;
	}

	private void LateUpdate()
	{
		if (isRelease)
		{
			// Cleared before Release so a reused instance does not release itself again.
			isRelease = false;

			//ゴミ箱にいれる処理
			if (Singleton<StageManager>.IsValid()) Singleton<StageManager>.I.dropItems.Remove(this);

			// Removed from the stage's drop list first, then returned via Release.
			Release();
		}
	}
}
