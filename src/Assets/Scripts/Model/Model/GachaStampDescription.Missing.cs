/// <summary>
/// ガチャスタンプ説明（resType の値）
/// </summary>
public partial class GachaStampDescription
{
	// リソースの表示タイプ（アイテムの売出情報の表示タイプと同じ値）
	public enum ResourceType
	{
		Texture = 1,
		Model3D = 2,
	}
}
