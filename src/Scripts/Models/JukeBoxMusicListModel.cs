/*
 * Request and response shapes for listing one album's tracks. SendParam names the albumId, and
 * result echoes that albumId alongside the tracks, whose raw int ids and statuses are exposed as
 * SoundManager.BGM and eStatus through casting properties.
 */
using System.Collections.Generic;

public class JukeBoxMusicListModel : BaseModel
{
	public const string path = "ajax/jukebox/musiclist";

	public JukeBoxMusicListModel.Param result = new JukeBoxMusicListModel.Param();

	public class Param
	{
		public int albumId;

		public List<JukeBoxMusicListModel.Music> musicList = new List<JukeBoxMusicListModel.Music>();
	}

	[System.Serializable]
	public class Music
	{
		public int musicId;

		public int status;

		public string name = string.Empty;

		public JukeBoxMusicListModel.Music.Cost cost;

		public bool isPlaying;

		/// <summary>
		/// Read-only: the id can only change through the raw musicId field.
		/// </summary>
		public SoundManager.BGM MusicId
		{
			get
			{
				return (SoundManager.BGM)this.musicId;
			}
		}

		public JukeBoxMusicListModel.eStatus Status
		{
			get
			{
				return (JukeBoxMusicListModel.eStatus)this.status;
			}
			set
			{
				this.status = (int)value;
			}
		}

		/// <summary>
		/// A track's price is a money amount plus item entries, each pairing an iId with a num
		/// count.
		/// </summary>
		public class Cost
		{
			public int money;

			public List<JukeBoxMusicListModel.Music.Cost.CostItem> itemList = new List<JukeBoxMusicListModel.Music.Cost.CostItem>();

			public class CostItem
			{
				public int iId;

				public int num;
			}
		}
	}

	public class SendParam
	{
		public int albumId;
	}

	/// <summary>
	/// The member order differs from the album enum, where Lock is 0 and New is 1, so the two enums
	/// must not be cast into each other.
	/// </summary>
	public enum eStatus
	{
		New,
		Lock,
		Open,
		MAX
	}
}
