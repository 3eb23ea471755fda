/*
 * Fills one row of the unit panel with a unit's name, weapon, level and a leader or member mark.
 * It also rebuilds a nested unit list item under a holder object, and shows, hides and places the
 * weapon change, enhance, costume and equipment set buttons according to tutorial state and unlock
 * flags. Open must run before any button is pressed, because the callbacks receive this bar and
 * read m_Unit from it. Presses reach OnButton, which picks a callback by the pressed object's name
 * and passes this bar to it.
 */
using UnityEngine;
using System.Linq;

public class UI_UnitBar : MonoBehaviour {

    [SerializeField] private GameObject m_ParentUnitListItem;
    [SerializeField] private UILabel m_NameLabel;
    [SerializeField] private UILabel m_WeaponLabel;
    [SerializeField] private UILabel m_LvLabel;

    [SerializeField] private GameObject m_ObjectLeaderMark;

    [SerializeField] private GameObject m_ObjectMemberMark;

    [SerializeField]
    public UIButton m_ButtonChangeWeapon;
    [SerializeField]
    public UIButton m_ButtonSoulBoard;
    [SerializeField]
    public UIButton m_ButtonCostumeChange;

    [SerializeField]
    private UILabel m_LabelTribe;

    [SerializeField]
    private UISprite m_SpriteEvoPotential;

    [SerializeField]
    private UISprite m_SpriteCostumeTxt;
    [SerializeField]
    private UISprite m_SpriteModelTxt;

    [SerializeField]
    private GameObject m_objEquipmentSetButton;
    public System.Action<UI_UnitBar> m_OnClickWeaponChange;
    public System.Action<UI_UnitBar> m_OnClickShowEnhanceTree;
    public System.Action<UI_UnitBar> m_OnClickCostumeChange;
    public System.Action<UI_UnitBar> onClickEquipmentSet;

    public UnitModel.Param m_Unit;
    UI_UnitListItem m_UnitListItem;

    /// <summary>
    /// Two local positions for the weapon change button; Open uses index 0 during the tutorial and
    /// index 1 otherwise.
    /// </summary>
    Vector3[] localChangeWeaponPos = new []
    {
        new Vector3(155f, -3.2f, 0f),
        new Vector3(155f, -21.2f, 0f),
    };

    Vector3[] localSoulBoardPos = new []
    {
        new Vector3(259.6f, -3.2f, 0f),
        new Vector3(259.6f, -21.2f, 0f),
    };

    //--------------------------------
    // ユニット詳細表示設定
    //--------------------------------
    public void Open(UnitModel.Param unit)
    {
        m_Unit = unit;
        m_NameLabel.text = m_Unit.Name;
        m_WeaponLabel.text = m_Unit.Weapon.name;
        m_LvLabel.text = m_Unit.Level.ToString();

        // The unit is the leader when its ueId equals the current deck's hand leader's ueId, and
        // exactly one of the two marks is then active.
        var isLeaderUnit = m_Unit.ueId == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ueId;
        m_ObjectLeaderMark.SetActive(isLeaderUnit);
        m_ObjectMemberMark.SetActive(!isLeaderUnit);

        // Open can be called again for another unit, so the previous list item is destroyed first
        // and only one child stays under the holder.
        if (m_UnitListItem != null)
        {
            GameObject.Destroy(m_UnitListItem.gameObject);
            m_UnitListItem = null;
        }

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
        obj.transform.parent = m_ParentUnitListItem.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
        m_UnitListItem.Open(m_Unit);
        // Tapping the embedded item opens the detail screen for that item's unit, separately from
        // the four bar callbacks.
        m_UnitListItem.m_OnClick = (item) =>
        {
            Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit);
        };


        // チュートリアル用処理
        m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
        m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());

        // ボタンの表示位置調整
        var posIndex = Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ? 0 : 1;
        m_ButtonChangeWeapon.transform.localPosition = localChangeWeaponPos[posIndex];
        m_ButtonSoulBoard.transform.localPosition = localSoulBoardPos[posIndex];

        //チュートリアル実施中 または 解放条件が満たされていない時はボタンを表示しない
        if (m_ButtonCostumeChange != null)
        {
            var showCostumeChenge = !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() && Singleton<GlobalDataManager>.I.m_Player.info.isCardChangeOpen;
            m_ButtonCostumeChange.gameObject.SetActive(showCostumeChenge);
            if (m_SpriteCostumeTxt != null)
            {
                m_SpriteCostumeTxt.gameObject.SetActive(m_Unit.Card.IsCharaChange);
            }
            if (m_SpriteModelTxt != null)
            {
                m_SpriteModelTxt.gameObject.SetActive(!m_Unit.Card.IsCharaChange);
            }
        }

        m_objEquipmentSetButton.SetActive(!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial());
    }

    /// <summary>
    /// Joins the card's tribe names into the label with a line break between entries, so two names
    /// A and B become A, line break, B. An empty list leaves the label empty.
    /// </summary>
    private void SetupTribe(UnitModel.Param unit, UILabel label)
    {
        var list = unit.Card.TribeNames;
        label.text = string.Empty;
        if (list.Count > 0)
        {
            foreach (var tri in list.Select((v, i) => new { v, i }))
            {
                if (tri.i != 0)
                {
                    label.text += "\n";
                }
                label.text += tri.v;
            }
        }
    }

    /// <summary>
    /// Matches on the exact GameObject name, so renaming a button object in the prefab stops its
    /// callback. The first three callbacks are skipped when unassigned.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Weapon Change":
                if (m_OnClickWeaponChange != null)
                {
                    m_OnClickWeaponChange(this);
                }
                break;
            case "Button Show Enhance Tree":
                if (m_OnClickShowEnhanceTree != null)
                {
                    m_OnClickShowEnhanceTree(this);
                }
                break;
            case "Button Costume Change":
                if (m_OnClickCostumeChange != null)
                {
                    m_OnClickCostumeChange(this);
                }
                break;
            case "Button Equipment Set":
                onClickEquipmentSet.SafeInvoke(this);
                break;
        }
    }
}
