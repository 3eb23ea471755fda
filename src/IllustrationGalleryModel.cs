/*
 * Base for the gallery responses: ParamBase holds an array of illustrations, empty by default,
 * each with a title, illustrator, character name and image.
 */
using UnityEngine;

public class IllustrationGalleryModel : BaseModel
{
	public class ParamBase
	{
		public Illust[] illustList = new Illust[0];
	}

	public class Illust
	{
		public string title;
		public string illustrator;
		public string charaName;
		public string img;
	}
}
