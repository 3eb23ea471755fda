/// <summary>
/// ゲーム側（グローバル名前空間）から使う AISystem.AIRuntimeController. 動きはすべて基底にある.
/// </summary>
public class AIRuntimeController : AISystem.AIRuntimeController {
}
