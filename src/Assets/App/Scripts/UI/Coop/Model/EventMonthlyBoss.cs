/*
 * Wraps a monthly boss record from the coop quest data so event models can hold it.
 */
using UnityEngine;

namespace Assets.App.Scripts.UI.Coop.Model {
    public class EventMonthlyBossData {
        public CoopQuestModel.MonthlyBoss Data;
        public EventMonthlyBossData( CoopQuestModel.MonthlyBoss boss){
            Data = boss;
        }
    }
}
