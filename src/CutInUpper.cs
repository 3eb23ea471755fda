/*
 * Shows a variant cut-in placed at a chosen height. It adds a second background texture (m_Bg2)
 * and a message bar behind a label that runs under the lower slash line. Play stops any running
 * cut-in, copies the caller's values into the fields shared with CutIn, and runs OnUpdateAppear(0)
 * and Update once so that the positions match the new values before the widgets appear. It then
 * starts the same appear tween as the base class. The overrides add fading of m_Bg2, growth of the
 * message bar and a close callback to the base appear and remove steps.
 */
using UnityEngine;
using System;
using static Refer;

public class CutInUpper : CutIn
{
	/// <summary>
	/// m_Bg2 is a second background layer that uses the chara offset and scale and shows the
	/// texture loaded from bgId.
	/// </summary>
	[SerializeField]
	private UITexture m_Bg2;
	private const string CUTIN_CHARA_IMAGE_PATH = "TexturesDL/CutIn/Character/{0}.png";
	private const string CUTIN_BG_IMAGE_PATH = "TexturesDL/CutIn/BG/{0}.png";
	/// <summary>
	/// Only the y value is used: SetupBasePosition moves chara, bg and m_Bg2 there, and Update
	/// places the lines relative to chara's y.
	/// </summary>
	[SerializeField]
	private Vector3 basePosition = new Vector3(0, 1050, 0);
	/// <summary>
	/// This is the full height the message bar grows to during appear. It is also the extra width
	/// added to the bar beyond the lower line.
	/// </summary>
	[SerializeField]
	private int m_BaseMsgBgHeight = 100;
	/// <summary>
	/// An extra vertical shift applied only to the label's resting position below the lower line.
	/// </summary>
	[SerializeField]
	private int m_SkillNameOffsetY = -10;
	[SerializeField]
	private UITexture m_MessageBG = null;

	private System.Action m_OnCompleteClose = null;

	/// <summary>
	/// Puts all three textures at one vertical point so the lines, label and bar follow together.
	/// </summary>
	private void SetupBasePosition(float posY)
	{
		basePosition = Vector3.up * posY;
		chara.transform.localPosition = basePosition;
		bg.transform.localPosition = basePosition;
		m_Bg2.transform.localPosition = basePosition;
	}

	/// <summary>
	/// Does not call base.Start, so scale, charaOffset, charaScale and slashDeg keep their
	/// inspector values. OnUpdateAppear(0) starts the lines closed and the message bar at height 0.
	/// </summary>
	protected override void Start()
	{
		SetupBasePosition(basePosition.y);
		bgOffset = charaOffset;
		bgRotate = slashDeg;

		float w = parentPanel.width;
		float h = parentPanel.height;
		float scl = Mathf.Min(0.75f, h / w);
		panelWidth = Mathf.Min(w, h * scl);
		OnUpdateAppear(0f);
	}

	protected override void Update()
	{
		float width = panelWidth * scale;
		chara.width = chara.height = (int)width;
		bg.width = bg.height = (int)width;
		m_Bg2.width = m_Bg2.height = (int)width;

		if (chara.drawCall != null) {
			chara.drawCall.dynamicMaterial.SetTextureOffset("_MainTex", charaOffset);
			chara.drawCall.dynamicMaterial.SetTextureScale("_MainTex", charaScale);

			chara.drawCall.dynamicMaterial.SetFloat("_SlashDegree", slashDeg);
			chara.drawCall.dynamicMaterial.SetFloat("_SizeDegree", sizeDeg);
		}
		if (bg.drawCall != null) {
			bg.drawCall.dynamicMaterial.SetTextureOffset("_MainTex", bgOffset);
			// The background texture scale is three times the chara scale, which tiles it more
			// densely. It scrolls at 5.2 rather than the base 4.
			bg.drawCall.dynamicMaterial.SetTextureScale("_MainTex", charaScale * 3);

			bg.drawCall.dynamicMaterial.SetFloat("_SlashDegree", slashDeg);
			bg.drawCall.dynamicMaterial.SetFloat("_SizeDegree", sizeDeg);
			bg.drawCall.dynamicMaterial.SetFloat("_Rotate", bgRotate);
		}
		if( m_Bg2.drawCall != null ) {
			m_Bg2.drawCall.dynamicMaterial.SetTextureOffset("_MainTex", charaOffset);
			m_Bg2.drawCall.dynamicMaterial.SetTextureScale("_MainTex", charaScale);

			m_Bg2.drawCall.dynamicMaterial.SetFloat("_SlashDegree", slashDeg);
			m_Bg2.drawCall.dynamicMaterial.SetFloat("_SizeDegree", sizeDeg);
		}
		bgOffset.x += 5.2f * Singleton<TimeManager>.I.DeltaTimeUI;

		Vector3 startPoint = new Vector3(-width * 0.5f, -width * 0.5f + chara.transform.localPosition.y, -0.50f);

		if (lines[0] != null) {
			float deg = slashDeg + sizeDeg;
			float outLineWidth = (panelWidth * 1.51f) / Mathf.Cos(Mathf.Deg2Rad * deg);
			float inLineWidth = (panelWidth * 0.49f) / Mathf.Cos(Mathf.Deg2Rad * deg);
			Vector3 lineVec = Quaternion.Euler(0, 0, deg) * Vector3.right;
			Vector3 lineDir = lineVec.normalized;
			Vector3 out_point = startPoint + lineDir * outLineWidth;
			Vector3 in_point = startPoint + lineDir * inLineWidth;
			lines[0].transform.localPosition = out_point;
			lines[0].transform.localRotation = Quaternion.Euler(0, 0, deg);
			lines[0].width = (int)(out_point - in_point).magnitude;
		}

		if (lines[1] != null) {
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
			// The label rides one line height below lines[1]. Its resting point is also shifted by
			// m_SkillNameOffsetY, and its start lies one label width further out along the line.
			skillNameStartPos = startPoint + new Vector3(0, lines[1].height * (-1)) + lineDir * ((panelWidth * 1.50f) / Mathf.Cos(Mathf.Deg2Rad * deg) + skillName.width);
			skillNameBasePos = startPoint + new Vector3(0, -1f * lines[1].height + m_SkillNameOffsetY) + lineDir * ((panelWidth * 1.50f) / Mathf.Cos(Mathf.Deg2Rad * deg));
			skillName.transform.localRotation = Quaternion.Euler(0, 0, deg);
			// The label takes 95% of the lower line's width, whatever the text length.
			skillName.width = Util.Ftoi(lines[1].width * 0.95f);
			// The bar is m_BaseMsgBgHeight wider than the line and shifted left by half of that
			// and down by half a line height. With a 1287-wide line and 100 for m_BaseMsgBgHeight,
			// it is 1387 wide at (-50, -height/2).
			m_MessageBG.width = lines[1].width + m_BaseMsgBgHeight;
			m_MessageBG.transform.localPosition = new Vector2(0.5f * (-m_BaseMsgBgHeight), 0.5f * (-lines[1].height));
		}

		if (step == Step.Idle) {
			this.skillName.transform.localPosition = skillNameBasePos;
		}
	}

	public override void OnUpdateRemove(float rate)
	{
		// m_Bg2 fades in step with the base widgets that base.OnUpdateRemove fades.
		m_Bg2.alpha = 1f - rate;
		base.OnUpdateRemove(rate);
	}

	public override void OnCompleteRemove()
	{
		m_Bg2.alpha = 0f;
		// The close callback runs before base.OnCompleteRemove deactivates the object.
		Util.SafeInvoke(m_OnCompleteClose);
		base.OnCompleteRemove();
	}

	/// <summary>
	/// Replaces the base version without calling it, so the player field, which this class's Play
	/// never sets, is not read. The background stays black and m_Bg2 white throughout, and the
	/// message bar grows from 0 to m_BaseMsgBgHeight.
	/// </summary>
	public override void OnUpdateAppear(float rate)
	{
		this.sizeDeg = Mathf.Lerp(0f, this.sizeDegEnd, rate);
		bg.color = Color.Lerp(Color.black, Color.black, rate);
		m_Bg2.color = Color.Lerp(Color.white, Color.white, rate);
		this.skillName.transform.localPosition = Vector3.Lerp(this.skillNameStartPos, this.skillNameBasePos, rate);
		m_MessageBG.height = (int)Mathf.Lerp(0f, m_BaseMsgBgHeight, rate);
	}

	/// <summary>
	/// Stops and removes every iTween on this object, so a new Play started mid-animation cancels
	/// the old appear or remove callbacks before new ones are scheduled.
	/// </summary>
	private void Stop()
	{
		iTween.Stop(this.gameObject);
		gameObject.SetActive(false);

		var tweens = this.gameObject.GetComponents<iTween>();
		for (int i = 0; i < Util.Size(tweens); ++i) {
			GameObject.Destroy(tweens[i]);
		}
	}

	public void Play(int spriteId, int bgId, string msg, float viewTime, Vector2 charaImgOffset, Vector2 charaImgScale, float slashDeg, float sizeDegEnd, float posY, Action onStartRemove, Action onCompleteClose)
	{
		Stop();

		skillName.text = msg;
		m_ViewTime = viewTime;

		this.charaOffset = charaImgOffset;
		this.slashDeg = slashDeg;
		this.sizeDegEnd = sizeDegEnd;
		this.bgOffset = charaOffset;
		this.charaScale = charaImgScale;
		this.bgRotate = slashDeg;
		this.onStartRemove = onStartRemove;
		m_OnCompleteClose = onCompleteClose;
		SetupBasePosition(posY);
		OnUpdateAppear(0f);
		// Update runs here so that skillNameStartPos reflects the new angle and position before
		// the label is placed there.
		Update();

		gameObject.SetActive(true);
		skillName.gameObject.SetActive(true);
		lines[0].gameObject.SetActive(true);
		lines[1].gameObject.SetActive(true);
		lines[0].alpha = 1f;
		lines[1].alpha = 1f;
		skillName.alpha = 1f;
		skillName.transform.localPosition = skillNameStartPos;

		step = Step.Appear;

		chara.mainTexture = Singleton<ResourceManager>.I.Load(GetCutInCharaTexturePath(spriteId)) as Texture2D;
		m_Bg2.mainTexture = Singleton<ResourceManager>.I.Load(GetCutInBgTexturePath(bgId)) as Texture2D;
		chara.gameObject.SetActive(true);
		bg.gameObject.SetActive(true);
		m_Bg2.gameObject.SetActive(true);
		chara.alpha = 1f;
		bg.alpha = 1f;
		m_Bg2.alpha = 1f;

		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateAppear", "oncomplete", "OnCompleteAppear"));
	}

	/// <summary>
	/// Fills the id into the path, so id 12 gives "TexturesDL/CutIn/Character/12.png".
	/// </summary>
	public static string GetCutInCharaTexturePath(int texId) {
		return string.Format(CUTIN_CHARA_IMAGE_PATH, texId);
	}

	public static string GetCutInBgTexturePath(int texId) {
		return string.Format(CUTIN_BG_IMAGE_PATH, texId);
	}
}
