/*
 * Fills the header of the weapon enhance screen in one of three layouts. These are a quest title
 * with action points, a group name with weapon type icons, or the quest title plus the selected
 * weapon's icon. SetupTitle and SetupGroup each show their own root and hide the other two.
 * SetupWeapon calls SetupTitle first and then also turns on the weapon root. UpdateIcon rebuilds
 * the weapon icon every time it is called, unloading the old weapon object first, and OnDestroy
 * unloads the current one.
 */
using UnityEngine;
using System.Linq;
using System;

public class UI_WeaponEnhanceTitle : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_title;
    
    [SerializeField]
    private GameObject m_group;

    [SerializeField]
    private GameObject m_weapon;

    [SerializeField]
    private UILabel m_questTitle;

    [SerializeField]
    private UISprite[] m_weaponTypeIcons;

    //「武器強化」＞素材集め
    [SerializeField]
    private UILabel m_groupName;

    [SerializeField]
    private Transform m_weaponRoot;

    [SerializeField]
    private GameObject m_weaponTitle;

    [SerializeField]
    private UI_LocationActionPoint m_point;

    private UI_WeaponEditListItem m_item;

    public Action OnClickWeapon;

    public void UpdateActionPoint(LocationModel.ActionPointParam p)
    {
       m_point.SetupActionPoint(p);
    }

//[武器強化][クエスト名]
    public void SetupTitle(string title, LocationModel.ActionPointParam p)
    {
        m_questTitle.text = title;

        m_title.SetActive(true);
        m_group.SetActive(false);
        m_weapon.SetActive(false);

        
        m_point.SetupActionPoint(p);
	}


        public void SetupGroup(LocationModel.WeaponEnhanceGroupParam param)
        {
            //武器強化＞武器編成
            m_groupName.text = param.name;

            //武器タイプの表示を更新
            var weaponTypes = param.weaponTypes.Reverse().ToArray();
            // Types are shown in reversed order and icons past the type count are hidden; the type
            // count may not exceed the icon array length.
            int i = 0;
            for (; i < weaponTypes.Length; i++)
            {
                var spriteName = WeaponModel.Param.GetSpriteElmName((Refer.WeaponType)weaponTypes[i]);
                m_weaponTypeIcons[i].spriteName = spriteName;
                m_weaponTypeIcons[i].gameObject.SetActive(true);
            }
            for (; i < m_weaponTypeIcons.Length; i++)
            {
                m_weaponTypeIcons[i].gameObject.SetActive(false);
            }

//        横の位置を直す
        var gap = m_weaponTypeIcons[1].transform.localPosition.x -
        								m_weaponTypeIcons[0].transform.localPosition.x;
        //最初のアイコンが中央、残りが均等に配置されているので
        var posX = gap * param.weaponTypes.Length;
        // Needs at least two icons, because their x spacing is the step. For example, a gap of 40
        // with 3 types puts the weapon title at x 120.
        m_weaponTitle.transform.localPosition = new Vector3(posX,0,0);


        m_title.SetActive(false);
        m_group.SetActive(true);
        m_weapon.SetActive(false);
    }


    public void SetupWeapon(string title , LocationModel.ActionPointParam p, WeaponModel.Param w, Action _onClick)
    {
        OnClickWeapon = _onClick;
        SetupTitle(title, p);


        m_weapon.SetActive(true);
        UpdateIcon(w);
    }

    public void UpdateIcon(WeaponModel.Param selectWeapon)
    {
        //作り直したいので一度削除
        if(m_item != null)
        {
            m_item.UnloadWeaponObject();
            GameObject.Destroy(m_item.gameObject);
        }

        //アイコンを表示
        var item = UI_WeaponEditListItem.Create(m_weaponRoot);
        item.Open(selectWeapon, true);
        item.LoadWeaponObject(OutGameManager.I);
        item.ShouldStopLoadingAtDisable = false;

        //タップ時に強化リストへ飛ぶ
        item.m_OnClick = (i) =>
        {
            Util.SafeInvoke(OnClickWeapon);
        };

        m_item = item;
    }

    void OnDestroy()
    {
        if (m_item != null)
        {
            m_item.UnloadWeaponObject();
        }
    }
}
