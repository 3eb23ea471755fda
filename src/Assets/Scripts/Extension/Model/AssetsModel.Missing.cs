/*
 * Collects asset paths to load through a chainable builder that drops null or empty paths and
 * returns them without duplicates.
 */
using System.Collections.Generic;
using System.Linq;

public partial class AssetsModel
{
	/// <summary>
	/// 読み込むアセットのパスを集める
	/// </summary>
	public class Builder
	{
		private List<string> m_Paths = new List<string>();

		public Builder Add(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				m_Paths.Add(path);
			}
			return this;
		}

		public Builder Add(IEnumerable<string> paths)
		{
			// paths itself is enumerated directly; each element goes through the single-path
			// filter above.
			foreach (string path in paths)
			{
				Add(path);
			}
			return this;
		}

		public List<string> Build()
		{
			return m_Paths.Distinct().ToList();
		}
	}
}
