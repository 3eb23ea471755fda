/// <summary>
/// Emblem data received from the server and the image paths built from it. An emblem with no asset
/// name gives empty image paths, so callers can check for an empty string instead of loading. The
/// static helpers build paths from a raw name or rarity without an Info instance.
/// </summary>
public class EmblemModel : BaseModel
{
	public class Param
	{
		public System.Collections.Generic.List<EmblemModel.Info> allEmblem;
	}
	
	public class Info
	{
		public int emblemId;
		public int order;
		public int rarity;
		public int eventOrder;
		public string asset;
		public string comment = string.Empty;
		public string name = string.Empty;

		public bool HasEmblemAsset
		{
			get
			{
				return !string.IsNullOrEmpty(asset);
			}
		}
		
		public string LargeImagePath
		{
			get
			{
				return !HasEmblemAsset ? string.Empty : GetLargeImagePath(asset);
			}
		}
		
		public string SmallImagePath
		{
			get
			{
				// An asset "abc" gives "TexturesDL/Emblem/abc_s.png"; the large path uses the
				// suffix "_l".
				return !HasEmblemAsset ? string.Empty : string.Format("TexturesDL/Emblem/{0}_s.png", asset);
			}
		}

		public static string GetLargeImagePath(string name)
		{
			return string.Format("TexturesDL/Emblem/{0}_l.png", name);
		}

		public string SpriteGradeName
		{
			get
			{
				return GetSpriteGradeName(rarity);
			}
		}

		public static string GetSpriteGradeName(int num)
		{
			// Pads to two digits, so rarity 3 becomes "grade_03" and 12 stays "grade_12".
			return "grade_" + num.ToString("D2");
		}

		public static string GetGradeTexturePath(int rarity)
		{
			return string.Format("TexturesDL/Emblem/emblem_grade_{0}_l.png", rarity.ToString("D2"));
		}
	}
	
	public EmblemModel.Param result;

	public static readonly string URL = "ajax/emblem/fetch-user-all-emblem";
}
