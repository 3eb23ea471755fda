/*
 * Drives the snipe overlay: corner backgrounds stretched to the panel, a row of bullet icons and a
 * shake animation. Setup stores the skill ids and clones the bullet sprite into a centered row.
 * ExecuteSnipeSkill fires the chosen skill, greys out one bullet and shakes the view. OnEnable
 * refits the backgrounds and resets the shake whenever the overlay is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGameSnipe : MonoBehaviour
{
	private const string SPRITE_NAME_BULLET_OUT = "bullet_out";

	[SerializeField]
	private UISprite m_SpriteSnipeBGTopLeft;
	[SerializeField]
	private UISprite m_SpriteSnipeBGTopRight;
	[SerializeField]
	private UISprite m_SpriteSnipeBGBottomLeft;
	[SerializeField]
	private UISprite m_SpriteSnipeBGBottomRight;
	[SerializeField]
	private GameObject m_SnipeBulletRoot;
	[SerializeField]
	private UISprite m_SpriteBulletOriginal;
	[SerializeField]
	private Animation m_AnimationShake;

	private XorInt m_RestBulletsNum;
	private List<UISprite> m_SpriteListBullets;
	private int m_SkillId;
	private int m_RiderSkillId;

	/// <summary>
	/// Centers the row by starting half the total span left of zero. With a width of 20 and 3
	/// bullets, the x positions are -20, 0 and 20. The original sprite becomes the first bullet.
	/// </summary>
	public void Setup(int skillId, int riderSkillId, int bulletsNum)
	{
		m_SkillId = skillId;
		m_RiderSkillId = riderSkillId;
		m_RestBulletsNum = (XorInt)bulletsNum;

		float bulletWidth = m_SpriteBulletOriginal.width;
		Vector3 position = new Vector3(-bulletWidth * (bulletsNum - 1) * 0.5f, 0f, 0f);
		m_SpriteListBullets = new List<UISprite>(bulletsNum);
		m_SpriteListBullets.Add(m_SpriteBulletOriginal);
		m_SpriteBulletOriginal.transform.localPosition = position;
		for (int i = 1; i < bulletsNum; i++)
		{
			position.x += bulletWidth;
			GameObject bullet = Object.Instantiate(m_SpriteBulletOriginal.gameObject) as GameObject;
			bullet.transform.SetParent(m_SpriteBulletOriginal.transform.parent, false);
			bullet.transform.localPosition = position;
			m_SpriteListBullets.Add(bullet.GetComponent<UISprite>());
		}
	}

	/// <summary>
	/// Each corner sprite is set to the full panel size, rounded up. The shake is stopped and its
	/// offset cleared, so showing the overlay again starts level.
	/// </summary>
	private void OnEnable()
	{
		int width = Mathf.CeilToInt(Singleton<InGameManager>.I.InGameUI.panelWidth);
		int height = Mathf.CeilToInt(Singleton<InGameManager>.I.InGameUI.panelHeight);
		m_SpriteSnipeBGBottomLeft.width = width;
		m_SpriteSnipeBGBottomLeft.height = height;
		m_SpriteSnipeBGBottomRight.width = width;
		m_SpriteSnipeBGBottomRight.height = height;
		m_SpriteSnipeBGTopLeft.width = width;
		m_SpriteSnipeBGTopLeft.height = height;
		m_SpriteSnipeBGTopRight.width = width;
		m_SpriteSnipeBGTopRight.height = height;
		m_AnimationShake.Stop();
		m_AnimationShake.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Does nothing when there are no bullets left or no player. Players with a RiderLance use the
	/// rider skill id.
	/// </summary>
	public void ExecuteSnipeSkill(Player player)
	{
		if ((int)m_RestBulletsNum <= 0 || player == null)
		{
			return;
		}
		int skillId = player.unit.Card.WeaponType != Refer.WeaponType.RiderLance ? m_SkillId : m_RiderSkillId;
		player.Skill(skillId, CharacterStateAction.SKILL_TYPE.ADVENTURE_SKILL, 0f, 0f, false, true, true);
		ConsumeBullet();
		Shake();
	}

	public void Shake()
	{
		m_AnimationShake.Play(PlayMode.StopAll);
	}

	/// <summary>
	/// The counter is decremented before indexing, so bullets go out from the right; with 3
	/// bullets, index 2 goes first.
	/// </summary>
	private void ConsumeBullet()
	{
		m_RestBulletsNum--;
		m_SpriteListBullets[(int)m_RestBulletsNum].spriteName = SPRITE_NAME_BULLET_OUT;
		m_SpriteListBullets[(int)m_RestBulletsNum].MakePixelPerfect();
	}
}
