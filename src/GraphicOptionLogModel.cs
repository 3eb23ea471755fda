/*
 * Builds the graphics option log request: MakeSendParam reads the player id and config from
 * GlobalDataManager and turns two settings into 0 or 1 flags; the response Param has no fields.
 */
using UnityEngine;

public class GraphicOptionLogModel : BaseModel
{
	public string URL = "ajax/optionlog/graphicoptionlog";

	public GraphicOptionLogModel.Param result = new GraphicOptionLogModel.Param();
	
	public class Param
	{}

	public GraphicOptionLogSendParam MakeSendParam()
	{
		GraphicOptionLogSendParam param = new GraphicOptionLogSendParam();
		param.userId = Singleton<GlobalDataManager>.I.m_Player.info.id;
        // Any graphics mode other than Quality sends 1.
        param.simple = Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality ? 0 : 1;   // 設定項目とはサーバー側では逆のタイプになっているため.
        param.coop = Singleton<GlobalDataManager>.I.m_Config.isLowMultiMode ? 0 : 1;       // 設定項目とはサーバー側では逆のタイプになっているため.
		return param;
	}
}
