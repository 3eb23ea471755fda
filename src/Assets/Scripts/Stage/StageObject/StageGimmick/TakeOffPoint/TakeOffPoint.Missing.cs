using System;

public partial class TakeOffPoint
{
    /// <summary>
    /// 配置データの variable を separators[0] で区切り、各要素を separators[1] で分けて onExtract に渡す
    /// （例 "eff:123|job:2" → ["eff","123"], ["job","2"]）
    /// </summary>
    private static void ExtractForVariable(Action<string[]> onExtract, string variable, char[] separators)
    {
        if (string.IsNullOrEmpty(variable))
        {
            return;
        }
        foreach (string entry in variable.Split(separators[0]))
        {
            if (entry.Length > 0)
            {
                onExtract(entry.Split(separators[1]));
            }
        }
    }
}
