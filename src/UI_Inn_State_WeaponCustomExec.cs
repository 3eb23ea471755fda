public partial class UI_Inn  : UIController
{
    //武器錬金演出実行時のステート
    public class State_WeaponCustomExec : State_WeaponEnhanceExec
    {

        public override void Open()
        {
            base.Open();
            // Hides the inn place after base.Open finishes its own setup.
            owner.m_PlaceInn.SetActive(false);
        }
    }
}
