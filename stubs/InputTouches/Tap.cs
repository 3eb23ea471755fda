// A stand-in for the touch gesture library (not its code): Tap, what a gesture event hands its listeners.
// タップの情報 (長押しなど)
public class Tap
{
}
