
/// <summary>
/// Pairs the shorten-ticket request path and ids with the built-building record returned.
/// </summary>
public class UseBuildTimeShortenTicketModel : BaseModel
{
    public class PostParam
    {
        public static string path = "ajax/city/use-shorten-ticket";
        public int ubId;
        public int stId;
    }

    public BuiltBuildingModel.Param result;

}
