public partial class CharacterStateMoveToPos
{
    /// <summary>向き（経路）を引き直す間隔（秒. 0以下は毎フレーム）</summary>
    public float RepathRate { get; set; }

    /// <summary>
    /// Counts down every frame; at zero or below, the heading is recomputed.
    /// </summary>
    private float repathTimer;
}
