/*
 * Holds one rune's master-data values and its equipped state, and switches its bound passive
 * effect on or off. Init clears the equipped flag and binds the passive's rune param-up.
 * SetEnableEffective turns the effect on only when the rune is both equipped and allowed. The
 * helper methods build the sprite names used by the rune UI.
 */
using UnityEngine;

/// <summary>
/// ルーンドライブパラメータ
/// </summary>
public class RuneDriveParam
{
    /// <summary>
    /// Null until Init receives a passive skill. While it is null, SetEnableEffective does nothing.
    /// </summary>
    private ParamUpRuneDrive passiveRuneDrive;

    //------------------------------------------------
    // 以下の変数はマスターデータから取得
    // ID
    public int id = -1;

    // パッシブスキル ID
    public int psvSkillId = -1;

    // 消費エネルギー
    public int energyCost = 1000;
    //------------------------------------------------
    // 画像切り替え用ID (--= 仕様無い情報につき取得値が空の場合があります=--)
    public int fontId = INVALID_VAL;

    private const int INVALID_VAL = -1;


    //------------------------------------------------

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RuneDriveParam()
    {
    }

    public int Id
    {
        get { return id; }
    }

    /// <summary>
    /// パッシブスキル ID
    /// </summary>
    public int PassiveSkillId
    {
        get { return psvSkillId; }
    }


    /// <summary>
    /// 消費エネルギー
    /// </summary>
    public int EnergyCost
    {
        get { return energyCost; }
    }



    /// <summary>
    /// ルーン装備中かどうか
    /// シーン再生成時にフラグをリセットしたいので public get, private set
    /// </summary>
    public bool IsEquipped
    {
        get;
        private set;
    }



    //------------------------------------------------
    // メソッド

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(PassiveSkill ps)
    {
        this.IsEquipped = false;

        if (ps != null)
        {
            this.passiveRuneDrive = ps.RuneDriveParamUp;
        }
    }

    /// <summary>
    ///装備フラグ
    ///  WARN: シーン再生成時に初期化するのを忘れないでください。
    /// </summary>
    public void SetEquippedFlag(bool isEquipped, Player p)
    {
        IsEquipped = isEquipped;

        // Re-applies the effect at once: on for a rune just equipped, off for one just unequipped.
        SetEnableEffective(true, p);
    }

    /// <summary>
    /// パッシブ有効無効（PickUp考慮)
    /// </summary>
    public void SetEnableEffective(
        bool isEffective,
        Player p)
    {
        if (passiveRuneDrive != null)
        {
            passiveRuneDrive.SetEffective(isEffective && IsEquipped, p);
        }
    }



    /// <summary>
    /// 表示用のスプライト情報
    /// ルーンドライブUIボタンのラベル用
    /// </summary>
    public string GetFontSpriteName()
    {
        int id = this.fontId;

        // A fontId of -1 falls back to the rune id. Id 12 gives txt_rune_0012, while an id of 0 or
        // less gives an empty string.
        if (id == INVALID_VAL)
        {
            id = this.Id;
        }

        // 空を返す場合あり
        if (id > 0)
        {
            return "txt_rune_" + string.Format("{0:D4}", id);
        }

        return string.Empty;
    }

    public static string GetSpriteName(int _id)
    {
        // Ids are zero-padded to four digits. A negative id gives the background-only sprite.
        if (_id >= 0)
        {
            return "rune_cristal_" + string.Format("{0:D4}", _id);
        }
        //非装着時には背景だけつけておく
        return "rune_base_02";
    }
}
