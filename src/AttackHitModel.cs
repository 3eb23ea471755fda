/// <summary>
/// Response model whose result carries an id, a float value and a flag named isValue.
/// </summary>
public class AttackHitModel : BaseModel {

    public AttackHitModel.Param result;

    public class Param {
        public int id;
        public float value;
        public bool isValue;
    }
}
