// タップの情報 (長押しなど)
public class Tap
{
}
