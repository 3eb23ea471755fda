/*
 * Fills one row from a town building bonus. Open stores the bonus and sets the name and
 * description labels. It keeps the image cleared and hidden until its asynchronous load finishes,
 * then picks the bonus caption from TownManager's AllBuildingReflect flag. Calling Open again
 * overwrites every field, so the row can be reused.
 */
using UnityEngine;


/// <summary>
/// 街建物ボーナスアイテム表示クラス.
/// </summary>
public class UI_BuildingBonusItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName = null;

	[SerializeField]
	private UILabel m_LabelDetail = null;

	[SerializeField]
	private UITexture m_TextureImage = null;

	[SerializeField]
	private UILabel m_LabelBonus = null;

	//街建物ボーナス情報
	public TownMasterModel.BuildingBonus m_Info;

	public void Open(TownMasterModel.BuildingBonus info)
	{
		this.m_Info = info;
		this.m_LabelName.text = info.name;
		this.m_LabelDetail.text = info.description;

		// 画像を一旦非表示に
		this.m_TextureImage.mainTexture = null;
		this.m_TextureImage.gameObject.SetActive(false);

		// 画像読み込み
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			info.GetImagePath(),
			this,
			(asset) =>
			{
				// The row may be destroyed before the load completes; a destroyed Unity object
				// tests false here, so the callback then does nothing.
				if(this.m_TextureImage)
				{
					this.m_TextureImage.mainTexture = asset.asset as Texture2D;
					this.m_TextureImage.gameObject.SetActive(true);
				}
			},
			true, false, true
		);

		//建設可能な建物タイプの所持ボーナスか否かで名称が変わるなれ
		if (Singleton<TownManager>.I.AllBuildingReflect == false)
		{
			this.m_LabelBonus.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILDING_BONUS);
		}
		else
		{
			this.m_LabelBonus.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILDINGS_OWNERSHIP_BONUS);
		}
	}
}
