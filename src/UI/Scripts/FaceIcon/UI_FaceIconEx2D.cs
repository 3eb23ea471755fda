/*
 * Drives the same face icon as its base class, but uses exSprite sprites and a MeshRenderer for
 * the character. The setters are overridden to update these instead of the inherited NGUI widgets.
 * The character texture and mask go to CharaIconManager, which also sets the shared material in
 * Awake. Character tinting writes per-vertex colours into the cached mesh. Awake must run before
 * Setup or SetCharaColor, because it caches the mesh filter and sizes the colour buffer. Base
 * methods that call the virtual setters, such as Lock through SetCharaColor, reach these
 * overrides.
 */
using UnityEngine;
using System;

public class UI_FaceIconEx2D : UI_FaceIcon
{
    [SerializeField]
    protected exSprite exBg;
    [SerializeField]
    protected exSprite exKiraBG;
    [SerializeField]
    protected exSprite[] exFrames;
    [SerializeField]
    protected exSprite[] exFrames2;

    [SerializeField]
    protected MeshRenderer exChara;
    [SerializeField]
    protected exSprite exWingObj;
    [SerializeField]
    protected exSprite exWingObj2;

    MeshFilter exCharaMeshFilter;
    MeshFilter exFrameMeshFilter1;
    MeshFilter exFrameMeshFilter2;

    /// <summary>
    /// Holds one colour per vertex of the character mesh. It is sized in Awake so it can be
    /// assigned to mesh.colors, which needs a matching length.
    /// </summary>
    Color[] meshColors;

    /// <summary> 武器の属性アイコンへの参照キャッシュ </summary>
    private exSprite weaponIcon;
    /// <summary>
    /// When true, SetCharaColor leaves the mesh colours untouched, which also stops Lock from
    /// greying the character.
    /// </summary>
    public bool IsSuppressChangeColor { get; set; }

    void Awake()
    {
        Singleton<CharaIconManager>.I.SetSharedMaterial(this.exChara);

        exCharaMeshFilter = this.exChara.gameObject.GetComponent<MeshFilter>();

        this.meshColors = new Color[this.exCharaMeshFilter.mesh.vertices.Length];

        // The weapon icon is optional. Without a child named WeaponIcon the reference stays null
        // and SetBG skips it.
        Transform weaponIconTransform = gameObject.transform.FindChild("WeaponIcon");
        if (weaponIconTransform != null)
        {
            this.weaponIcon = weaponIconTransform.gameObject.GetComponent<exSprite>();
        }
    }

    public override void Setup(Texture2D chara, Texture2D mask, int charaId = -1, int attribute = -1)
    {
        // If either texture is missing, the icon and the stored textures stay as they were.
        if (chara == null || mask == null)
        {
            return;
        }

        // The attribute argument is not applied here, unlike in the base Setup; frame colours
        // change only through SetFrameAttributeColor.
        Singleton<CharaIconManager>.I.SetCharaTexture(charaId, chara, mask, exCharaMeshFilter, exFrameMeshFilter1, exFrameMeshFilter2);

        this.charaTex = chara;
        this.maskTex = mask;
    }

    public override void SetEvol(int evolNum)
    {
        // 羽アイコンの表示切替
        if (this.exWingObj != null)
        {
            this.exWingObj.gameObject.SetActive(evolNum > 0);
        }

        // Resolves to this class's exSprite overload of SetFrameEnable, because the base one takes
        // UISprite arrays and is private.
        SetFrameEnable(this.exFrames, (evolNum < 2));
        SetFrameEnable(this.exFrames2, (evolNum >= 2));

        // 羽アイコンの表示切替
        if (this.exWingObj != null)
        {
            this.exWingObj.gameObject.SetActive(evolNum == 1);
        }
        if (this.exWingObj2 != null)
        {
            this.exWingObj2.gameObject.SetActive((evolNum >= 2));
        }
    }

    public override void SetRare(int rare)
    {
        bool kira = (rare >= 5);

        if (exKiraBG != null)
        {
            exKiraBG.gameObject.SetActive((kira));

            // The named iTween check keeps repeated calls from stacking glitter tweens on this
            // GameObject. The tween writes alpha straight into exKiraBG's colour, from 0 to 0.5
            // and back, half a second each way, looping.
            if (kira && !iTween.IsRunningByName(this.gameObject, "charaIconRareKiraAnimation"))
            {
                Action<float> updateFunc = (v) =>
                {
                    var color = exKiraBG.color;
                    color.a = v;
                    exKiraBG.color = color;
                };

                iTween.ValueTo(gameObject, iTween.Hash("name",
                    "charaIconRareKiraAnimation",
                    "from", 0,
                    "to", 0.5f,
                    "time", 0.5f,
                    "looptype", iTween.LoopType.pingPong,
                    "onupdate", updateFunc));
            }
        }
    }

    public override void SetBG(Refer.WeaponType weapon)
    {
        // Each case looks the sprite up by name in the background's current atlas, then calls
        // Commit to apply it. None disables the weapon icon instead, and unlisted types change
        // nothing.
        switch (weapon)
        {
            case Refer.WeaponType.Axe:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_axe"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Bow:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_bow"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Glove:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_glv"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Rod:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_rod"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Spear:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_lnc"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Sword:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_swd"));
                exBg.Commit();
                break;
            case Refer.WeaponType.DoubleSword:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_wswd"));
                exBg.Commit();
                break;
            case Refer.WeaponType.RiderLance:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_ride"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Orb:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_change"));
                exBg.Commit();
                break;
            case Refer.WeaponType.Berserker:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_lswd"));
                exBg.Commit();
                break;
            case Refer.WeaponType.RuneSaber:
                exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_rune"));
                exBg.Commit();
                break;
            case Refer.WeaponType.None:
                if (this.weaponIcon != null)
                {
                    this.weaponIcon.enabled = false;
                }
                break;
        }
    }

    public override void SetCharaColor(Color color)
    {
        if (this.IsSuppressChangeColor)
        {
            return;
        }

        if (exChara != null)
        {
            // Every vertex gets the same colour. The array is then assigned back to mesh.colors so
            // the mesh picks up the change.
            for (int i = 0; i < this.meshColors.Length; i++)
            {
                this.meshColors[i] = color;
            }

            this.exCharaMeshFilter.mesh.colors = this.meshColors;
        }
    }

    private void SetFrameEnable(exSprite[] sprits, bool enable)
    {
        if (sprits == null)
        {
            return;
        }
        for (int i = 0; i < sprits.Length; i++)
        {
            exSprite sprit = sprits[i];
            sprit.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Follows the same rules as the base version: 0 or less gives the plain sprite, 1 to 5 a
    /// tinted element sprite, and 6 or more the element sprite in white. In addition, each sprite
    /// is pointed at the UI camera and Committed so the new sprite and colour take effect.
    /// </summary>
    public override void SetFrameAttributeColor(int attribute)
    {
        Color c = Color.white;
        if (attribute > 0 && attribute < this.attributeColors.Length)
        {
            c = this.attributeColors[attribute];
        }

        if (this.exFrames != null)
        {
            for (int i = 0; i < this.exFrames.Length; i++)
            {
                exSprite f = this.exFrames[i];
                if (attribute <= 0)
                {
                    f.SetSprite(f.atlas, f.atlas.GetIndexByName("icn_frame"));
                }
                else
                {
                    f.SetSprite(f.atlas, f.atlas.GetIndexByName("icn_frame_element"));
                }
                f.color = c;
                f.renderCamera = Singleton<UIManager>.I.UICamera.camera;
                f.Commit();
            }
        }

        if (this.exFrames2 != null)
        {
            for (int i = 0; i < this.exFrames2.Length; i++)
            {
                exSprite f = this.exFrames2[i];
                if (attribute <= 0)
                {
                    f.SetSprite(f.atlas, f.atlas.GetIndexByName("icn_frame_evol"));
                }
                else
                {
                    f.SetSprite(f.atlas, f.atlas.GetIndexByName("icn_frame_evol_element"));
                }
                f.color = c;
                f.renderCamera = Singleton<UIManager>.I.UICamera.camera;
                f.Commit();
            }
        }
    }
}
