/*
 * Runs the helper's status panel: it shows the partner's name, eases a second HP and SP gauge
 * toward the current rates every frame, enables the icon button while the player is dead or an
 * enemy puppet, and mirrors the layout for the left or right side.
 */
using UnityEngine;

public class UI_InGameHelper : UI_InGameCharacter
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] protected exSprite hpGauge2;	//hp
	[SerializeField] protected exSprite spGauge2;	//sp
	[SerializeField] GameObject iconRoot;

	protected override void Start()
	{
		base.Start();
		// In two-player coop the name comes from the buddy slot, if there is one; otherwise it is
		// the helper's masked name, or empty when there is no helper info.
		if (CoopManager.I.IsCoop2p)
		{
			if (CoopManager.I.buddySlot != null)
				nameLabel.text = CoopManager.I.buddySlot.clientInfo.userName;
		}
		else
			nameLabel.text = GlobalDataManager.I.m_HelperInfo == null ? string.Empty : GlobalDataManager.I.m_HelperInfo.userInfo.GetMaskedName();
	}

	protected override void Update()
	{
		base.Update();
		#region HPゲージ
		var scale = hpGauge2.scale;
		// Lerping by the 3D delta each frame eases the gauge exponentially: a scale of 1, a target
		// of 0.5 and a delta of 0.1 give 0.95 on the next frame.
		float newValue = Mathf.Lerp(scale.x, hpRateEnd, TimeManager.I.DeltaTime3D);
		scale.x = newValue;
		hpGauge2.scale = scale;
		#endregion

		#region SPゲージ
		var spScale = spGauge2.scale;
		float spNewValue = Mathf.Lerp(spScale.x, spRate,TimeManager.I.DeltaTime3D);
		spScale.x = spNewValue;
		spGauge2.scale = spScale;
		#endregion

		if (player == null)
			return;

		// The icon button is only enabled for a dead player or an enemy puppet.
		if (player.IsDead() || player.IsEnemyPuppet)
			icon.SetButtonEnable(true);
		else
			icon.SetButtonEnable(false);
	}

	public void  SetupPosition(bool isLeft)
	{
		// The left layout negates most of the right layout's x offsets and flips the frame with an
		// x scale of -1, but the HP and SP backgrounds use separate offsets of -25 and -140.79.
		if (isLeft)
		{
			transform.localPosition = new Vector3(333.7f, transform.localPosition.y, transform.localPosition.z);
			hpspFrame.scale = new Vector2(-1f, 1f);
			hpspFrame.transform.localPosition = new Vector3(75.76892f, hpspFrame.transform.localPosition.y, hpspFrame.transform.localPosition.z);
			iconRoot.transform.localPosition = new Vector3(177.366f, iconRoot.transform.localPosition.y, iconRoot.transform.localPosition.z);
			nameLabel.transform.localPosition = new Vector3(57f, nameLabel.transform.localPosition.y, nameLabel.transform.localPosition.z);

			hpBG.transform.localPosition = new Vector3(-25f, hpBG.transform.localPosition.y, hpBG.transform.localPosition.z);
			spBG.transform.localPosition = new Vector3(-25f, spBG.transform.localPosition.y, spBG.transform.localPosition.z);
		}
		else
		{
			transform.localPosition = new Vector3(-333.7f, transform.localPosition.y, transform.localPosition.z);
			hpspFrame.scale = new Vector2(1f, 1f);
			hpspFrame.transform.localPosition = new Vector3(-75.76892f, hpspFrame.transform.localPosition.y, hpspFrame.transform.localPosition.z);
			iconRoot.transform.localPosition = new Vector3(-177.366f, iconRoot.transform.localPosition.y, iconRoot.transform.localPosition.z);
			nameLabel.transform.localPosition = new Vector3(-57f, nameLabel.transform.localPosition.y, nameLabel.transform.localPosition.z);

			hpBG.transform.localPosition = new Vector3(-140.79f, hpBG.transform.localPosition.y, hpBG.transform.localPosition.z);
			spBG.transform.localPosition = new Vector3(-140.79f, spBG.transform.localPosition.y, spBG.transform.localPosition.z);
		}
	}
}
