/*
 * Controller filter choices are All, with value zero, or CoopType, with value one.
 */
using App.Network;

namespace CoopPortal
{
	public enum ControllerFilter
	{
		All,
		CoopType
	}
}
