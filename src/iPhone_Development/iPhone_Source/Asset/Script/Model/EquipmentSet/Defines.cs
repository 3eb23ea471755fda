/*
 * Builds asset paths; for example, GetUIPrefabPath("MainView") returns "EquipmentSet/MainView" and
 * GetPrefabPath returns "UI/Prefabs/EquipmentSet/MainView".
 */
namespace EquipmentSet
{
	public static class Defines
	{
		private static readonly string UI_PREFAB_PATH_FORMAT = "EquipmentSet/{0}";

		private static readonly string PREFAB_PATH_FORMAT = "UI/Prefabs/EquipmentSet/{0}";

		public static string GetUIPrefabPath(string prefabName)
		{
			return string.Format(Defines.UI_PREFAB_PATH_FORMAT, prefabName);
		}

		public static string GetPrefabPath(string prefabName)
		{
			return string.Format(Defines.PREFAB_PATH_FORMAT, prefabName);
		}
	}
}
