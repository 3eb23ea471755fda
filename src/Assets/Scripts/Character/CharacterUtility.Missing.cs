public static partial class CharacterUtility
{
	// NPCモデルのプレハブのパス（口調ページのアイコンと同じく名前から作る）
	public static string CreateNpcPath(CardModel.Param.NPCIndex npc)
	{
		// The enum name is lower-cased; a value named Abc gives
		// Character/Prefabs/Npc/npc_abc.prefab.
		return "Character/Prefabs/Npc/npc_" + npc.ToString().ToLower() + ".prefab";
	}
}
