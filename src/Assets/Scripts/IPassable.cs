/// <summary>
/// パス探索の間だけ通れるようにできるステージオブジェクト.
/// (実装しないものはパス探索の間は非アクティブにされる)
/// </summary>
public interface IPassable
{
    // パス探索の前: 一時的に通れるようにする
    void ApplyTemporaryPassable();
    // パス探索の後: 元に戻す
    void RevertTemporaryPassable();
}
