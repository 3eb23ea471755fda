/// <summary>
/// 射撃（スナイプ）モードの中身. SnipeModeController が操作を渡す.
/// </summary>
public interface ISnipeMode
{
    /// <summary>射撃モードを続けられる状態か</summary>
    bool IsStatusValid();

    void StartSnipeMode();

    void EndSnipeMode();

    /// <summary>いま操作を受け付けるか</summary>
    bool IsControllable();

    /// <summary>スワイプで照準を動かす</summary>
    void HandleTouch(float xDiff, float yDiff);

    /// <summary>撃てるか</summary>
    bool IsShootable();

    void Shoot();
}
