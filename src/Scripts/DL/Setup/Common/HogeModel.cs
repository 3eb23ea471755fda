/*
 * Declares in namespace XXX an empty model, plus a gacha model whose reply is a list of character
 * records (name, skill, rank, level, stats and ids). Neither declares a URL.
 */
namespace XXX{

public class HogeModel : BaseModel {

}

public class GachaModel : BaseModel
{
	public System.Collections.Generic.List<GachaInfo> gacha_info;
}

public class GachaInfo
{
    public string chara_name;
    public string skill;
    public int evolution;
    public int rank;
    public int level;
    public int hp;
    public int attack;
    public int chara_type;
    public int chara_id;
}
}
