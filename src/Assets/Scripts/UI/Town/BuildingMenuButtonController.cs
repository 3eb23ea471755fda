using UnityEngine;

public class BuildingMenuButtonController : MonoBehaviour {

	[SerializeField]
	private BoxCollider m_collider;

	[SerializeField]
	private UISprite m_baseButtonSprite;
	[SerializeField]
	private UISprite m_iconSprite;
	[SerializeField]
	private UISprite m_labelSprite;
	[SerializeField]
	private UILabel m_labelText;

	public void Initialize() {
		//なし
	}

	public void ActivateObject() {
		SwitchActivate(true);
	}

	public void DeactivateObject() {
		SwitchActivate(false);
	}

	private void SwitchActivate(bool _isEnable) {
		if (gameObject.activeSelf == _isEnable)
			return;

		gameObject.SetActive(_isEnable);
	}

	public void SetColorAll(Color _col) {
		SetColorBaseButton(_col);
		SetColorLabelSprite(_col);
		SetColorIconSprite(_col);
	}

	public void SetColorBaseButton(Color _col) {
		SetSpriteColor(m_baseButtonSprite, _col);
	}

	public void SetColorLabelSprite(Color _col) {
		SetSpriteColor(m_labelSprite, _col);
	}

	public void SetColorIconSprite(Color _col) {
		SetSpriteColor(m_iconSprite, _col);
	}

	private void SetSpriteColor(UISprite _sprite, Color _col) {
		if (null == _sprite)
			return;

		_sprite.color = _col;
	}

	public void SetLabelText(string _text) {
		if (null == m_labelText)
			return;

		m_labelText.text = _text;
	}

	public void EnableCollider() {
		SwitchColliderEnabled(true);
	}

	public void DisableCollider() {
		SwitchColliderEnabled(false);
	}

	private void SwitchColliderEnabled(bool _isEnable) {
		if (null == m_collider)
			return;

		m_collider.enabled = _isEnable;
	}
}
