/*
 * Models the invite call and its reply: the invited character, where a new model goes and which
 * model it replaces, changes to people and gold, and the scene asset name. Path helpers combine an
 * area id with sceneAsset into prefab and animation paths.
 */
using UnityEngine;

public class ShareHouseInviteModel : BaseModel
{
    public class SendParam
    {
        public int areaId;
        public int type;
        public int peopleId;
        public int nowMoney;
        public int useMoney;
    }

    public class Param
    {
        public string name;                 //招待キャラ名
        public QuestListModel.ModelPosition     modelPosition;      //新規モデルの配置.
        public int deactivateModelId;       //新規モデル有効化に伴って、無効化するモデルのID.
        public int nowPeople;
        public int addPeople;
        public int addGold;
        public int presentNum;
        public bool isNew;
        public string sceneAsset;
        public int areaReload;              //リロードがいるか.

        // なんか演出できないみたいなので待ち時間を入れてみる
        public int soundWait = 1500;

        /// <summary>
        /// Only a value of exactly 1 asks for a reload.
        /// </summary>
        public bool IsAreaReload
        {
            get { return areaReload == 1; }
        }

        /// <summary>
        /// For areaId 3 and sceneAsset "room" this gives "Area/3/room.prefab"; the two animation
        /// helpers give "Area/3/Animations/room_s.anim" and "room_l.anim".
        /// </summary>
        public string GetScenePrefabPath(int areaId)
        {
            return string.Format("Area/{0}/{1}.prefab", areaId, sceneAsset);
        }
        public string GetSceneStartAnimationPath(int areaId)
        {
            return string.Format("Area/{0}/Animations/{1}_s.anim", areaId, sceneAsset);
        }
        public string GetSceneLoopAnimationPath(int areaId)
        {
            return string.Format("Area/{0}/Animations/{1}_l.anim", areaId, sceneAsset);
        }
    }

    public static string URL = "ajax/sharehouse/invite";

    public Param result = new Param();
}
