/*
 * Plays a skill cut-in made of a character texture, a scrolling background, two slash lines and a
 * skill-name label that slides along the lines. Play or PlayPrefabCutIn set up the widgets, set
 * step to Appear and start a 0.25 s iTween value tween whose OnUpdateAppear opens the lines and
 * slides the label in. OnCompleteAppear switches to Idle and schedules a second tween, delayed by
 * m_ViewTime, whose callbacks OnStartRemove, OnUpdateRemove and OnCompleteRemove fade everything
 * and deactivate the object. Update runs every frame and turns the shared fields (slashDeg,
 * sizeDeg, offsets, scale) into material parameters and line and label placement, so the tween
 * callbacks only need to change those fields.
 */
using UnityEngine;
using System;
using static Refer;

public class CutIn : MonoBehaviour {
	protected enum Step {
		Appear,
		Idle,
		Remove,
	}
	
	/// <summary>
	/// Update reads step to decide whether to pin the label at skillNameBasePos; in Appear and
	/// Remove the tween callbacks place the label instead.
	/// </summary>
	protected Step step;
	
	public float scale = 1;
	/// <summary>
	/// Update sends charaOffset and charaScale to the chara material as the _MainTex offset and
	/// scale each frame; Start overwrites the inspector values with fixed ones.
	/// </summary>
	[SerializeField]
	public Vector2 charaOffset = new Vector2(0.5f, 0.5f);
	public Vector2 charaScale = new Vector2(1f, 1f);
	
	private Vector3 slashStartPoint;
    private Vector3 slashEndPoint;
	
	public UIPanel parentPanel;
	
	public UITexture chara;
	public UITexture bg;
	public float slashDeg;
	/// <summary>
	/// sizeDeg is half the opening between the slash lines: lines[0] lies at slashDeg + sizeDeg and
	/// lines[1] at slashDeg - sizeDeg. The appear tween raises it from 0 to sizeDegEnd, and
	/// OnCompleteRemove resets it to 0.
	/// </summary>
	public float sizeDeg;
	public float sizeDegEnd = 10.7f;
	/// <summary>
	/// panelWidth is the size before scale is applied; Start derives it from the parent panel.
	/// </summary>
	protected float panelWidth = 600f;
	/// <summary>
	/// The number of seconds the cut-in stays in Idle before the remove tween starts.
	/// </summary>
	protected float m_ViewTime = 1f;

	public UISprite[] lines = new UISprite[2];
	
	/// <summary>
	/// bgOffset starts equal to charaOffset, and Update advances its x every frame, so the
	/// background drifts while the character stays still.
	/// </summary>
	protected Vector2 bgOffset;
	public float bgRotate;
	Player player;

	public UILabel skillName;
	/// <summary>
	/// skillNameStartPos lies one label width further along the upper line than skillNameBasePos,
	/// and the appear tween slides the label from the first to the second.
	/// </summary>
	protected Vector3 skillNameStartPos;
	protected Vector3 skillNameBasePos;
	protected float baseTextWidth;

	/// <summary>
	/// Holds the prefab instance made by PlayPrefabCutIn; OnCompleteRemove destroys it.
	/// </summary>
	private GameObject CutinObj;

	protected Action onStartRemove;
	
    private void Awake()
    {
	}
	// Use this for initialization
	protected virtual void Start () {
		// panelWidth uses at most 0.75 of the height. For a 1080x1920 panel, scl is 0.75 and
		// panelWidth is min(1080, 1440) = 1080. For a 1920x1080 panel, scl is 0.5625 and
		// panelWidth is min(1920, 607.5) = 607.5.
		Vector3 basePos = new Vector3(0, 0, 0);

		scale = 2;
		charaOffset = new Vector2(-0.5f, 0.32f);
		charaScale = new Vector2(1.75f, 1.75f);
		slashDeg = 20.45f;
		sizeDeg = 0f;

		chara.transform.localPosition = basePos;
		bg.transform.localPosition = basePos;
		
		bgOffset = charaOffset;

		bgRotate = slashDeg;

		float w = parentPanel.width;
		float h = parentPanel.height;
		float scl = Mathf.Min(0.75f, h / w);
		panelWidth = Mathf.Min(w, h * scl);
	}
	
	protected virtual void Update() {
		// Both textures are squares of side panelWidth * scale, so with scale 2 and panelWidth
		// 1080 each is 2160 wide.
		float width = panelWidth * scale;
		chara.width = chara.height = (int)width;
		bg.width = bg.height = (int)width;
		
		if (chara.drawCall != null) {
			chara.drawCall.dynamicMaterial.SetTextureOffset("_MainTex", charaOffset);
			chara.drawCall.dynamicMaterial.SetTextureScale("_MainTex", charaScale);

			chara.drawCall.dynamicMaterial.SetFloat("_SlashDegree", slashDeg);
			chara.drawCall.dynamicMaterial.SetFloat("_SizeDegree", sizeDeg);
		}
		if (bg.drawCall != null) {
			bg.drawCall.dynamicMaterial.SetTextureOffset("_MainTex", bgOffset);
			bg.drawCall.dynamicMaterial.SetTextureScale("_MainTex", charaScale);

			bg.drawCall.dynamicMaterial.SetFloat("_SlashDegree", slashDeg);
			bg.drawCall.dynamicMaterial.SetFloat("_SizeDegree", sizeDeg);
			bg.drawCall.dynamicMaterial.SetFloat("_Rotate", bgRotate);
		}
		
		bgOffset.x += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;
		
		// startPoint is the lower-left corner of that square, raised or lowered with chara, and
		// both lines grow from it.
		Vector3 startPoint = new Vector3(-width * 0.5f, -width * 0.5f + chara.transform.localPosition.y, -0.50f);
		
		if (lines[0] != null) {
			float deg = slashDeg + sizeDeg;
			// The line runs from 0.49 to 1.51 panel widths horizontally, and dividing by cos turns
			// those spans into lengths along the slanted line. With panelWidth 1080 and deg 31.15,
			// cos is about 0.856, so the width is about 1080 * 1.02 / 0.856 ≈ 1287.
			float outLineWidth = (panelWidth * 1.51f) / Mathf.Cos(Mathf.Deg2Rad * deg);
			float inLineWidth = (panelWidth * 0.49f) / Mathf.Cos(Mathf.Deg2Rad * deg);
			Vector3 lineVec = Quaternion.Euler(0, 0, deg) * Vector3.right;
			Vector3 lineDir = lineVec.normalized;
			Vector3 out_point = startPoint + lineDir * outLineWidth;
			Vector3 in_point = startPoint + lineDir * inLineWidth;
			lines[0].transform.localPosition = out_point;
			lines[0].transform.localRotation = Quaternion.Euler(0, 0, deg);
			lines[0].width = (int)(out_point - in_point).magnitude;
			
			// The label sits one line height above the upper line, at 1.5 panel widths along it.
			skillNameStartPos = startPoint + new Vector3(0, (float)lines[0].height, 0f) + lineDir * ((panelWidth * 1.50f) / Mathf.Cos(Mathf.Deg2Rad * deg) + skillName.width);
			skillNameBasePos = startPoint + new Vector3(0, (float)lines[0].height, 0f) + lineDir * ((panelWidth * 1.50f) / Mathf.Cos(Mathf.Deg2Rad * deg));
			skillName.transform.localRotation = Quaternion.Euler(0, 0, deg);
			// The label is no wider than its text width captured in Play and no wider than the
			// line.
			skillName.width = (int)Mathf.Min(baseTextWidth, (float)lines[0].width);
		}
		
		{
			float deg = slashDeg - sizeDeg;
			float outLineWidth = (panelWidth * 1.51f) / Mathf.Cos(Mathf.Deg2Rad * deg);
			float inLineWidth = (panelWidth * 0.49f) / Mathf.Cos(Mathf.Deg2Rad * deg);
			Vector3 lineVec = Quaternion.Euler(0, 0, deg) * Vector3.right;
			Vector3 lineDir = lineVec.normalized;
			Vector3 out_point = startPoint + lineDir * outLineWidth;
			Vector3 in_point = startPoint + lineDir * inLineWidth;
			lines[1].transform.localPosition = in_point;
			lines[1].width = (int)(out_point - in_point).magnitude;
			
			lines[1].transform.localRotation = Quaternion.Euler(0, 0, deg);
			
			if (step == Step.Idle) {
				skillName.transform.localPosition = skillNameBasePos;
			}
		}
	}

	public void SetBGColor(Color col) {
	}

	/// <summary>
	/// Hides every built-in widget and shows the card's cut-in prefab instead, parented under this
	/// object. The same appear and remove tweens still run.
	/// </summary>
	public void PlayPrefabCutIn(Player player, ActionSkillTable.Data actSkillData, Action onStartRemove) {
		this.player = player;
		this.onStartRemove = onStartRemove;

		gameObject.SetActive(true);

		bg.gameObject.SetActive(false);
		chara.gameObject.SetActive(false);
		skillName.gameObject.SetActive(false);
		lines[0].gameObject.SetActive(false);
		lines[1].gameObject.SetActive(false);

		step = Step.Appear;

		int cutinType = GetCutInType(actSkillData, player);
		GameObject obj = Singleton<ResourceManager>.I.Load(CardModel.Param.GetPrefabCutInPath(player.unit.Card.cardId, cutinType)) as GameObject;
		CutinObj = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
		CutinObj.transform.parent = gameObject.transform;
		CutinObj.transform.localPosition = Vector3.zero;
		CutinObj.transform.localScale = Vector3.one;

		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateAppear", "oncomplete", "OnCompleteAppear"));
	}

	/// <summary>
	/// baseTextWidth is read right after the new text is set, and Update later uses it as the
	/// label's width cap; the label's start position comes from the most recent Update.
	/// </summary>
	public void Play(Player player, ActionSkillTable.Data actSkillData, Action onStartRemove, Action OnCompleteClose = null) {
		this.player = player;
		skillName.text = actSkillData.skillName;
		this.onStartRemove = onStartRemove;

		baseTextWidth = skillName.width;
		
		gameObject.SetActive(true);
		skillName.gameObject.SetActive(true);
		lines[0].gameObject.SetActive(true);
		lines[1].gameObject.SetActive(true);
		lines[0].alpha = 1f;
		lines[1].alpha = 1f;
		skillName.alpha = 1f;
		skillName.transform.localPosition = skillNameStartPos;
		
		step = Step.Appear;

		int cutinType = GetCutInType(actSkillData, player);
		// The card's variant bust is used only for action skills that resolve to a positive cut-in
		// type; otherwise the texture for type 0 is loaded.
		if (InGameUtility.IsActionSkill(actSkillData.skillId) && cutinType > 0) {
			chara.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, player.unit.Card.cardId, cutinType)) as Texture2D;
		}
		else {
			chara.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, player.unit.Card.cardId, 0)) as Texture2D;
		}
		chara.gameObject.SetActive(true);
		bg.gameObject.SetActive(true);
		chara.alpha = 1f;
		bg.alpha = 1f;

		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateAppear", "oncomplete", "OnCompleteAppear"));
	}

	/// <summary>
	/// Returns 0 when the card has neither cut-in type. subTypes 1 and 3 pick cutinType1 and
	/// subTypes 2 and 4 pick cutinType2, but only when that type is positive. Otherwise the
	/// player's statuses decide. For example, subType 1 with cutinType1 = 0 falls through to the
	/// status check.
	/// </summary>
	private int GetCutInType(ActionSkillTable.Data actSkillData, Player player) {
		int cutinType = 0;
		if (player.unit.Card.cutinType1 <= 0 && player.unit.Card.cutinType2 <= 0) {
			return cutinType;
		}

		if (actSkillData.subType == 1 && player.unit.Card.cutinType1 > 0) { // TYPE1
			cutinType = player.unit.Card.cutinType1;
		}
		else if (actSkillData.subType == 2 && player.unit.Card.cutinType2 > 0) { // TYPE2
			cutinType = player.unit.Card.cutinType2;
		}
		else if (actSkillData.subType == 3 && player.unit.Card.cutinType1 > 0) { // TYPE1
			cutinType = player.unit.Card.cutinType1;
		}
		else if (actSkillData.subType == 4 && player.unit.Card.cutinType2 > 0) { // TYPE2
			cutinType = player.unit.Card.cutinType2;
		}
		else {
			ActionSkillType actionType = ActionSkillType.None;
			CharacterStatus status = player.GetStatus(Status.ModeChange);
			if (status != null) {
				actionType = status.GetCutInType();
			}

			// SuperParamUp is checked after ModeChange, so when both statuses are present its
			// cut-in type wins.
			status = player.GetStatus(Status.SuperParamUp);
			if (status != null) {
				actionType = status.GetCutInType();
			}

			if (player.unit.Card.cutinType1 > 0 && actionType == ActionSkillType.SpecialCutIn1) {
				cutinType = player.unit.Card.cutinType1;
			}
			else if (player.unit.Card.cutinType2 > 0 && actionType == ActionSkillType.SpecialCutIn2) {
				cutinType = player.unit.Card.cutinType2;
			}
			else if (player.unit.Card.cutinType1 > 0 && actionType == ActionSkillType.PrefabCutIn1) {
				cutinType = player.unit.Card.cutinType1;
			}
			else if (player.unit.Card.cutinType2 > 0 && actionType == ActionSkillType.PrefabCutIn2) {
				cutinType = player.unit.Card.cutinType2;
			}
		}
		return cutinType;
	}
	
	public virtual void OnUpdateAppear(float rate) {
		this.sizeDeg = Mathf.Lerp(0f, this.sizeDegEnd, rate);
		if (player.EquipWeapon != null) {
			// Tints the background from white to the colour in DataTableList.SkillCutInBgColor at
			// the equipped weapon's type index; without a weapon the colour stays unchanged.
			this.bg.color = Color.Lerp(Color.white, DataTableList.SkillCutInBgColor[(int)player.EquipWeapon.type], rate);
		}
		this.skillName.transform.localPosition = Vector3.Lerp(this.skillNameStartPos, this.skillNameBasePos, rate);
	}
	
	public void OnCompleteAppear() {
		step = Step.Idle;
		// The remove tween has no ease type. Its onstart fires after the m_ViewTime delay, so
		// Remove begins about m_ViewTime seconds after the appear tween ends.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "delay", m_ViewTime, "onstart", "OnStartRemove", "onupdate", "OnUpdateRemove", "oncomplete", "OnCompleteRemove"));
	}

	/// <summary>
	/// iTween calls this by name as the remove tween starts; it tells the caller through
	/// onStartRemove before the fade begins.
	/// </summary>
	private void OnStartRemove() {
		step = Step.Remove;

		if (onStartRemove != null) onStartRemove();
	}
	
	public virtual void OnUpdateRemove(float rate) {
		chara.alpha = 1f - rate;
		bg.alpha = 1f - rate;
		lines[0].alpha = 1f - rate;
		lines[1].alpha = 1f - rate;
		// Holds the label at its resting point while it fades, because Update no longer pins it
		// once step is Remove.
		this.skillName.transform.localPosition = skillNameBasePos;
		skillName.alpha = 1f - rate;
	}
	
	/// <summary>
	/// Resetting sizeDeg to 0 makes the next play open from closed lines. Deactivating the object
	/// stops Update until the next Play.
	/// </summary>
	public virtual void OnCompleteRemove() {
		this.sizeDeg = 0f;
		chara.alpha = 0f;
		bg.alpha = 0f;
		lines[0].alpha = 0f;
		lines[1].alpha = 0f;
		skillName.alpha = 0f;
		gameObject.SetActive(false);
		if (CutinObj != null) {
			Destroy(CutinObj);
		}
	}
}
