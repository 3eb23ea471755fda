/*
 * Data model for the jukebox album list response. result holds albums, and each album keeps a raw
 * int status, read and written as eStatus through Status, and a jacket name that GetImgPath turns
 * into an asset path.
 */
using System.Collections.Generic;

public class JukeBoxAlbumListModel : BaseModel
{
	public const string path = "ajax/jukebox/albumlist";

	public JukeBoxAlbumListModel.Param result = new JukeBoxAlbumListModel.Param();

	public class Param
	{
		public List<JukeBoxAlbumListModel.Album> albumList = new List<JukeBoxAlbumListModel.Album>();
	}

	[System.Serializable]
	public class Album
	{
		public int albumId;

		public int status;

		public string name = string.Empty;

		public string jacketImg = string.Empty;

		public bool isPlaying;

		public JukeBoxAlbumListModel.eStatus Status
		{
			get
			{
				// The cast is not range-checked, so an int outside the named members yields an
				// unnamed eStatus value.
				return (JukeBoxAlbumListModel.eStatus)this.status;
			}
			set
			{
				this.status = (int)value;
			}
		}

		public string GetImgPath()
		{
			// For a jacketImg of "a1" this returns "Area/Event/a1.png".
			return string.Format("Area/Event/{0}.png", this.jacketImg);
		}
	}

	public enum eStatus
	{
		Lock,
		New,
		NotComplete,
		Complete,
		MAX
	}
}
