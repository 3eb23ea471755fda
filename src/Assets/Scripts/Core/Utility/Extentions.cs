
/// <summary>
/// 建物のフィルターのを可能であれば拡張メソッドで書いておき、分岐を減らす
/// </summary>
public static class BuildingFilterExtention
{
	//指定したフィルター対象のリストか
	public static bool FilteringBlock(
		this ConfigModel.Param.FilterTypeBuilding	filterType,
		BuildingModel.Param building
		)
	{
		// Returns true when the building belongs to the chosen group. Categories and subcategories
		// are tested independently.
		switch( filterType )
		{
			// A house with the Statue subcategory is left out here and matches only the Statue
			// filter.
			case ConfigModel.Param.FilterTypeBuilding.Facility:
				//建物で銅像以外
				return building.Category == Refer.BuildingCategory.House && building.SubCategory != Refer.BuildingSubCategory.Statue;
			case ConfigModel.Param.FilterTypeBuilding.Training:
				return building.Category == Refer.BuildingCategory.TrainingField;
			case ConfigModel.Param.FilterTypeBuilding.Decoration:
				return building.SubCategory == Refer.BuildingSubCategory.Decoration;
			case ConfigModel.Param.FilterTypeBuilding.Statue:
				return building.SubCategory == Refer.BuildingSubCategory.Statue;
			// Any other enum value, such as an undefined cast int, falls through to false.
			default:
				break;
		}
		return false;
	}
}

/* EOF */
