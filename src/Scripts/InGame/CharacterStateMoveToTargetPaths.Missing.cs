public partial class CharacterStateMoveToTargetPaths
{
    /// <summary>移動中もターゲットの方を向く（後ずさりで逃げる時など）</summary>
    public bool LookTarget { get; set; }
}
