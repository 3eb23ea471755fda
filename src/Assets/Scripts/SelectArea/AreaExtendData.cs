/// <summary>
/// エリア拡張情報決定クラス
/// </summary>
public partial class AreaExtendData : BaseModel 
{
	/// <summary>
	/// 階層情報用フォルダ名
	/// </summary>
	public static string GetPath(int areaId, string suffix = "")
	{
		// Builds the relative path of the area's extension JSON from the shared folder naming. For
		// example, areaId 7 with suffix "_b" gives "Area/007_b/exd_area_data.json", and the
		// default empty suffix gives "Area/007/exd_area_data.json".
		return string.Format("Area/{0}/exd_area_data.json", AreaModel.GetAreaFolderName(areaId, suffix));
	}

	/// <summary>
	/// Top-level shape of the extension data, with one section per feature.
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Only basic_param is created up front, so it is non-null on a newly constructed Param.
		/// The other three sections stay null unless assigned, so readers must check them before
		/// use.
		/// </summary>
		public BasicParam basic_param = new BasicParam();
		public WalkModeParam walk_mode_param;
		public ShareHouseParam share_house_param;
		public SliderMenuParam slider_menu_param;
	}
	/// <summary>
	/// 基本情報
	/// </summary>
	public partial class BasicParam
	{
		/// <summary>
		/// Enabled by default, with a distance range of 0.5 to 1.5.
		/// </summary>
		public class CameraDistanceScale
		{
			public bool enable = true;
			public float DistanceMin = 0.5f;
			public float DistanceMax = 1.5f;
		}
		/// <summary>
		/// Integer pairs of In and Out values for Z position, Y position and X rotation, each with
		/// a fixed default.
		/// </summary>
		public class CameraZoom
		{
			public int InPosZ = -400;
			public int OutPosZ = -600;
			public int InPosY = -450;
			public int OutPosY = 0;
			public int InRotX = -45;
			public int OutRotX = 0;
		}
		/// <summary>
		/// Off by default. DefaultPos and DefaultRot have no initializer, so they stay null until
		/// filled.
		/// </summary>
		public class CameraControl
		{
			public bool enable = false;
			public float[] DefaultPos;
			public float[] DefaultRot;
			public float DistanceMin = 0.5f;
			public float DistanceMax = 2.5f;
			public float NearClipPlane = 0.1f;
			public float FarClipPlane = 100;
			public float FieldOfView = 60;
			/// <summary>
			/// The eight bound fields default to float.MinValue or float.MaxValue, so unless they
			/// are set they impose no practical limit.
			/// </summary>
			public float MinPosX_Max = float.MinValue;
			public float MaxPosX_Max = float.MaxValue;
			public float MinPosY_Max = float.MinValue;
			public float MaxPosY_Max = float.MaxValue;
			public float MinPosX_Min = float.MinValue;
			public float MaxPosX_Min = float.MaxValue;
			public float MinPosY_Min = float.MinValue;
			public float MaxPosY_Min = float.MaxValue;
			public bool CanUserControl = true;
			public float MinPitchAngle = 25;
			public float MaxPitchAngle = 80;
			public float MaxMove = 0.06f;
		}
		/// <summary>
		/// Off by default, and PlayerPos and AreaModelRotate stay null until filled. Most view and
		/// player camera values come with min and max companions; for example, ViewDistance 10 lies
		/// within 5 to 15.
		/// </summary>
		public class TownAreaParam
		{
			public bool enable = false;
			public float[] PlayerPos;
			public float PlayerRotY;
			public float[] AreaModelRotate;
			public float PlayerScale = 1;
			public float PlayerWalkSpeedRate = 0.2f;
			public float ViewDistance = 10;
			public float ViewDistanceMin = 5;
			public float ViewDistanceMax = 15;
			public float ViewFoV = 20;
			public float ViewRotationV = 50;
			public float ViewRotationH = 45;
			public float ViewRotationMinH = 15;
			public float ViewRotationMaxH = 75;
			public float PlayerDistance = 3;
			public float PlayerDistanceMin = 2;
			public float PlayerDistanceMax = 5;
			public float PlayerFov = 20;
			public float PlayerRotationV = 65;
			public float PlayerRotationH = 45;
			public float PlayerRotationMinH = 20;
			public float PlayerRotationMaxH = 70;
			public string BtnAssetName = string.Empty;
			public float BtnPosX = 0;
			public float BtnPosY = 0;
			public float ZoomNpcTime = 0.5f;
			public float FieldRectW = 3.5f;
			public float FieldRectH = 3.5f;
			public float ZoomSpeedRate = 1;
			public float WarpTime = 1;
			public float MoveSpeedWarpEnd = 0.5f;
			public float WaitWarpEndTime = 0.3f;
			public bool SpLocationEffect = false;
			/// <summary>
			/// HeroReplaceModelId defaults to 0 and HeroReplaceShader to an empty string.
			/// </summary>
			public int HeroReplaceModelId = 0;
			public string HeroReplaceShader = string.Empty;
		}

		/// <summary>
		/// 新場所解放演出パラメータ
		/// </summary>
		public class OpenNewLocationParam
		{
			public bool enable;
			/// <summary>
			/// Defaults to -1, while enable and isCreateBg default to false.
			/// </summary>
			public int groupId = -1;
			public bool isCreateBg;
		}

		public class CharacterAdjust
		{
			public float RotX = 66;
		}

		/// <summary>
		/// 接触ウインドウパラメータ
		/// </summary>
		public class Reception
		{
			/// <summary>
			/// One position entry for a reception window. The offsets and collider sizes default to
			/// 0 when not given.
			/// </summary>
			public class LocationSettings
			{
				public string name;
				public string assetPath;
				public int side;
				public float offsetX = 0;
				public float offsetY = 0;
				public float colliderSizeX;
				public float colliderSizeY;
			}
			
			/// <summary>
			/// 接触ウインドウを最初から表示するのかどうか
			/// </summary>
			public bool isAppearDirect = true;
			/// <summary>
			/// Defaults to false, unlike isAppearDirect, which starts true.
			/// </summary>
			public bool isLocationView2d;
			/// <summary>
			/// 接触ウインドウのサイズ
			/// </summary>
			public float scale = 1f;
			/// <summary>
			/// 接触ウインドウのサイズ（WebViewボタンがあった場合のみ適用）
			/// </summary>
			public float scaleHasLinkWebBtn = 1f;
			/// <summary>
			/// 接触ウインドウの左マージン（WebViewボタンがあった場合のみ適用）
			/// </summary>
			public float marginLeftHasLinkWebBtn;
			/// <summary>
			/// 接触ウインドウの位置設定一覧
			/// </summary>
			public LocationSettings[] locationSettings;
		}

		/// <summary>
		/// UI環境効果
		/// </summary>
		public partial class UIEnvironmentScreenEffect
		{
			/// <summary>場所ID</summary>
			public int warpId;
			/// <summary>エフェクトID</summary>
			public int effectId;
			/// <summary>相対ローカル位置X</summary>
			public float relativeOffsetX;
			/// <summary>相対ローカル位置Y</summary>
			public float relativeOffsetY;
			/// <summary>相対ローカル位置Z</summary>
			public float relativeOffsetZ;
			/// <summary>再生タイプ</summary>
			public int effectType;
			/// <summary>再生値</summary>
			public string effectValue;
		}

		/// <summary>
		/// ロケーションリスト情報
		/// </summary>
		public class LocationEventList
		{
			/// <summary>タウンロケーションの帰還ボタン画像</summary>
			public bool locationImageActive;
			/// <summary>タウンロケーションのタウンミッションボタン</summary>
			public bool townMissionButtonActive;
			/// <summary>タウンロケーションのショップボタン</summary>
			public bool tradeShopActive;
			/// <summary>タウンロケーションのWanna関連ボタン</summary>
			public bool webViewButtonActive;
			/// <summary>イベントステータス（宝箱）</summary>
			public bool eventStatusPointActive;
			/// <summary>バナーを表示するかどうか</summary>
			public bool bannerActive = true;
		}
		
		/// <summary>
		/// These have no initializer, so camera_zoom, character_adjust, reception, envScreenEffects
		/// and location_event_list stay null unless set. The camera and open-location sections
		/// further down are created along with the object.
		/// </summary>
		public CameraZoom camera_zoom;
		public CharacterAdjust character_adjust;
		/// <summary>
		/// 拡張マップUI情報
		/// </summary>
		public string extendMapUI;
		/// <summary>
		/// 拡張マップロゴ[マップ左上用]情報
		/// </summary>
		public string logo_front;
		// 降車地点階層で本当に接続したい場所とは異なる場所に降りてしまうのでクリアして後続処理で元ワープポイントを再計算する
		/// <summary>
		/// ラストロケーション[退出したワープポイント情報]をクリアする
		/// </summary>
		public int clearLastLocation;
		/// <summary>
		/// 接触ウインドウのパラメータ
		/// </summary>
		public Reception reception;
		/// <summary>
		/// UI環境効果情報リスト
		/// </summary>
		public UIEnvironmentScreenEffect[] envScreenEffects;
		/// <summary>
		/// 太陽光情報
		/// </summary>
		public int hideSunlight;
		/// <summary>
		/// マップの場所アイコン情報
		/// </summary>
		public int hideLocation;
		/// <summary>
		/// 旗非表示
		/// </summary>
		public int hideLeaderUnit;
		/// <summary>
		/// マップ背景
		/// </summary>
		public int hideBgImage;
		/// <summary>
		/// The hide fields are ints rather than bools and default to 0.
		/// </summary>
		public int hideBanner;
		// ロケーションリストの背景だけ消す
		public int hideLocationBgImg;
		// ロケーションリストの背景込みで非表示化
		public int hideLocationEventListBg;
		/// <summary>
		/// ロケーションリスト情報
		/// </summary>
		public LocationEventList location_event_list;
		/// <summary>
		/// アセット親NPCルート
		/// </summary>
		public int areaAssetParentNpcRoot;
		/// <summary>
		/// 不思議な場所ボタン基準位置X
		/// </summary>
		public int hideQuestOnLocationBtnX;
		/// <summary>
		/// 不思議な場所ボタン基準位置X開始
		/// </summary>
		public int hideQuestOnLocationBtnXStart;
		/// <summary>
		/// 不思議な場所ボタン基準位置X終了
		/// </summary>
		public int hideQuestOnLocationBtnXEnd;
		/// <summary>
		/// 不思議な場所ボタン基準位置X変化にかかる時間
		/// </summary>
		public float hideQuestOnLocationBtnXTime;
		/// <summary>
		/// 拡大縮小・UIの表示非表示実装用わらわら拡張
		/// </summary>
		public CameraDistanceScale camera_distance_scale = new CameraDistanceScale();
		/// <summary>
		/// カメラコントロール情報
		/// </summary>
		public CameraControl camera_ctrl = new CameraControl();
		/// <summary>
		/// タウン特殊カメラ情報
		/// </summary>
		public TownAreaParam town_area_param = new TownAreaParam();
		/// <summary>
		/// 新場所解放演出パラメータ
		/// </summary>
		public OpenNewLocationParam openNewLocationParam = new OpenNewLocationParam();
	}
	
	
	
	/// <summary>
	/// Walk mode settings: character and field adjustments, camera values, then three parallel
	/// blocks prefixed Nrm, Hrd and Ngm. Each block holds a Mul RGB triple, a Bg RGB triple and a
	/// sunlight flag.
	/// </summary>
	public class WalkModeParam
	{
		public float CharaPosAdjustX;
		public float FieldScale = 10;
		public float CharaPosAdjustZ = -1;
		public float LocationStatusMarkRotSpd = 90;
		
		/// <summary>
		/// CamFov0 defaults to 90 and CamFov to 70. CamDst 5 lies inside the 3 to 10 range of
		/// CamDstMin and CamDstMax.
		/// </summary>
		public float CamFov0 = 90;
		public float CamFov = 70;
		public float CamDst = 5;
		public float CamDstMin = 3;
		public float CamDstMax = 10;
		public float CamRotV = 90;
		public float CamRotH = -90;
		public float CamRotHmax = -95;
		public float CamRotHmin = -85;
		public float CamOffsetY = 1.1f;
		
		/// <summary>
		/// Colour channels are plain ints with defaults of 255,255,255 for Mul and 212,237,255 for
		/// Bg. No clamping is done here.
		/// </summary>
		public int NrmEmvMulR = 255;
		public int NrmEmvMulG = 255;
		public int NrmEmvMulB = 255;
		public int NrmEmvBgR = 212;
		public int NrmEmvBgG = 237;
		public int NrmEmvBgB = 255;
		public bool NrmSunlight = true;
		
		public int HrdEmvMulR = 255;
		public int HrdEmvMulG = 255;
		public int HrdEmvMulB = 255;
		public int HrdEmvBgR = 212;
		public int HrdEmvBgG = 237;
		public int HrdEmvBgB = 255;
		public bool HrdSunlight = true;
		
		public int NgmEmvMulR = 255;
		public int NgmEmvMulG = 255;
		public int NgmEmvMulB = 255;
		public int NgmEmvBgR = 212;
		public int NgmEmvBgG = 237;
		public int NgmEmvBgB = 255;
		public bool NgmSunlight = true;
	}

	/// <summary>
	/// Holds only a prefab name string, which is null by default.
	/// </summary>
	public class ShareHouseParam
	{
		public string snsPrefab;
	}
	/// <summary>
	/// A single flag, false by default.
	/// </summary>
	public class SliderMenuParam
	{
		public bool showUIOff;
	}
}
