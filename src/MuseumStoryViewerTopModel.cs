/*
 * Top screen of the story viewer: the result lists the categories, each with a display name and an
 * icon image name that GetImgPath turns into a texture path.
 */
using System.Collections.Generic;

public class MuseumStoryViewerTopModel : BaseModel
{
	public const string path = "ajax/theater/list";

	public Param result = new Param();

	public class Param
	{
		public List<Item> categoryList = new List<Item>();
	}

	public enum Category
	{
		Special = 1,
		Character = 2,
		Fourstar = 3,
		Area = 4,

		/// <summary>
		/// Counting starts at Special = 1, so MAX equals 5.
		/// </summary>
		MAX,
	}

	[System.Serializable]
	public class Item
	{
		public int category = 0;
		public string categoryName = string.Empty;
		public string iconImg = string.Empty;

		public string GetImgPath()
		{
			// Example: an iconImg of "abc" gives "TexturesDL/Museum/StoryViewer/abc.png".
			return string.Format("TexturesDL/Museum/StoryViewer/{0}.png", iconImg);
		}
	}
}
