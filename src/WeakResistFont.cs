/*
 * Shows the icon for one weapon attribute, then returns itself to the pool after one second.
 * SetWeaponAttributeIcon arms the timer at zero, Update counts only while it is zero or above, and
 * Release sets it back to -1.
 */
using UnityEngine;

/// <summary>
/// 弱点/耐性の表示（WeakFont / ResistFont プレハブ）. 武器属性のアイコンを出し、しばらくしたらプールへ返る.
/// </summary>
public class WeakResistFont : CachedObject
{
    private const float SHOW_TIME = 1.0f;

    // 武器属性ごとのアイコン（Refer.WeaponAttribute の並び）
    [SerializeField]
    private GameObject[] m_AttributeIcons = new GameObject[0];

    private float timer = -1f;

    public void SetWeaponAttributeIcon(Refer.WeaponAttribute attribute)
    {
        for (int i = 0; i < m_AttributeIcons.Length; ++i) {
            if (m_AttributeIcons[i] != null) {
                // Only the icon whose index equals the attribute's value is shown. Null slots are
                // skipped, and a value past the end of the array shows no icon.
                m_AttributeIcons[i].SetActive(i == (int)attribute);
            }
        }
        timer = 0f;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (timer < 0f) {
            return;
        }
        timer += Time.deltaTime;
        if (timer > SHOW_TIME) {
            Release();
        }
    }

    public override void Release()
    {
        timer = -1f;
        base.Release();
    }
}
