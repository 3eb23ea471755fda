/*
 * Model whose result starts out empty and holds present counts, a page maximum and the list of
 * present entries.
 */
using System.Collections.Generic;

public class PresentListModel : BaseModel
{
	public PresentListModel()
	{
	}

	public static string URL = "ajax/present/list";

	public PresentListModel.Param result = new PresentListModel.Param();

	public class Param
	{
		public int userPresentNum;

		public int pageNumMax;

		public int filteredPresentNum;

		public List<PresentModel.Param> userPresents = new List<PresentModel.Param>();

		/// <summary>
		/// Returns the same list instance as userPresents, so entries added through either name are
		/// seen by both.
		/// </summary>
		public List<PresentModel.Param> presents
		{
			get
			{
				return this.userPresents;
			}
		}
	}
}
