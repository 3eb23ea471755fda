/// <summary>
/// 協力プレイ中にも送れるデッキ更新の送信パラメータの基底
/// </summary>
public class CoopUpdateSendParamBase
{
}
