/*
 * Fills one row of the ex board list from an ExBoardModel.Param: level, name, cost, stat bonuses,
 * rarity stars, skill name and a lock icon, with the board thumbnail and the equipped card's face
 * icon shown later when their asynchronous loads finish. Setup must run before any button is used,
 * because it stores the parent screen, the board and the size flag that the button handlers read.
 * GetLevelUpStatus runs once in Setup and again on each level-up click, where the result either
 * asks the parent to level up or picks the dialog message.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ExBoardListItem : MonoBehaviour
{
    // オブジェクト
    [SerializeField]
    private GameObject m_DisableSprite = null;
    [SerializeField]
    private GameObject m_DisableEquipment = null;
    [SerializeField]
    private UI_FaceIcon m_FaceIcon = null;
    [SerializeField]
    private UITexture m_ImageTexture = null;
    [SerializeField]
    private UILabel m_ExBoardLv = null;
    [SerializeField]
    private UILabel m_ExBoardName = null;
    [SerializeField]
    private UILabel m_ExBoardEquipChara = null;
    [SerializeField]
    private UILabel m_ExBoardCostNum = null;
    [SerializeField]
    private List<UISprite> m_SpriteStars = new List<UISprite>();
    [SerializeField]
    private UILabel[] m_ExBoardParams = new UILabel[(int)ParameterType.Max];
    [SerializeField]
    private GameObject m_TextMode = null;
    [SerializeField]
    private GameObject m_ParamMode = null;
    [SerializeField]
    private UISprite m_SpriteLockIcon = null;

    [SerializeField]
    private UIButton m_LevelUpButton = null;
	[SerializeField]
	private UIButton m_LevelMaxButton = null;

	[SerializeField]
    private UILabel m_ExBoardSkillCaption;

    // データ
    private UI_ExBoard m_Parent;
    private ExBoardModel.Param m_ExBoard;
    private CardModel.Param m_EquipCard;
    private LevelUpStatus m_LevelUpStatus;
    private bool isSizeOK;
    private bool isValidLevel;
    private bool isValidBasement;

    // 座標
    private float dispPosMax = 225f;
    private float dispPosMin = -675f;
    public float DispPosMax
    {
        get { return dispPosMax; }
        set { dispPosMax = value; }
    }
    public float DispPosMin
    {
        get { return dispPosMin; }
        set { dispPosMin = value; }
    }
    // 強化スキルの色
    private Color m_openColor = new Color(120 / 255f, 63 / 255f, 58 / 255f, 1f);
    private Color m_notOpenColor = new Color(120 / 255f, 63 / 255f, 58 / 255f, 128 / 255f);

    // パネルの表示状態を指定する
    private enum EMode
    {
        Text = 0,   // テキスト表示
        Param,      // パラメータ表示
        Max,
    }

    private enum ParameterType
    {
        HP = 0,
        SP,
        Atk,
        Def,
        Hit,
        Party,
        Max
    }

    // レベルアップ
    private enum LevelUpStatus
    {
        Available = 0,
        Unavailable_LevelMax,
        Unavailable_Room,
        Unavailable_Explore,
    }

    /// <summary>
    /// リストの初期化
    /// </summary>
    public void Setup(ExBoardModel.Param exboard, UI_ExBoard parent, bool sizeOK)
    {
        // The disable overlay covers the row when the board is already equipped or when the caller
        // reports that it does not fit (sizeOK false).
        bool enableFlag = (true == exboard.isEquip || false == sizeOK);
        bool isEquipped = exboard.EqUcId != 0;
        m_DisableSprite.SetActive(enableFlag);
        m_DisableEquipment.SetActive(exboard.isEquip);
        m_FaceIcon.gameObject.SetActive(false);

        this.m_Parent = parent;
        this.m_ExBoard = exboard;
        this.isSizeOK = sizeOK;

        // （読み込んでもらうの）めんどくさいから、ここで処理します
        {
            var lang = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SOUL_BOARD_LV);

            m_ExBoardLv.text = lang + exboard.lv;
            m_ExBoardName.text = exboard.name;

            m_ExBoardCostNum.text = exboard.cost.ToString();

            // Clearing and hiding the texture first keeps an earlier thumbnail from showing while
            // the new load is pending; a load that returns null leaves the image hidden.
            m_ImageTexture.mainTexture = null;
            m_ImageTexture.gameObject.SetActive(false);

            {
                Singleton<ResourceManager>.I.LoadAsyncRequest(exboard.GetThumbnailPath(), this, (asset) =>
                {
                    if (asset != null)
                    {
                        m_ImageTexture.mainTexture = asset.asset as Texture2D;
                        m_ImageTexture.gameObject.SetActive(true);
                    }
                });
            }
        }

        // 装備カード情報取得
        m_EquipCard = isEquipped ? Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.ucId == exboard.eqUcId) : null;

        //レベルアップ可能か
        m_LevelUpStatus = GetLevelUpStatus(exboard, m_EquipCard);

        // 装備カードのサムネイル
        if (m_EquipCard != null)
        {
            // When no stock card matched the board's equipped id, m_EquipCard stays null, the face
            // icon stays hidden, and GetLevelUpStatus skips its explore check.
            Singleton<ResourceManager>.I.LoadAsyncRequest(m_EquipCard.GetImagePath(CardModel.Param.ImageKind.Icon), this, (asset) =>
            {
                if (asset != null)
                {
                    m_FaceIcon.Setup(asset.asset as Texture2D, null, m_EquipCard.cId);
                    m_FaceIcon.SetBG(m_EquipCard.WeaponType);
                    m_FaceIcon.SetRare(m_EquipCard.rarity);
                    m_FaceIcon.SetEvol(m_EquipCard.evolveStep);
                    m_FaceIcon.gameObject.SetActive(true);
                }
            });
        }

        m_ExBoardParams[(int)ParameterType.Atk].text = exboard.addatk.ToString();
        m_ExBoardParams[(int)ParameterType.Def].text = exboard.adddef.ToString();

        m_ExBoardParams[(int)ParameterType.HP].text = exboard.addhp.ToString();
        m_ExBoardParams[(int)ParameterType.SP].text = exboard.addsp.ToString();
        m_ExBoardParams[(int)ParameterType.Hit].text = exboard.addhit.ToString();
        // When the board has no skill, the label shows fs1NotOpenName, or the HUD_NOSKILL message
        // when that name is null or empty.
        string fs1Name = System.String.IsNullOrEmpty(exboard.fs1NotOpenName) ? fs1Name = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL) : exboard.fs1NotOpenName;
        m_ExBoardParams[(int)ParameterType.Party].text = exboard.HasSkill ? exboard.fs1Name : fs1Name;

        // 強化スキルがない時は色をグレーにする
        m_ExBoardSkillCaption.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SKILL);
        m_ExBoardParams[(int)ParameterType.Party].color = exboard.HasSkill ? m_openColor : m_notOpenColor;

        // 星を並べる
        for (int i = 0; i < m_SpriteStars.Count; i++)
        {
            // Every star uses the same sprite; only the first rarity entries are shown, e.g.
            // rarity 3 with five star sprites shows three.
            m_SpriteStars[i].spriteName = exboard.GetRarityStarSpriteName(false);
            m_SpriteStars[i].gameObject.SetActive(i < exboard.rarity);
        }

        // 強化スキルなしは錠前を付ける
        {
            if (m_SpriteLockIcon != null)
            {
                m_SpriteLockIcon.gameObject.SetActive(!exboard.HasSkill);

                // x = 120 + max(0, 380 - label width): a 300-wide skill label puts the lock at
                // 200, and any label 380 or wider pins it at 120.
                var pos = 380f - m_ExBoardParams[(int)ParameterType.Party].printedSize.x;
                if (pos < 0)
                    pos = 0;

                m_SpriteLockIcon.transform.localPosition = new Vector3(120f + pos, -18f, 0);
            }
        }
    }

    private void OnButtonEquip()
    {
        // Does nothing until Setup has supplied a parent; the stored size flag is passed on with
        // the board.
        if (null != m_Parent)
        {
            m_Parent.OnEquipExBoard(m_ExBoard, isSizeOK);
        }
    }

    private void OnButtonLevelUp(GameObject button)
    {
        // Recomputed here so the check reflects co-op, skill and explore state at the moment of
        // the click rather than at Setup.
        var ret = GetLevelUpStatus(m_ExBoard, m_EquipCard);

        // A blocked result becomes a message offset of status minus one: Unavailable_LevelMax uses
        // EXSOULBOARDLEVEL_DIALOG_LVMAX, Unavailable_Room the next ID and Unavailable_Explore the
        // one after, so both enums must keep this order.
        if (ret == LevelUpStatus.Available)
            m_Parent.LevelUpExBoard(m_ExBoard);
        else
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage((Message.Common_msg)((int)Message.Common_msg.EXSOULBOARDLEVEL_DIALOG_LVMAX + ((int)ret - 1))));
    }

    /// <summary>
    /// The first matching check wins: co-op beats everything, a board that already has its skill
    /// counts as level max, and only an equipped card that is exploring gives the explore reason.
    /// </summary>
    private static LevelUpStatus GetLevelUpStatus(ExBoardModel.Param exboard, CardModel.Param card)
    {
        if (Singleton<CoopManager>.I.IsCoop)
            return LevelUpStatus.Unavailable_Room;
        if (exboard.HasSkill)
            return LevelUpStatus.Unavailable_LevelMax;
        if (card != null && card.IsInExplore)
            return LevelUpStatus.Unavailable_Explore;
        
        return LevelUpStatus.Available;
    }
}
