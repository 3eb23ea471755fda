/*
 * Models the share-house status call and its reply: day, building state, event money and people,
 * player gauges, characters by location, and the missions and album shown at the entrance.
 * RequestStatus sends the current area id and calls back with the reply; on error it asks the user
 * to retry or leave. The unread count adds unread missions to unlocked album stills not yet shown,
 * both counted by the static helpers.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// シェアハウス内資源推移（アイコン、数）
/// </summary>
public class ShareHouseStatusModel : BaseModel
{
    public class SendParam
    {
        public int areaId;
    }

    public class Param
    {
        /// <summary>
        /// Defaults to 1, not 0, before a reply fills it.
        /// </summary>
        public int shareHouseDate = 1;         //シェアハウス日付.
        public string dateImage;
        public EventBuilding building = new EventBuilding();
        public int eventMoney;
        public int eventPeople;
        public string statusImgName;
        public EventPlayerStatusModel[] playerStatus;
        public EventCharactorModel[] characters;
        public int lastMissionId;
        public int clearMissionNum;
        public string statusHelp;

        // エントランス表示用のデータ
        public TownMissionModel.Param[] mission;

        // エントランス表示用のデータ
        public ShareHouseAlbumModel.StillData[] album;

        public string GetStatusTextureAssetPath()
        {
            // For statusImgName "st" this gives "TexturesDL/Area/Event/st.png".
            return string.Format("TexturesDL/Area/Event/{0}.png", statusImgName);
        }

        /// <summary>
        /// Returns the first character in array order whose locationId matches or whose locationIds
        /// contains the id; an earlier character wins over a later one. Returns null when
        /// characters is null or nothing matches.
        /// </summary>
        public EventCharactorModel GetCharacterData(int locationId)
        {
            if( characters == null )
            {
                return null;
            }

            for( int i = 0; i < characters.Length; i++ )
            {
                if( characters[i].locationId == locationId )
                {
                    return characters[i];
                }
                else if( characters[i].locationIds != null && characters[i].locationIds.Any(id => id == locationId) )
                {
                    return characters[i];
                }
            }
            return null;
        }

        public int CalculateUnreadCount()
        {
            // Each helper returns 0 for a null array, so a missing mission or album list adds
            // nothing.
            return ShareHouseStatusModel.CalculateUnreadCount(mission) + ShareHouseStatusModel.CalculateUnreadCount(album);
        }
    }

    public class EventBuilding
    {
        public int level;
        public int maxLevel;
        public int levelupNeedMoney;
        public string buildingRestTime;         // 建築残り時間 || null
        public string buildingTime;             // 建築に必要な時間
        public int skipEventMoneyPerHour;       // 1時間当たりの消費ゴールド
        /// <summary>
        /// Set when the object is built, so the countdown runs from when the reply was read.
        /// </summary>
        public DateTime updatedTime = DateTime.Now;

        public TimeSpan GetRemainingTime()
        {
            var totalTime = TimeSpan.Parse(buildingRestTime);
            // Subtracts time elapsed since updatedTime: a rest of "02:00:00" read 30 minutes ago
            // gives 1h30m.
            return totalTime - new TimeSpan(DateTime.Now.Ticks - updatedTime.Ticks);
        }

        public TimeSpan BuildingTime
        {
            get { return TimeSpan.Parse(buildingTime); }
        }

        public int GetSkipEventMoney()
        {
            var remainingTime = GetRemainingTime();
            // Rounds started hours up: 2h05m left gives TotalHours ≈ 2.08, so 3 hours at
            // skipEventMoneyPerHour.
            var totalHours = (int)Math.Ceiling(remainingTime.TotalHours);
            return skipEventMoneyPerHour * totalHours;
        }

    }

    public class EventPlayerStatusModel
    {
        public string icon;
        public int value;
        public int valueMax;
    }

    public class EventCharactorModel
    {
        public int locationId;
        public string imageName;
        public int heart;
        public int heartMax;
        public int heartLevel;
        public int heartLevelMax;
        public int[] locationIds;
        public string statusName;
        public string statusImageName;
        public string statusDescription;
        /// <summary>
        /// Used when the reply gives no asset or icon name.
        /// </summary>
        public string assetName = "UI_ShareHouseHart3";
        public string iconName = "icn_house_face_01";

        public string GetTextureAssetPath()
        {
            return string.Format("TexturesDL/Area/Event/{0}.png", imageName);
        }

        public string GetStatusTextureAssetPath()
        {
            return string.Format("TexturesDL/Area/Event/{0}.png", statusImageName);
        }

        public string GetAssetPath()
        {
            // No file extension is added, unlike the texture paths above.
            return string.Format("UI/Prefabs/Area/ShareHouse/{0}", assetName);
        }
    }

    public static string URL = "ajax/sharehouse/getstatus";

    public Param result = new Param();

    public static void RequestStatus(Action<Param> onCompleted)
    {
        // Reads the area id at call time, so the request targets the area that is current then.
        var req = new SendParam
        {
            areaId = GlobalDataManager.I.m_CurrentArea.areaId
        };
        NetworkManager.I.Request<SendParam, ShareHouseStatusModel>(URL, req, delegate (ShareHouseStatusModel ret)
            {
                var error = ret.Error;
                if( error == App.Network.Error.None )
                {
                    // A null callback is allowed; the reply is then dropped.
                    if( onCompleted != null )
                        onCompleted(ret.result);
                }
                else
                {
                    // On any error a Yes/No dialog opens: Yes sends the same request again with
                    // the same callback, as often as the user picks it; No leaves for the Fatal
                    // out-game scene.
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel) 
					{
                        if(sel == Dialog.Result.Yes)
                        {
                            RequestStatus(onCompleted);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
					});
                }
            }, string.Empty);
    }

    public static int CalculateUnreadCount(System.Collections.Generic.IEnumerable<TownMissionModel.Param> list)
    {
        if( list == null )
        {
            return 0;
        }
        // Counts a mission when it is new and not read before, or when it is cleared but not yet
        // achieved.
        return list.Count(o =>
            (o.IsNew && !o.sharehouseData.IsBeforeRead) ||
            (o.IsCleared && !o.IsAchieved));
    }

    public static int CalculateUnreadCount(System.Collections.Generic.IEnumerable<ShareHouseAlbumModel.StillData> list)
    {
        if( list == null )
        {
            return 0;
        }

        // Counts stills that are unlocked and not yet marked shown in the common save data; locked
        // stills never count.
        return list.Count(o => !o.IsLock &&!GlobalDataManager.I.m_CommonSaveData.IsShowAlbumId(o.id));
    }
}
