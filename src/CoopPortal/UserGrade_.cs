/*
 * Numbers user grades explicitly, from Normal as 0 up to Max as 5.
 */
namespace CoopPortal
{
    public enum UserGrade
    {
        Normal=0,
        Grade1=1,
        Grade2=2,
        Grade3=3,
        Grade4=4,
        Max=5,
    }
}
