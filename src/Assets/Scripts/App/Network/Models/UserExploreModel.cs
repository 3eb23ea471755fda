/*
 * Describes one exploration and derives a live countdown on the client. restTime and spendTime
 * arrive as TimeSpan strings, and updatedTime is stamped at construction. GetRestTime measures
 * against updatedTime, and GetRestTimeRatio builds on GetRestTime.
 */
using System;

public class UserExploreModel : BaseModel
{
    public class Param
    {
        public DeckModel.Param deck = new DeckModel.Param();
        public int deckNo;
        public int exploreId;
        public QuestModel.Param questInfo = new QuestModel.Param();
        public LocationModel.Param locInfo = new LocationModel.Param();
        public string restTime;
        public string spendTime;
        public string endDate;
        public int status;
        public int hasQuest;
        public int questId;
        public int explorePoint;

        public enum Status
        {
            End = 0,            // 終了状態
            Progress = 1,       // 探索中
            Complete = 2,       // 探索完了
            MapKeep = 3         // 地図受け取り可
        }

        public Status CurrentStatus
        {
            get { return (Status)status; }
            set { status = (int)value; }
        }

        public bool HasQuest
        {
            get { return hasQuest == 1; }
        }
        
        /// <summary>
        /// クライアントが保持している時間から、
        /// 探索の残り時間を算出する
        /// </summary>
        public System.TimeSpan GetRestTime()
        {
            if (string.IsNullOrEmpty(restTime))
            {
                return System.TimeSpan.Zero;
            }
            else
            {
                System.TimeSpan past = System.DateTime.Now - updatedTime;
                System.TimeSpan rest = System.TimeSpan.Parse(restTime);
                
                // Goes negative once more time than restTime has passed. For example, restTime
                // 00:10:00 with 15 minutes since updatedTime gives -00:05:00.
                return rest - past;
            }
        }

        public System.DateTime updatedTime = System.DateTime.Now;

        public float GetRestTimeRatio()
        {
            System.TimeSpan restTime = GetRestTime();
            System.TimeSpan spendTime = (string.IsNullOrEmpty(this.spendTime) ? System.TimeSpan.Zero : System.TimeSpan.Parse(this.spendTime))
                + (string.IsNullOrEmpty(this.restTime) ? System.TimeSpan.Zero : System.TimeSpan.Parse(this.restTime));
            // A zero total, such as both strings being empty, returns 1 instead of dividing by
            // zero.
            if (spendTime.Ticks == 0)
            {
                return 1f;
            }

            // For example, spendTime 01:00:00 and restTime 01:00:00 make a two-hour total; with 30
            // minutes left the result is 1 - 0.5/2 = 0.75.
            float restRatio = 1f - (float)restTime.Ticks / (float)spendTime.Ticks;
            return restRatio;
        }
    }

    public Param result = new Param();
}
