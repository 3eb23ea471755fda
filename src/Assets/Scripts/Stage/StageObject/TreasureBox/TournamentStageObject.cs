/*
 * Marks a ghost start, trace or goal point for a tournament stage. The role is read from the
 * placement's variable string as "type:N" entries separated by '|'. SetupQuestData parses it after
 * base setup, ObjectType casts the stored integer to Type, and IsReserved reports whether
 * SetReserved holds a character.
 */
using UnityEngine;

/// <summary>
/// Type/クエストデータ "type:XX"
/// 0(Ghost_Start):距離リングゴーストの配置開始ポイント(背面にあるシンボルをタップするとゴーストが生み出される)
/// 1(Ghost_Trace):距離リングゴーストの追跡ポイント(一定距離内に入るとゴーストが追跡を始める)
/// 2(Ghost_Goal):ゴーストのゴール地点(到達できるとプレイヤーの負け)
/// </summary>
public class TournamentStageObject : PlacementObject
{
    public enum Type
    {
        GhostStartPosition = 0,
        GhostTracePosition,
        GhostGoalPosition,
    }

    /// <summary>
    /// Defaults to 0, GhostStartPosition. The parsed value is not range-checked, so numbers outside
    /// 0..2 become unnamed Type values.
    /// </summary>
    private int m_Type = 0;
    private Character m_ReservedCharacter;

    public Type ObjectType
    {
        get { return (Type)m_Type; }
    }
    
    public bool IsReserved
    {
        // SetReserved(null) clears the reservation.
        get { return m_ReservedCharacter != null; }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        ParseVariable();
    }

    /// <summary>ゴーストの配置予約をしたキャラクターを記録(配置が完了したらその情報は上書きされ、完了していたら解放する)</summary>
    public void SetReserved(Character character)
    {
        m_ReservedCharacter = character;
    }

    private void ParseVariable()
    {
        InGameManager.PlacementObject data = this.baseData as InGameManager.PlacementObject;

        if (data == null)
        {
            return;
        }

        if (data.generateData == null)
        {
            return;
        }

        string variable = data.generateData.variable;

        // An empty or missing variable is reported as an error instead of keeping the default
        // type.
        if (string.IsNullOrEmpty(variable))
        {
            this.SetValidateErrorMsg("valiableに値が定義されていません");
            this.ShowErrorDialog();
            return;
        }

        string[] data_arr = variable.Split('|');

        for (int i = 0; i < data_arr.Length; ++i)
        {
            string set_str = data_arr[i];
            // Empty segments, such as from a trailing '|', and segments without exactly one ':'
            // are skipped without an error.
            if (string.IsNullOrEmpty(set_str))
            {
                continue;
            }

            string[] set_str_arr = set_str.Split(':');

            if (set_str_arr.Length != 2)
            {
                continue;
            }

            bool result = this.SetParamForKeyValue(set_str_arr[0], set_str_arr[1]);

            // The first bad key or value stops parsing; entries applied before it are kept.
            if (!result)
            {
                this.ShowErrorDialog();
                break;
            }
        }
    }

    private bool SetParamForKeyValue(string key, string value)
    {
        // Lowercasing lets "TYPE" or "Type" match; the value itself is not trimmed.
        key = key.ToLower();

        switch (key)
        {
            case "type":
                {
                    // A failed TryParse also sets m_Type to 0 before the error is returned.
                    if (!int.TryParse(value, out m_Type))
                    {
                        this.SetValidateErrorMsg("variable.typeキーに、数値以外が設定されています (value = " + value + ")");
                        return false;
                    }
                }
                break;

            default:
                this.SetValidateErrorMsg("variableに未定義のキーが設定されています (key = " + key + "  value = " + value + ")");
                return false;
        }

        return true;
    }

    public void SetValidateErrorMsg(string msg)
    {
    }

    public void ShowErrorDialog()
    {
    }
}
