/*
 * Overhead HUD for a StageObject: an HP gauge, a marker icon, a digit-sprite level, a name and a
 * respawn-time label. UpdatePosition projects the point above the parent through the 3D camera
 * into the 2D UI camera. It clamps that point inside the HP-bar panel and applies the stage's bar
 * scale. The gauge shows for a period set by DispOn, counted down with UI delta time. The icon
 * stays until SetupIcon receives an out-of-range type.
 */
using UnityEngine;

public class UI_Life : CachedObject
{
	public enum IconType
	{
		/// <summary>
		/// Values 0 to 9 index IconNames, so the enum and that array must stay in the same order.
		/// None and Max are bounds that SetupIcon rejects.
		/// </summary>
		None = -1,
		Boss = 0,             // 討伐対象
		Warning = 1,          // 危険
		DeffenceObject = 2,   // 防衛
		DestroyObject = 3,    // 破壊
		Flag = 4,             // 旗
		FookTarget = 5,       // フック対象
		Transport = 6,        // 搬送
		Notify1 = 7,	       // 通知１
		Notify2 = 8,	       // 通知２
		Notify3 = 9	   // 通知３
		,
		Max		// 終端
	}
	public StageObject parent;

	[SerializeField]
	GameObject exGaugeRoot;
	[SerializeField]
	exSprite exGauge;
	[SerializeField]
	exSprite exIcon;
	[SerializeField]
	exSprite exLevel001;
	[SerializeField]
	exSprite exLevel010;
	[SerializeField]
	exSprite exLevel100;
	[SerializeField]
	exSprite exLevel1000;
	[SerializeField]
	exSprite exLevel10000;
	[SerializeField]
	exSprite exLevelLv;
	[SerializeField] UILabel labelRebornTime;
	protected float displayTime;
	protected bool isDisplayGuage;
	
	protected bool isDisplayIcon;

	[SerializeField]
	UILabel labelName;

	/// <summary>
	/// Sprite names in IconType order; for example, IconType.Flag (4) selects "icn_flag".
	/// </summary>
	private static readonly string[] IconNames = {
		"icn_boss",
		"icn_danger",
		"icn_defense",
		"icn_destruct",
		"icn_flag",
		"icn_fookshot",
		"icn_transport",
		"icn_notify_1",
		"icn_notify_2",
		"icn_notify_3"
	};

	/// <summary>
	/// Both offsets are multiplied by the parent's Height and by heightCorrection. The stand offset
	/// sits 10% higher.
	/// </summary>
	protected Vector3 labelOffset = Vector3.up * 1f;
	protected Vector3 standLabelOffset = Vector3.up * 1.1f;

	public bool isUseStand = false;

	Vector3 offsetValue = Vector3.zero;

	float heightCorrection = 1f;
	/// <summary>
	/// Defaults used until Start reads the real panel size from UIManager.
	/// </summary>
	float panelWidth = 600f;
	float panelHeight = 800f;

	public Vector3 Offset
	{
		set { this.offsetValue = value; }
	}

	public float HeightCorrection
	{
		set { this.heightCorrection = value; }
	}

	public bool IsDisplayGuage
	{
		get { return isDisplayGuage; }
	}

	void Start()
	{
		panelWidth = UIManager.I.HPBarsPanelWidth;
		panelHeight = UIManager.I.HPBarsPanelHeight;
	}

	public override void Init()
	{
		base.Init();
		exIcon.gameObject.SetActive(false);
		isDisplayIcon = false;
		labelName.gameObject.SetActive(false);
	}

	public void DispOn(float time)
	{
		isDisplayGuage = true;
		exGaugeRoot.SetActive(true);
		displayTime = time;
	}

	public void DispOff()
	{
		isDisplayGuage = false;
		exGaugeRoot.SetActive(false);
	}

	void Update()
	{
		if (isDisplayGuage || isDisplayIcon)
		{
			// An inactive parent hides the gauge and skips positioning for this frame.
			if (parent != null && !parent.gameObject.activeInHierarchy)
			{
				DispOff();
				return;
			}
			UpdatePosition();

			// Once displayTime reaches zero, DispOff hides the gauge. An icon that is still shown
			// keeps being positioned each frame.
			if (displayTime <= 0f)
			{
				DispOff();
			}
			else
			{
				displayTime -= TimeManager.I.DeltaTimeUI;
			}
		}

		if (isDisplayIcon)
		{
			if (isDisplayGuage)
			{
				// With the gauge shown, the icon moves 53 units left to sit beside it. On its own,
				// the icon is centred.
				Vector2 pos = exIcon.offset;
				pos.x = -53.0f;
				exIcon.offset = pos;
			}
			else
			{
				Vector2 pos = exIcon.offset;
				pos.x = 0.0f;
				exIcon.offset = pos;
			}
		}
	}

	public void UpdatePosition()
	{
		if (!CameraManager.IsValid())
		{
			return;
		}
		if (null == parent)
		{
			return;
		}

		Vector3 wldPos = this.GetWorldPosition();
		Vector3 viwPos = CameraManager.I.root3D.camera.WorldToViewportPoint(wldPos);

		// A point behind the camera (z < 0) projects mirrored, so x and y are negated. For
		// example, x 0.3 becomes -0.3, off the left side, and the clamp below pins it to the left
		// edge.
		if (viwPos.z < 0f)
		{
			viwPos.x = viwPos.x * -1;
			viwPos.y = viwPos.y * -1;
		}

		if (CameraManager.I.root2D != null)
		{
			viwPos = CameraManager.I.root2D.camera.ViewportToWorldPoint(viwPos);
			viwPos.z = 0;
			this.transform.position = viwPos;
	
			float offsetX = this.transform.localPosition.x + this.offsetValue.x;
			float offsetY = this.transform.localPosition.y + this.offsetValue.y;

			// With the default 600x800 panel, y is kept within -150..360 and x within -220..260.
			// For example, a y of 500 becomes 360.
			float maxHeight = this.panelHeight * 0.5f - 40f;
			float minHeight = -this.panelHeight * 0.5f + 250f;
			float maxWidth = this.panelWidth * 0.5f - 40f;
			float minWidth = -this.panelWidth * 0.5f + 80f;

			if (offsetY > maxHeight)
			{
				offsetY = maxHeight;
			}
			else if (offsetY < minHeight)
			{
				offsetY = minHeight;
			}
			if (offsetX > maxWidth)
			{
				offsetX = maxWidth;
			}
			else if (offsetX < minWidth)
			{
				offsetX = minWidth;
			}

			// The clamped position is written back with z fixed at 3.
			this.transform.localPosition = new Vector3(offsetX, offsetY, 3f);
		}

		if (StageManager.IsValid())
			this.transform.localScale = new Vector3(StageManager.I.HpBarScale, StageManager.I.HpBarScale, 1);
	}

	/// <summary>
	/// ゲージの表示色を変更する(public側から利用する場合)
	/// </summary>
	/// <param name="col"></param>
	public void SetGaugeColor( Color col )
	{
		exGauge.color = col;
	}

	public void SetupIcon(IconType iconType)
	{
		// Any type outside Boss..Notify3 hides the icon.
		if ((int)iconType <= (int)IconType.None || (int)iconType >= (int)IconType.Max)
		{
			exIcon.gameObject.SetActive(false);
			isDisplayIcon = false;
			return;
		}
		// If an icon is already shown with the requested sprite index, nothing is reset.
		if (isDisplayIcon)
		{
			// アイコンが変わっていないならスキップ
			if (exIcon.index == exIcon.atlas.GetIndexByName(IconNames[(int)iconType]))
			{
				return;
			}
		}
		else
		{
			exIcon.gameObject.SetActive(true);
			isDisplayIcon = true;
		}
		exIcon.SetSprite(exIcon.atlas, exIcon.atlas.GetIndexByName(IconNames[(int)iconType]), false);

		// フック対象だったら表示を1.5倍に。
		if (iconType == IconType.FookTarget)
		{
			// Other types leave the icon's scale as it is. SetupNotifyIcon sets the scale itself
			// before calling here.
			exIcon.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		}
	}

	public void SetupLevel(bool isVisible, int level)
	{
		if (isVisible)
		{
			// Shows up to five digits, each as the sprite "battle_font_" plus that digit. Every
			// digit beyond the first moves the Lv label 10 units left. For 345, the digits 5, 4
			// and 3 are shown and the label sits at -50.
			level = Mathf.Clamp(level, 0, 99999);
			float resultPosX = -30.0f;

			exLevel001.gameObject.SetActive(true);
			int keta001 = (level) % 10;
			exLevel001.SetSprite(exLevel001.atlas, exLevel001.atlas.GetIndexByName("battle_font_" + keta001), false);
			exLevel001.Commit();

			if (level >= 10)
			{
				exLevel010.gameObject.SetActive(true);
				int keta010 = (level / 10) % 10;
				exLevel010.SetSprite(exLevel010.atlas, exLevel010.atlas.GetIndexByName("battle_font_" + keta010), false);
				exLevel010.Commit();
				resultPosX += -10.0f;
			}
			else
			{
				exLevel010.gameObject.SetActive(false);
			}

			if (level >= 100)
			{
				this.exLevel100.gameObject.SetActive(true);
				int keta100 = (level / 100) % 10;
				this.exLevel100.SetSprite(this.exLevel100.atlas, this.exLevel100.atlas.GetIndexByName("battle_font_" + keta100), false);
				this.exLevel100.Commit();
				resultPosX += -10.0f;
			}
			else
			{
				this.exLevel100.gameObject.SetActive(false);
			}
			if (level >= 1000)
			{
				this.exLevel1000.gameObject.SetActive(true);
				int keta1000 = (level / 1000) % 10;
				this.exLevel1000.SetSprite(this.exLevel1000.atlas, this.exLevel1000.atlas.GetIndexByName("battle_font_" + keta1000), false);
				this.exLevel1000.Commit();
				resultPosX += -10.0f;
			}
			else
			{
				this.exLevel1000.gameObject.SetActive(false);
			}
			if (level >= 10000)
			{
				this.exLevel10000.gameObject.SetActive(true);
				int keta10000 = (level / 10000) % 10;
				this.exLevel10000.SetSprite(this.exLevel10000.atlas, this.exLevel10000.atlas.GetIndexByName("battle_font_" + keta10000), false);
				this.exLevel10000.Commit();
				resultPosX += -10.0f;
			}
			else
			{
				this.exLevel10000.gameObject.SetActive(false);
			}
			this.exLevelLv.gameObject.SetActive(true);
			Vector2 posL = exLevelLv.offset;
			posL.x = resultPosX;
			exLevelLv.offset = posL;
		}
		else
		{
			this.exLevel001.gameObject.SetActive(false);
			this.exLevel010.gameObject.SetActive(false);
			this.exLevel100.gameObject.SetActive(false);
			this.exLevel1000.gameObject.SetActive(false);
			this.exLevel10000.gameObject.SetActive(false);
			this.exLevelLv.gameObject.SetActive(false);
		}
	}

	public void SetTime(bool isVisible, int time)
	{
		if (isVisible)
		{
			// Clamped to two digits and formatted into the restart message. It is repositioned at
			// once so the label appears in place.
			time = Mathf.Clamp(time, 0, 99);
			labelRebornTime.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.QUEST_RESTART_TIME_MESSAGE), time);
			labelRebornTime.gameObject.SetActive(true);
			UpdatePosition();
		}
		else
		{
			labelRebornTime.gameObject.SetActive(false);
		}
	}

	public float fillAmount
	{
		// Fill is the gauge's horizontal scale: 0.5 halves its width, and the y scale is kept.
		set { this.exGauge.scale = new Vector2(value, this.exGauge.scale.y); }
		get { return this.exGauge.scale.x; }
	}

	public Color color
	{
		set { this.SetGaugeColor(value); }
		get { return this.exGauge.color; }
	}

	public void SetupNotifyIcon(int notifyLevel, float size){
		exIcon.gameObject.transform.localScale = new Vector3(size, size, size);
		// notifyLevel 0, 1 and 2 map to Notify1..Notify3. A level of 3 reaches Max, and
		// SetupIcon's range check hides the icon.
		int typeNo = (int)IconType.Notify1 + notifyLevel;
		SetupIcon((IconType)typeNo);
	}

	public void SetName(string name)
	{
		this.labelName.gameObject.SetActive(true);
		this.labelName.text = name;
	}

	public void ResetName()
	{
		this.labelName.gameObject.SetActive(false);
	}
	
	public Vector3 GetWorldPosition()
	{
		// parent must be set. For Height 2 and correction 1, the point sits 2 units above the
		// parent, or 2.2 with isUseStand.
		Vector3 offset = this.isUseStand == false ? this.labelOffset * this.parent.Height * this.heightCorrection : this.standLabelOffset * this.parent.Height * this.heightCorrection;
		return this.parent.myTransform.position + offset;
	}
}
