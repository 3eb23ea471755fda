/// <summary>
/// Footer list response from the URL endpoint, stored as BaseModel footer data.
/// </summary>
public class MenuFooterDataModel : BaseModel
{
    public static readonly string URL = "ajax/footer/list";

    public BaseModel.FooterData result = new FooterData();
}
