/// <summary>
/// Pairs the URL for a weapon enhance exec call with its send parameters and a result holding
/// weapon data.
/// </summary>
public class WeaponEnhanceModel : BaseModel {

	public static string EXEC_URL = "ajax/weapon-enhance/exec";

	public class SendExecParam {
		public int isUpdate;

		/// <summary>
		/// Converts the bool to an int field: true gives 1, false gives 0.
		/// </summary>
		public SendExecParam(bool _isUpdate) {
			if (_isUpdate) {
				isUpdate = 1;
			} else {
				isUpdate = 0;
			}
		}
	}

	public class GetParam {
		public WeaponModel.Param weapon;
	}
	public GetParam result;
}
