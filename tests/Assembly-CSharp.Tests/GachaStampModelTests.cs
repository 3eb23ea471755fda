using System.Collections.Generic;
using Xunit;

// GachaStampModel: the stamp card of a gacha, its pages and the description of the next stamp.
public class GachaStampModelTests
{
	[Fact]
	public void SheetFollowsTheFirstOpenStamp()
	{
		GachaStampModel m = new GachaStampModel { countPerPage = 3 };
		for (int i = 0; i < 7; i++)
		{
			m.stamps.Add(new GachaStampSection { id = i, isComp = i < 4 ? 1 : 0, img = i == 6 ? "" : "stamp", descKey = "d" + i });
		}
		m.descs.Add(new GachaStampDescription { descKey = "d5", title = "bonus" });
		m.descs.Add(new GachaStampDescription { descKey = "d1", title = "done" });

		Assert.Equal(2, m.CurrentPage);
		Assert.Equal(3, m.MaxPage);
		Assert.Equal(1, m.CurrentGetStampPerSheet);
		Assert.Equal(2, m.LastCompleteStampSheet);
		Assert.Equal(0, m.LastGetStampPerSheet);

		Assert.Equal("bonus", m.GetStampDescription(m.stamps[5]).title);
		Assert.Null(m.GetStampDescription(m.stamps[1]));	// already complete
		Assert.Null(m.GetStampDescription(m.stamps[6]));	// blank
		Assert.Null(m.GetStampDescription(m.stamps[4]));	// no description
	}
}
