/// <summary>
/// Passive item data with its id, name, text, linked passive skill and bgm. Both asset paths are
/// built from the id by the static helpers, and the instance methods pass their own id to them.
/// </summary>
public class PassiveItemModel : BaseModel
{
	public Param result;

	[System.Serializable]
	public class Param
	{
		public int id = -1;
		public string name = string.Empty;
		public string text = string.Empty;
		public int passiveSkillId = -1;
		public string bgm = string.Empty;

		public string GetImagePath()
		{
			return PassiveItemModel.GetImagePath(id);
		}

		public string GetModelPath()
		{
			return PassiveItemModel.GetModelPath(id);
		}
	}

	public static string GetImagePath(int id)
	{
		// D8 pads to eight digits: id 42 gives "OutGame/PassiveItem/Thumbnails/tmb_00000042.png",
		// and the default id -1 gives "tmb_-00000001.png".
		return string.Format("OutGame/PassiveItem/Thumbnails/tmb_{0:D8}.png", id);
	}

	public static string GetModelPath(int id)
	{
		// Same padding as the thumbnail path: id 42 gives "pitem_00000042.prefab".
		return string.Format("OutGame/PassiveItem/Models/pitem_{0:D8}.prefab", id);
	}
}
