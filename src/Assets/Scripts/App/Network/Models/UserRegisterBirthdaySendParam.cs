/*
 * Request body carrying a birthday as separate year, month and day strings.
 */
using App.Network;

public class UserRegisterBirthdaySendParam
{
	public string year;				// 誕生日(年)
	public string month;				// 誕生日(月)
	public string day;				// 誕生日(日)
}
