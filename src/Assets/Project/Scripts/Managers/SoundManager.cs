/*
 * Plays and manages all game audio through four AudioSources: background music, jingles, sound
 * effects and voices. It also loads and unloads the sound asset bundles. BGM requests go through
 * PlayBGM, which records the newest request, loads the clip and plays it only if no newer request
 * arrived during the load. A one-shot BGM is followed by Update, which resumes m_LastBgm once the
 * source stops. Sound effect requests all end in the private PlaySE, which filters by volume,
 * config and a per-frame overlap counter that Update clears. It then reuses a clip from
 * cachedAudioClips or fetches one through GetSeAudioClip. Quest bundles are downloaded by the
 * Load...Bundles coroutines, recorded in the quest path lists, and released together by
 * UnloadImmediate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// サウンド全般を管理するクラス
/// </summary>
public class SoundManager : Singleton<SoundManager> {

	/// <summary>
	/// Defaults that ResetSoundVolume writes back into the config, on Unity's 0 to 1 AudioSource
	/// volume scale.
	/// </summary>
	public const float INIT_VOLUME_BGM = 0.5f;
	public const float INIT_VOLUME_SE = 0.7f;
	public const float INIT_VOLUME_VOICE = 1f;

#pragma warning disable 0169
	/// <summary>
	/// Background music source. PlayBGM swaps its clip and gives it priority 0, the most important
	/// value in Unity's 0 to 256 range.
	/// </summary>
	[SerializeField]
	private AudioSource m_AudioSourceBGM; //!< BGM再生用 AudioSource

	/// <summary>
	/// Shared by PlayJingle, by SEs played with isJingle and by looping split SEs. Each of these
	/// replaces the clip, so only one of them sounds at a time.
	/// </summary>
	[SerializeField]
	private AudioSource m_AudioSourceJingle; //!< ジングル再生用 AudioSource

	/// <summary>
	/// Sound effect source. One-shots stack on it through PlayOneShot, but a looping SE occupies
	/// its clip, and any new SE stops that loop unless dontCut is passed.
	/// </summary>
	[SerializeField]
	private AudioSource m_AudioSourceSE; //!< SE再生用 AudioSource

	/// <summary>
	/// Default voice source, used when PlayVoice gets no explicit source. StopVoice and
	/// IsPlayingVoice look only at this source.
	/// </summary>
	[SerializeField]
	private AudioSource m_AudioSourceVoice; //!< ボイス再生用 AudioSource
#pragma warning restore 0169

	#region BGM

	/// <summary>
	/// Name of the BGM whose clip was last put on the BGM source. It is set only when a load
	/// delivers a non-null clip, so during a load it still names the old track. PlayBGM's
	/// same-track shortcut compares against it.
	/// </summary>
	public string m_CurrentBgm { get; private set; }
	/// <summary>
	/// Takes the old value of m_LastBgm whenever m_LastBgm changes to a different name, and also
	/// when Play(BGM.None) runs.
	/// </summary>
	public string m_PrevBgm { get; private set; }
	/// <summary>
	/// Most recent non-one-shot BGM name requested, or "None" after Play(BGM.None). It is set when
	/// the request is made, before loading finishes. ResumeBGM and PushBgm read it.
	/// </summary>
	public string m_LastBgm { get; private set; }

	/// <summary>
	/// Arguments of the newest PlayBGM call. Async load callbacks compare against it to drop stale
	/// loads. It is set back to null once a loaded clip is played.
	/// </summary>
	public BgmRequestParam? LastBgmRequest { get; private set; }

	/// <summary>
	/// This callback and m_LastBgmLoop are saved with m_LastBgm, so ResumeBGM replays the track
	/// with the same loop flag and calls the same callback again.
	/// </summary>
	private System.Action m_LastBgmOnAction = null;
	private bool m_LastBgmLoop = false;
	/// <summary>
	/// True while the current request is a one-shot BGM. Update resumes m_LastBgm when the source
	/// stops. StopBGM and any non-one-shot request reset it.
	/// </summary>
	private bool m_isOneShotBgm = false;
	private bool isBGMVolumeResume;
	private System.Action callBackJingle;

	/// <summary>
	/// Each identifier doubles as the BGM asset file name. GetAssetPathBGM formats the name into
	/// "Sound/BGM/&lt;name&gt;.wav", and Play(string) and GetBGMIndex parse names back with
	/// Enum.Parse. Renaming an entry changes its asset path. Inserting one shifts the implicit
	/// numeric values of every later entry.
	/// </summary>
	public enum BGM {
		None = 0,

		Title,
		Menu,
		Area,
		Town,
		Portal,
		Stg_Grass_D,
		Stg_Grass_N,
		Stg_Cave_D,
		Stg_Ruin_D,
		Stg_Mountain_D,
		Stg_Mountain_N,
		Stg_Castle_D,
		Stg_Tropical_D,
		Stg_Tropical_N,
		Stg_Factory_D,
		Stg_Factory_N,
		Stg_Forest_D,
		Stg_Forest_N,
		Stg_Boss_S,
		Stg_Boss_M,
		Stg_Boss_L,
		Stg_Boss_P,
		Talk_Life,
		Talk_Sad,
		Talk_Serious,
		Talk_Fun,
		Movie_L,
		Movie_S,
		Gacha_C,
		Gacha_W,
		Intro,
		Gacha,
		Song,
		Song_Portal,
		Talk_Dark,
		Stg_Boss_D,
		Talk_Serious2,
		Talk_Gag,
		Talk_Kind,
		Talk_Climax,
		Talk_Awake,
		Talk_Iris,
		Stg_Japan_D,
		Stg_Japan_N,
		Gacha_W_Ten,
		Gacha_W_Five,
		Music01,
		Music02,
		Music03,
		Music04,
		Music05,
		Music06,
		Music07,
		Music08,
		Music09,
		Music10,
		Town_Christmas,
		Town_NewYear,
		Music11,
		Music12,
		Music13,
		Music14,
		Music15,
		Music16,
		Music17,
		Music18,
		Music19,
		Music20,
		Gacha11_C,
		Song_LD_A,
		Song_LD_Sabi,
		Music21,
		Music22,
		Music23,
		Music24,
		Music25,
		Music26,
		Music27,
		Music28,
		Music29,
		Music30,
		Music31,
		Music32,
		Music33,
		Music34,
		Music35,
		Music36,
		Music37,
		Music38,
		Music39,
		Music40,
		World02,
		Explore,
		ExploreDeparture,
		Music41,
		Music42,
		Music43,
		Music44,
		Music45,
		Music46,
		Music47,
		Music48,
		Music49,
		Music50,
		Music51,
		Music52,
		Music53,
		Music54,
		Music55,
		Music56,
		Music57,
		Music58,
		Music59,
		Music60,
		Music61,
		Music62,
		Music63,
		Music64,
		Music65,
		Music66,
		Music67,
		Music68,
		Music69,
		Music70,
		Music71,
		Music72,
		Music73,
		Music74,
		Music75,
		Music76,
		Music77,
		Music78,
		Music79,
		Music80,
		Music81,
		Music82,
		Music83,
		Music84,
		Music85,
		Music86,
		Music87,
		Music88,
		Music89,
		Music90,
		Music91,
		Music92,
		Music93,
		Music94,
		Music95,
		Music96,
		Music97,
		Music98,
		Music99,
		Music100,
		Museum,
		exb_bgm,
		Aniversary2_1,
		Aniversary2_2,
		Aniversary2_3,
		Music101,
		Music102,
		Music103,
		Music104,
		Music105,
		Music106,
		Music107,
		Music108,
		Music109,
		Music110,
		Music111,
		Music112,
		Music113,
		Music114,
		Music115,
		Music116,
		Music117,
		Music118,
		Music119,
		Music120,
		DungeonTopBGM01,
		Music121,
		Music122,
		Music123,
		Music124,
		Music125,
		Music126,
		Music127,
		Music128,
		Music129,
		Music130,
		Music131,
		Music132,
		Music133,
		Music134,
		Music135,
		Music136,
		Music137,
		Music138,
		Music139,
		Music140,
		Music141,
		Music142,
		Music143,
		Music144,
		Music145,
		Music146,
		Music147,
		Music148,
		Music149,
		Music150,
		LegendFourstar,
		Ranking01,
		Music151,
		Music152,
		Music153,
		Music154,
		Music155,
		Music156,
		Music157,
		Music158,
		Music159,
		Music160,
		Music161,
		Music162,
		Music163,
		Music164,
		Music165,
		Music166,
		Music167,
		Music168,
		Music169,
		Music170,
		Music171,
		Music172,
		Music173,
		Music174,
		Music175,
		Music176,
		Music177,
		Music178,
		Music179,
		Music180,
		Ranking02,
		Music181,
		Music182,
		Music183,
		Music184,
		Music185,
		Music186,
		Music187,
		Music188,
		Music189,
		Music190,
		Music191,
		Music192,
		Music193,
		Music194,
		Music195,
		Music196,
		Music197,
		Music198,
		Music199,
		Music200,
		Music201,
		Music202,
		Music203,
		Music204,
		Music205,
		Music206,
		Music207,
		Music208,
		Music209,
		Music210,
		Music211,
		Music212,
		Music213,
		Music214,
		Music215,
		Music216,
		Music217,
		Music218,
		Music219,
		Music220,
		Music221,
		Music222,
		Music223,
		Music224,
		Music225,
		Music226,
		Music227,
		Music228,
		Music229,
		Music230,
		Music231,
		Music232,
		Music233,
		Music234,
		Music235,
		Music236,
		Music237,
		Music238,
		Music239,
		Music240,
		Music241,
		Music242,
		Music243,
		Music244,
		Music245,
		Music246,
		Music247,
		Music248,
		Music249,
		Music250,
		Music01_kr,
		Music02_kr,
		Music03_kr,
		Music04_kr,
		Music05_kr,
		Music06_kr,
		Music07_kr,
		Music08_kr,
		Music09_kr,
		Music10_kr,
		Music11_kr,
		Music12_kr,
		Music13_kr,
		Music14_kr,
		Music15_kr,
		Music16_kr,
		Music17_kr,
		Music18_kr,
		Music19_kr,
		Music20_kr,
		Music251,
		Music252,
		Music253,
		Music254,
		Music255,
		Music256,
		Music257,
		Music258,
		Music259,
		Music260,
		Music261,
		Music262,
		Music263,
		Music264,
		Music265,
		Music266,
		Music267,
		Music268,
		Music269,
		Music270,
		Music271,
		Music272,
		Music273,
		Music274,
		Music275,
		Music276,
		Music277,
		Music278,
		Music279,
		Music280,
		Music281,
		Music282,
		Music283,
		Music284,
		Music285,
		Music286,
		Music287,
		Music288,
		Music289,
		Music290,
		Music291,
		Music292,
		Music293,
		Music294,
		Music295,
		Music296,
		Music297,
		Music298,
		Music299,
		Music300,
		Music301,
		Music302,
		Music303,
		Music304,
		Music305,
		Music306,
		Music307,
		Music308,
		Music309,
		Music310,
		Music311,
		Music312,
		Music313,
		Music314,
		Music315,
		Music316,
		Music317,
		Music318,
		Music319,
		Music320,
		Music321,
		Music322,
		Music323,
		Music324,
		Music325,
		Music326,
		Music327,
		Music328,
		Music329,
		Music330,
		Music331,
		Music332,
		Music333,
		Music334,
		Music335,
		Music336,
		Music337,
		Music338,
		Music339,
		Music340,
		Music341,
		Music342,
		Music343,
		Music344,
		Music345,
		Music346,
		Music347,
		Music348,
		Music349,
		Music350,
		Music351,
		Music352,
		Music353,
		Music354,
		Music355,
		Music356,
		Music357,
		Music358,
		Music359,
		Music360,
		Music361,
		Music362,
		Music363,
		Music364,
		Music365,
		Music366,
		Music367,
		Music368,
		Music369,
		Music370,
		Music371,
		Music372,
		Music373,
		Music374,
		Music375,
		Music376,
		Music377,
		Music378,
		Music379,
		Music380,
		Music381,
		Music382,
		Music383,
		Music384,
		Music385,
		Music386,
		Music387,
		Music388,
		Music389,
		Music390,
		Music391,
		Music392,
		Music393,
		Music394,
		Music395,
		Music396,
		Music397,
		Music398,
		Music399,
		Music400,
		Music401,
		Music402,
		Music403,
		Music404,
		Music405,
		Music406,
		Music407,
		Music408,
		Music409,
		Music410,
		Music411,
		Music412,
		Music413,
		Music414,
		Music415,
		Music416,
		Music417,
		Music418,
		Music419,
		Music420,
		Music421,
		Music422,
		Music423,
		Music424,
		Music425,
		Music426,
		Music427,
		Music428,
		Music429,
		Music430,
		Music431,
		Music432,
		Music433,
		Music434,
		Music435,
		Music436,
		Music437,
		Music438,
		Music439,
		Music440,
		Music441,
		Music442,
		Music443,
		Music444,
		Music445,
		Music446,
		Music447,
		Music448,
		Music449,
		Music450,
		Music451,
		Music452,
		Music453,
		Music454,
		Music455,
		Music456,
		Music457,
		Music458,
		Music459,
		Music460,
		Music461,
		Music462,
		Music463,
		Music464,
		Music465,
		Music466,
		Music467,
		Music468,
		Music469,
		Music470,
		Music471,
		Music472,
		Music473,
		Music474,
		Music475,
		Music476,
		Music477,
		Music478,
		Music479,
		Music480,
		Music481,
		Music482,
		Music483,
		Music484,
		Music485,
		Music486,
		Music487,
		Music488,
		Music489,
		Music490,
		Music491,
		Music492,
		Music493,
		Music494,
		Music495,
		Music496,
		Music497,
		Music498,
		Music499,
		Music500,
		Music501,
		Music502,
		Music503,
		Music504,
		Music505,
		Music506,
		Music507,
		Music508,
		Music509,
		Music510,
		Music511,
		Music512,
		Music513,
		Music514,
		Music515,
		Music516,
		Music517,
		Music518,
		Music519,
		Music520,
		Music521,
		Music522,
		Music523,
		Music524,
		Music525,
		Music526,
		Music527,
		Music528,
		Music529,
		Music530,
		Music531,
		Music532,
		Music533,
		Music534,
		Music535,
		Music536,
		Music537,
		Music538,
		Music539,
		Music540,
		Music541,
		Music542,
		Music543,
		Music544,
		Music545,
		Music546,
		Music547,
		Music548,
		Music549,
		Music550,
		Music551,
		Music552,
		Music553,
		Music554,
		Music555,
		Music556,
		Music557,
		Music558,
		Music559,
		Music560,
		Music561,
		Music562,
		Music563,
		Music564,
		Music565,
		Music566,
		Music567,
		Music568,
		Music569,
		Music570,
		Music571,
		Music572,
		Music573,
		Music574,
		Music575,
		Music576,
		Music577,
		Music578,
		Music579,
		Music580,
		Music581,
		Music582,
		Music583,
		Music584,
		Music585,
		Music586,
		Music587,
		Music588,
		Music589,
		Music590,
		Music591,
		Music592,
		Music593,
		Music594,
		Music595,
		Music596,
		Music597,
		Music598,
		Music599,
		Music600,
		YushaSkillBGM_Gacha,
		Music601,
		Music602,
		Music603,
		Music604,
		Music605,
		Music606,
		Music607,
		Music608,
		Music609,
		Music610,
		Music611,
		Music612,
		Music613,
		Music614,
		Music615,
		Music616,
		Music617,
		Music618,
		Music619,
		Music620,
		Music621,
		Music622,
		Music623,
		Music624,
		Music625,
		Music626,
		Music627,
		Music628,
		Music629,
		Music630,
		Music631,
		Music632,
		Music633,
		Music634,
		Music635,
		Music636,
		Music637,
		Music638,
		Music639,
		Music640,
		Music641,
		Music642,
		Music643,
		Music644,
		Music645,
		Music646,
		Music647,
		Music648,
		Music649,
		Music650,
		Music651,
		Music652,
		Music653,
		Music654,
		Music655,
		Music656,
		Music657,
		Music658,
		Music659,
		Music660,
		Music661,
		Music662,
		Music663,
		Music664,
		Music665,
		Music666,
		Music667,
		Music668,
		Music669,
		Music670,
		Music671,
		Music672,
		Music673,
		Music674,
		Music675,
		Music676,
		Music677,
		Music678,
		Music679,
		Music680,
		Music681,
		Music682,
		Music683,
		Music684,
		Music685,
		Music686,
		Music687,
		Music688,
		Music689,
		Music690,
		Music691,
		Music692,
		Music693,
		Music694,
		Music695,
		Music696,
		Music697,
		Music698,
		Music699,
		Music700,
		Env001,
		Env002,
		Env003,
		Env004,
		Env005,
		Env006,
		Env007,
		Env008,
		Env009,
		Env010,
		Env011,
		Env012,
		Env013,
		Env014,
		Env015,
		Env016,
		Env017,
		Env018,
		Env019,
		Env020,
		Env021,
		Env022,
		Env023,
		Env024,
		Env025,
		Env026,
		Env027,
		Env028,
		Env029,
		Env030,
		Env031,
		Env032,
		Env033,
		Env034,
		Env035,
		Env036,
		Env037,
		Env038,
		Env039,
		Env040,
		Env041,
		Env042,
		Env043,
		Env044,
		Env045,
		Env046,
		Env047,
		Env048,
		Env049,
		Env050,
		Max,
	}

	#endregion

	#region SE
	/// <summary>
	/// Entry names are used as SE asset names through ToString in Play(SE), PreCacheCommonSE and
	/// ResetSoundVolume. None is -1, so decide is 0 and the rest follow in declaration order.
	/// </summary>
	public enum SE {
		None = -1,
		decide, cancel, ok_b, ok, cancel_a, cancel_b, set,
		off, sell, build, trans, buildset, treasure, gacha,
		synthesis, smithing, equip, forge, strengthen, evolution,
		box, tsubo, statue,

		sword_hit_small,
		sword_small,
		lance_hit_small,
		hammer_hit_small,
		bow_small,
		bow_hit_small,
		magic_small,
		magic_hit_small,
		sword_hit_large,
		glove_small,
		glove_hit_large,
		lance_hit_large,
		hammer_hit_large,
		bow_hit_large,
		magic_hit_large,
		berserker_hit_small,
		berserker_hit_large,
		buff,
		hammer_large,
		lance_small,
		hammer_small,
		stinger,
		sword_large,
		glove_large,
		lance_large,
		magic_large,
		damage,
		down,
		dead,
		poisonbreath,
		bone,
		firebreath,
		bubble,
		assault,
		bow_large,
		skill_cam,
		skill_ch_mo1,
		skill_ch_mo2,
		skill_ch_mo3,
		ineffective,
		guard,
		enm_death,
		se_as_000x0004,
		se_as_00010202,
		se_as_00010204,
		se_as_00010205,
		se_as_00010206,
		se_as_00010207,
		se_as_00010208,
		se_as_00010209,
		se_as_00010210,
		se_as_00010211,
		se_as_00010212,
		se_as_00010213,
		se_as_00010214,
		se_as_00010215,
		se_as_00010216,
		se_as_00010217,
		se_as_00020204,
		se_as_00020205,
		se_as_00020206,
		se_as_00020207,
		se_as_00020208,
		se_as_00020209,
		se_as_00020210,
		se_as_00020211,
		se_as_00020212,
		se_as_00020213,
		se_as_00020214,
		se_as_00020215,
		se_as_00020216,
		se_as_00020217,
		se_as_00030204,
		se_as_00030205,
		se_as_00030206,
		se_as_00030207,
		se_as_00030208,
		se_as_00030209,
		se_as_00030210,
		se_as_00030211,
		se_as_00030212,
		se_as_00030213,
		se_as_00030214,
		se_as_00030215,
		se_as_00030216,
		se_as_00030217,
		se_as_00040204,
		se_as_00040205,
		se_as_00040206,
		se_as_00040207,
		se_as_00040208,
		se_as_00040209,
		se_as_00040210,
		se_as_00040211,
		se_as_00040212,
		se_as_00040213,
		se_as_00040214,
		se_as_00040215,
		se_as_00040216,
		se_as_00040217,
		se_as_00050203,
		se_as_00050204,
		se_as_00050205,
		se_as_00050206,
		se_as_00050207,
		se_as_00050208,
		se_as_00050209,
		se_as_00050210,
		se_as_00050211,
		se_as_00050212,
		se_as_00050213,
		se_as_00050214,
		se_as_00050215,
		se_as_00050216,
		se_as_00050217,
		se_as_00060203,
		se_as_00060204,
		se_as_00060205,
		se_as_00060206,
		se_as_00060207,
		se_as_00060208,
		se_as_00060209,
		se_as_00060210,
		se_as_00060211,
		se_as_00060212,
		se_as_00060213,
		se_as_00060214,
		se_as_00060215,
		se_as_00060216,
		se_as_00060217,
		se_as_00060218,
		se_as_00060219,
		se_as_00060223_1,
		se_as_00060223_2,

		// セットで来る可能性のあるもの
		se_as_00010204_1,
		se_as_00010204_2,
		se_as_00010204_3,

		se_as_00010205_1,
		se_as_00010205_2,
		se_as_00010205_3,
		se_as_00010205_4,

		se_as_00010206_1,
		se_as_00010206_2,
		se_as_00010206_3,

		se_as_00010207_1,
		se_as_00010207_2,

		se_as_00010208_1,
		se_as_00010208_2,
		se_as_00010208_3,

		se_as_00010209_1,
		se_as_00010209_2,

		se_as_00010210_1,
		se_as_00010210_2,
		se_as_00010210_3,

		se_as_00010211_1,
		se_as_00010211_2,

		se_as_00010213_1,
		se_as_00010213_2,
		se_as_00010213_3,

		se_as_00010214_1,
		se_as_00010214_2,

		se_as_00010215_1,
		se_as_00010215_2,
		se_as_00010215_3,

		se_as_00010216_1,
		se_as_00010216_2,
		se_as_00010216_3,

		se_as_00010217_1,
		se_as_00010217_2,

		se_as_00020204_1,
		se_as_00020204_2,

		se_as_00020205_1,
		se_as_00020205_2,

		se_as_00020206_1,
		se_as_00020206_2,

		se_as_00020207_1,
		se_as_00020207_2,

		se_as_00020208_1,
		se_as_00020208_2,

		se_as_00020209_1,
		se_as_00020209_2,
		se_as_00020209_3,

		se_as_00020210_1,
		se_as_00020210_2,

		se_as_00020211_1,
		se_as_00020211_2,

		se_as_00020213_1,
		se_as_00020213_2,
		se_as_00020213_3,
		se_as_00020213_4,

		se_as_00020214_1,
		se_as_00020214_2,
		se_as_00020214_3,
		se_as_00020214_4,

		se_as_00020215_1,
		se_as_00020215_2,
		se_as_00020215_3,

		se_as_00020216_1,
		se_as_00020216_2,
		se_as_00020216_3,

		se_as_00020217_1,
		se_as_00020217_2,

		se_as_00030204_1,
		se_as_00030204_2,
		se_as_00030204_3,

		se_as_00030205_1,
		se_as_00030205_2,
		se_as_00030205_3,
		se_as_00030205_4,
		se_as_00030205_5,

		se_as_00030206_1,
		se_as_00030206_2,
		se_as_00030206_3,

		se_as_00030207_1,
		se_as_00030207_2,
		se_as_00030207_3,

		se_as_00030208_1,
		se_as_00030208_2,
		se_as_00030208_3,

		se_as_00030209_1,
		se_as_00030209_2,

		se_as_00030210_1,
		se_as_00030210_2,

		se_as_00030211_1,
		se_as_00030211_2,

		se_as_00030212_1,
		se_as_00030212_2,
		se_as_00030212_3,

		se_as_00030213_1,
		se_as_00030213_2,
		se_as_00030213_3,

		se_as_00030214_1,
		se_as_00030214_2,
		se_as_00030214_3,
		se_as_00030214_4,
		se_as_00030214_5,

		se_as_00030215_1,
		se_as_00030215_2,
		se_as_00030215_3,

		se_as_00030216_1,
		se_as_00030216_2,

		se_as_00030217_1,
		se_as_00030217_2,

		se_as_00040204_1,
		se_as_00040204_2,

		se_as_00040206_1,
		se_as_00040206_2,
		se_as_00040206_3,

		se_as_00040207_1,
		se_as_00040207_2,
		se_as_00040207_3,

		se_as_00040208_1,
		se_as_00040208_2,
		se_as_00040208_3,

		se_as_00040210_1,
		se_as_00040210_2,

		se_as_00040211_1,
		se_as_00040211_2,
		se_as_00040211_3,

		se_as_00040212_1,
		se_as_00040212_2,

		se_as_00040213_1,
		se_as_00040213_2,
		se_as_00040213_3,

		se_as_00040215_1,
		se_as_00040215_2,
		se_as_00040215_3,
		se_as_00040215_4,
		se_as_00040215_5,

		se_as_00040216_1,
		se_as_00040216_2,
		se_as_00040216_3,

		se_as_00040217_1,
		se_as_00040217_2,

		se_as_00050180_0,
		se_as_00050180_1,
		se_as_00050180_2,

		se_as_00050203_1,
		se_as_00050203_2,
		se_as_00050203_3,

		se_as_00050204_1,
		se_as_00050204_2,
		se_as_00050204_3,
		se_as_00050204_4,
		se_as_00050204_5,

		se_as_00050205_1,
		se_as_00050205_2,
		se_as_00050205_3,
		se_as_00050205_4,
		se_as_00050205_5,
		se_as_00050205_6,

		se_as_00050206_1,
		se_as_00050206_2,
		se_as_00050206_3,

		se_as_00050207_1,
		se_as_00050207_2,
		se_as_00050207_3,

		se_as_00050208_1,
		se_as_00050208_2,
		se_as_00050208_3,

		se_as_00050209_1,
		se_as_00050209_2,

		se_as_00050210_1,
		se_as_00050210_2,

		se_as_00050211_1,
		se_as_00050211_2,

		se_as_00050212_1,
		se_as_00050212_2,

		se_as_00050213_1,
		se_as_00050213_2,

		se_as_00050214_1,
		se_as_00050214_2,
		se_as_00050214_3,
		se_as_00050214_4,

		se_as_00050215_1,
		se_as_00050215_2,
		se_as_00050215_3,
		se_as_00050215_4,
		se_as_00050215_5,

		se_as_00050216_1,
		se_as_00050216_2,
		se_as_00050216_3,

		se_as_00050217_1,
		se_as_00050217_2,
		se_as_00050217_3,

		se_as_00060204_1,
		se_as_00060204_2,

		se_as_00060205_1,
		se_as_00060205_2,

		se_as_00060206_1,
		se_as_00060206_2,
		se_as_00060206_3,
		se_as_00060206_4,

		se_as_00060207_1,
		se_as_00060207_2,
		se_as_00060207_3,
		se_as_00060207_4,

		se_as_00060208_1,
		se_as_00060208_2,
		se_as_00060208_3,
		se_as_00060208_4,

		se_as_00060209_1,
		se_as_00060209_2,
		se_as_00060209_3,

		se_as_00060210_1,
		se_as_00060210_2,
		se_as_00060210_3,

		se_as_00060211_1,
		se_as_00060211_2,
		se_as_00060211_3,
		se_as_00060211_4,

		se_as_00060212_1,
		se_as_00060212_2,

		se_as_00060213_1,
		se_as_00060213_2,

		se_as_00060214_1,
		se_as_00060214_2,

		se_as_00060215_1,
		se_as_00060215_2,

		se_as_00060216_1,
		se_as_00060216_2,
		se_as_00060216_3,

		se_as_00060218_1,
		se_as_00060218_2,
		se_as_00060218_3,

		se_as_00060219_1,
		se_as_00060219_2,

		charagacha_dive,
		charagacha_fall,
		charagacha_ring,
		charagacha_land,
		charagacha_lowrare,
		charagacha_highrare,
		bukigacha_ball,
		bukigacha_insert,
		bukigacha_shake,
		bukigacha_open,
		bukigacha_lowrare,
		bukigacha_highrare,
		weapongacha,
		se_as_v_00000000,
		se_as_v_00000001,
		se_as_v_00000002,
		se_as_v_00000003,
		se_as_v_00000004,
		se_as_v_00000005,
		se_as_v_00000006,
		se_as_v_00000007,
		se_as_v_00000008,
		result_slide_card,
		result_star,
		fukidashi,
		text,
		count,
		get1,
		get2,
		HoshiTanukiDeath,

		wep_enhance,
		wep_evolv,

		se_cutscene_0000,
		se_cutscene_9999,
		foot,

		soul_open,
		recover,

		gold,
		gold_drop,
		lune_get,
		pichon,
		wall_close,
		wall_open,
		enemy_appear,
		weapongacha_five,
		weapongacha_ten,

		spo_001, // ソーシャルボタン押下
		spo_002, // ソーシャルボタンでのボス戦用切り替えボタン押下
		spo_003, // プレイヤーステータス表示
		spo_004, // コンボ表示
		spo_005, // コンボ拡大
		spo_006, // リブレイP拡大
		spo_007, // リブレイポイントバフ終了
		spo_008, // サブマスターのオメガゲージMAX

		daily_bonus, // デイリーボーナスのボタン演出

		//AreaUi 砂時計
		Hourglass_count01, //砂時計カウント01 1秒
		Hourglass_count02, //砂時計カウント02 2秒
		Hourglass_count03, //砂時計カウント03 3秒
		Hourglass, //砂時計出現

		// スタン耐性
		shield, // 追加、耐性break、タワーブロック

		//stan耐性break
		shield_break,

		// タワームービー開始時
		se_cutscene_1000, // プロローグ
		se_cutscene_1001, // 前編終了

		charagacha11_pass, //バトンが通過したときに発生します。
		charagacha11_ring, //ガチャカプセル内で6つのリングが一瞬発光する際に発生します。
		ElementSwitchFire, //火属性のスイッチを押したときに発生します。
		ElementSwitchThunder, //雷属性のスイッチを押したときに発生します。
		ElementSwitchWater, //水属性のスイッチを押したときに発生します。
		MonitoringCameraSpawn, //監視カメラ生成時に発生します。
		second_awake, // 二次元覚醒時に多用してSE。

		se_cutscene_1002,
		se_cutscene_1003,
		se_cutscene_1004,
		se_cutscene_1005,
		se_cutscene_1006,
		se_cutscene_1007,
		se_cutscene_1008,
		se_cutscene_1009,
		se_cutscene_1010,
		se_cutscene_1011,
		se_cutscene_1012,
		se_cutscene_1013,
		se_cutscene_1014,


		enchant_speedUp,
		enchant_speedDown,
		classRoomDoor,
		kokubankeshi,
		fly,
		floor_switch_valid,
		fire_cannon_warp,
		explore_logo_monster,
		explore_logo_g_success,
		explore_logo_success,
		explore_logo_fail,
		ExploreCutMonster,
		ExploreCutSuccess,
		ExploreCutFail,
		recover_capsule,
		status_barrier,
		ExploreSE1,
		ExploreSE2,
		ExploreSE3,
		ExploreSE4,
		ExploreSE5,
		ExploreSE6,
		ExploreSE7,
		ExploreSE8,
		ExploreSE9,
		ExploreSE10,


		flagSwitch, // FlagSwitchのiris動作時

		FookShotHit,     // フックショットのヒットエフェクトを食らったとき用
		enterHotSprings, // 温泉に入った時
		sitInHotSprings, // 湯船に入った時
		standInHotSprings, // 湯船から上がった時

		glove_mental_upsage, // グラブメンタルとして
		just_guard, // ジャストガード発動時
		shield_lv_up, // スキルゲージレベルアップ時

		//超必S18d_01 パフェ特大スキル
		skill_ch_L_01,

		//徹底攻略モード
		tower_nextfloor,
		tower_complete,
		tower_finish,
		logo_TowerResult_AllClear,

		foot_s18d, // サンタ衣装足音

		skill_ch_mo4,
		ist_m08_pof, //レゾナンスポイント

		//魔王の挑戦状
		quiz_answer_correctly,
		quiz_answer_mistake,

		//pickupchallenge
		roulette_key,
		roulette_box,
		roulette_mns,
		roulette_trap,
		roulette_heal,

		jc_attack_se,

		//カーレース
		racing_start_count,
		racing_start_go,
		racing_lap_count,
		racing_lap_final,
		racing_goal,
		racing_best_record,

		//スピードアップ
		car_acc_on_default,
		car_acc_hi_default,

		//スリップ
		car_slide_on_default,
		doublesword_pursuit_success,
		dash_sound,

		// area scoring
		area_score_result_bonus,
		area_score_result_quest_score,

		//EXボード
		exboard_on,
		exboard_off,
		exboard_jinari,

		firewall_break,

		storage,

		wep_combine_start,
		wep_combine_end___unused,
		wep_combine_gauge,
		wep_combine_slot_open,
		wep_combine_full_slot,

		wep_skillchange_start,
		wep_skillchange_end___unused,
		wep_skillchange_slide,
		wep_skillchange_slide_in,
		wep_skillchange_slide_1,
		wep_skillchange_slide_2,

		// クエストロゴの判子押下
		stamp_push_default,
		stamp_push_ginya,

		dungeon_monster_appear,
		dungeon_pie_reduce,
		dungeon_result_treasure,
		dungeon_full_complete,
		dungeon_top_warning,
		dungeon_result_stamp,

		//魔女の呪い
		parfect_damaged,
		fat_damaged,
		sqrt_damaged,

		charagacha_mant,
		charagacha_foot,
		charagacha_kirakira,

		fire_hit_large,
		water_hit_large,
		thunder_hit_large,
		light_hit_large,
		dark_hit_large,

		se_cutscene_1015,
		se_cutscene_1016,
		se_cutscene_1017,
		se_cutscene_1018,
		se_cutscene_1019,
		se_cutscene_1020,
		sensor_switch_scan,
		sensor_switch_valid,
		sensor_switch_invalid,
		jump_warp,
		wep_combine_success,	// 値は src/ から不明
		wep_combine_great,	// 値は src/ から不明

	}

	/// <summary>
	/// LoadQuestSeBundles adds every name here, including "max", to the quest SE list. That list is
	/// then filtered by GetExclusionRegex, which the se_as_ entries match and "max" does not.
	/// </summary>
	public enum DirectActionSe {
		se_as_00070004_1,
		se_as_00030193_1,
		se_as_11002202_e,
		se_as_12001101_2,
		se_as_12009000_1,
		se_as_00050180_0,
		se_as_00010180_0,
		se_as_00020180_0,
		se_as_00030180_0,
		se_as_00030180_1,
		se_as_00050180_1,
		se_as_00050180_2,
		se_as_00050180_3,
		se_as_00060180_0,
		se_as_00070180_0,

		max,
	}

	#endregion

	#region Jingle
	/// <summary>
	/// ToString of an entry is loaded from Resources as "Sound/Jingle/&lt;name&gt;" by PlayJingle.
	/// </summary>
	public enum JINGLE {
		None = -1,
		Missionstart,
		Missioncomplete,
		Victory,
		Missionfaild,
		Continue,
		Build_done,
		Build_lvup,
		Rankup,
		dummy1,
		Areaclear,
		Challenge,
		Levelup,
		Levelup_love,
		dummy3,
		Bossbattle,

		Continue_alone,
		Result_itemget,

		Awake
	}
	#endregion

	#region Voice
	/// <summary>
	/// The numeric value plus one becomes the two-digit voice file number in GetAssetVoicePath, for
	/// example Win (4) maps to "05.wav". Inserting an entry renumbers the files of every later
	/// entry. GetAssetVoicePaths covers only the values below SelfIntro.
	/// </summary>
	public enum VoiceType {
		Skill = 0,		//!< スキル
		Start,			//!< 出撃
		Appear,			//!< 召喚
		Return,			//!< 帰還
		Win,			//!< 勝利
		Attack1,		//!< 攻撃 1
		Attack2,		//!< 攻撃 2
		Damage1,		//!< 被弾 1
		Damage2,		//!< 被弾 2
		Damage3,		//!< 被弾 3
		Die,			//!< 死亡
		Happy,
		Angry,
		Sad,
		Bath,
		Rest,
		Greet1,			//!< あいさつ 1
		Greet2,			//!< あいさつ 2
		Greet3,			//!< あいさつ 3
		Greet4,			//!< あいさつ 4(ショップ)
		Greet5,			//!< あいさつ 5(設定)
		Compose,		//!< 構図
		Join,			//!< 仲間に受け入れられたとき
		SelfIntro,		//!< 主人公自己紹介
		EventVoice,		//!< 時間制限付きイベント
		Skill2,			//!< スキル２
		Heal1,			//!< 回復 1
		Heal2,			//!< 回復 2
		DedicatedSkill,	//！< 超必殺スキルコンボが最大になった時に呼ばれる

		//!< ジョブチェンジ後ボイス
		Skill_Change,
		Attack1_Change,
		Attack2_Change,
		Damage1_Change,
		Damage2_Change,
		Damage3_Change,
		Bath_Change,
		Rest_Change,
		Appear_Change,
		Return_Change,
		Win_Change,
		Die_Change,
		Happy_Change,
		Angry_Change,
		Sad_Change,
		Greet1_Change,

		GreetVote,
		GreetBallot1,
		GreetBallot2,
		GreetBallot3,
		VoteVictory,

		BatonTouchActive,


		BerserkInvoke,
		RuneSaberBurst,

		Max,
	}

	/// <summary>
	/// GetAssetVoicePath maps these. In the shown switch, every value, and any unlisted one, yields
	/// the prologue path.
	/// </summary>
	public enum VoiceExtraType {
		OpeningPrologue = 0,
	}
	#endregion

	// BGM 再生リクエストパラメータ
	public struct BgmRequestParam {
		/// <summary>
		/// Copy of PlayBGM's arguments, kept so a load callback can replay the newest request. A
		/// negative volume means use the config BGM volume.
		/// </summary>
		public string bgmName;
		public bool isLoop;
		public Action onPlay;
		public bool isOneShot;
		public float volume;
	}

	/// <summary>
	/// Pushes the stored SE volume into NGUI at startup through ChangeSEVolume, so UI sounds match
	/// the config before any slider is touched.
	/// </summary>
	private void Start() {
		ChangeSEVolume( Singleton<GlobalDataManager>.I.m_Config.volumeSe );
	}

	private void Update() {
		// Resets the per-frame SE counts that the private PlaySE uses to limit how often the same
		// name plays within one frame.
		m_PlaySE.Clear();

		// 単発再生の BGM が終わったら元の BGM に戻す
		if ( m_isOneShotBgm && !m_AudioSourceBGM.isPlaying ) {
			// A one-shot BGM was started with loop off, so isPlaying turns false when it ends.
			// ResumeBGM then requests m_LastBgm again with a non-one-shot call, which also clears
			// m_isOneShotBgm.
			ResumeBGM();
		}
	}

	/// <summary>
	/// BGM名から BGM を取得する。該当しなければ BGM.None
	/// </summary>
	public BGM GetBGMIndex( string bgmName ) {
		// Enum.Parse is case-sensitive and also accepts numeric strings, so "3" yields Area and
		// "title" yields None. A null or unknown name throws, and the catch returns None instead.
		try {
			return ( BGM ) Enum.Parse( typeof( BGM ), bgmName );
		} catch ( Exception ) {
			return BGM.None;
		}
	}

	/// <summary>
	/// SourceにAudioClipを再生リクエスト
	/// </summary>
	/// <param name="bgmName">リソース名</param>
	///
	public void Play( string bgmName, bool isLoop = true, Action onPlay = null, bool isOneShot = false ) {
		// The name must parse as a BGM entry. Any parse failure is swallowed and nothing plays or
		// stops. Use PlayWithoutCheck for names outside the enum.
		try {
			BGM bgmma = ( BGM ) Enum.Parse( typeof( BGM ), bgmName );
			Play( bgmma, isLoop, onPlay, isOneShot );
		} catch ( Exception ) {
		}
	}

	/// <summary>
	/// SourceにAudioClipを再生リクエスト
	/// </summary>
	/// <param name="index">リソース名</param>
	/// <param name="volume">BGM再生ボリューム。0.0f ～ 1.0f（負の値の場合は設定値を使う）</param>
	///
	public void Play( BGM index, bool isLoop = true, Action onPlay = null, bool isOneShot = false, float volume = -1 ) {
		// The fade was started by name in StopBGM, so only a string-named StopCoroutine stops it.
		// Without this step a running fade would keep lowering the new track's volume.
		StopCoroutine( "FadeOutBGM" );

		// None means stop. m_LastBgm becomes "None", so a later ResumeBGM or PopBgm parses it back
		// to BGM.None and stops again. onPlay still runs so callers waiting on it continue.
		if ( index == BGM.None ) {
			m_PrevBgm = m_LastBgm;
			m_LastBgm = "None";
			StopBGM( 0 );
			if ( onPlay != null )
				onPlay.Invoke();
			return;
		}

		// The enum name is the asset name, for example BGM.Town becomes "Town" and loads
		// "Sound/BGM/Town.wav".
		string bgmName = index.ToString();
		PlayBGM( bgmName, isLoop, onPlay, isOneShot, volume );
	}

	/// <summary>
	/// SourceにAudioClipを再生リクエスト
	/// </summary>
	/// <param name="bgmName">リソース名</param>
	///
	public void PlayWithoutCheck( string bgmName, bool isLoop = true, Action onPlay = null, bool isOneShot = false ) {
		// Same entry as Play(BGM) but without enum parsing, so any asset name under Sound/BGM can
		// be played. A null or empty name stops the music and calls onPlay, but unlike
		// Play(BGM.None) it leaves m_LastBgm unchanged.
		StopCoroutine( "FadeOutBGM" );

		if ( string.IsNullOrEmpty( bgmName ) ) {
			StopBGM( 0 );
			if ( onPlay != null )
				onPlay.Invoke();
			return;
		}

		PlayBGM( bgmName, isLoop, onPlay, isOneShot );
	}

	/// <summary>
	/// Produces the path that PlayBGM loads and that its play callback compares against, for
	/// example "Sound/BGM/Town.wav".
	/// </summary>
	public static string GetAssetPathBGM( BGM index ) {
		return string.Format( "Sound/BGM/{0}.wav", index );
	}

	public static string GetAssetPathBGM( string fileName ) {
		return string.Format( "Sound/BGM/{0}.wav", fileName );
	}

	/// <summary>
	/// ひとつ前のBGMを再生する
	/// </summary>
	public void ResumeBGM() {

		// Replays the last non-one-shot request with its saved loop flag and callback. Because it
		// goes through Play(string), a name outside the BGM enum is silently ignored here.
		if ( !string.IsNullOrEmpty( m_LastBgm )) {
			Play( m_LastBgm, m_LastBgmLoop, m_LastBgmOnAction, false );
		}
	}

	/// <summary>
	/// SourceにAudioClipを再生リクエスト
	/// </summary>
	/// <param name="index">リソース名</param>
	public void Play( JINGLE index, bool isLoop = false ) {
		// The enum name becomes the Resources path "Sound/Jingle/<name>" inside PlayJingle.
		string name = index.ToString();
		PlayJingle( name, isLoop );
	}

	/// <summary>
	/// SourceにAudioClipを再生リクエスト
	/// </summary>
	/// <param name="index">リソース名</param>
	public bool Play( SE index, bool isLoop = false, float octa = 0f ) {

		// Routes through the public string PlaySE with the config SE volume, non-split lookup and
		// no overlap allowance.
		string name = index.ToString();
		PlaySE( name, isLoop, octa );

		// The result is always false whatever happened, so the return value carries no
		// information.
		return false;
	}

	public bool PlaySplitSE( DirectActionSe se, bool isLoop = false, float octa = 0f, bool forceSE = false, bool isJingle = false ) {

		// The enum name is used directly as the SE asset name.
		return PlaySplitSE( se.ToString(), isLoop, octa, forceSE, isJingle );
	}

	public bool PlaySplitSE( string seName, bool isLoop = false, float octa = 0f, bool forceSE = false, bool isJingle = false, float vol = -1 ) {

		// A negative vol means use the config SE volume. Zero or more overrides it, and zero makes
		// the private PlaySE return before playing.
		float vol2 = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		if ( vol >= 0) {
			vol2 = vol;
		}

		// The name is treated as a split SE, fetched from its own asset first, when
		// GlobalDataManager is valid and the name is already cached or matches GetExclusionRegex.
		// For example "se_as_00010204_1" matches, while "decide" does not unless cached.
		var canCachedSplitSe = Singleton<GlobalDataManager>.IsValid() &&
			( cachedAudioClips.ContainsKey( seName ) || GetExclusionRegex.IsMatch( seName ) );
		// Only "cancel" and "decide" count as local, which makes GetSeAudioClip load them from
		// Resources instead of bundles. The overlap limit passed is 0, so each name plays at most
		// once per frame.
		PlaySE( seName, vol2, ( seName == "cancel" ) || ( seName == "decide" ), isLoop, octa, 0, forceSE, isJingle, canCachedSplitSe );

		return false;
	}

	public bool PlaySplitSEAsVoice( string seName, bool isLoop = false, float octa = 0f, bool forceSE = false, bool isJingle = false ) {

		// Same as PlaySplitSE but scaled by the voice volume, so a muted voice setting silences
		// these SEs through the volume check in the private PlaySE.
		return PlaySplitSE( seName, isLoop, octa, forceSE, isJingle, Singleton<GlobalDataManager>.I.m_Config.volumeVoice );
	}


	/// <param name="playOneShot">false なら SE 用 AudioSource のクリップとして再生する（重ねずに差し替える）</param>
	/// <param name="fadeTime">SE 用 AudioSource の音量をこの秒数でフェードインする</param>
	/// <param name="dontCut">ループ中の SE を止めない</param>
	public bool PlaySE( string seName, bool isLoop = false, float octa = 0f, bool forceSE = false, bool isJingle = false, bool playOneShot = true, float fadeTime = 0f, bool dontCut = false ) {

		// Uses the config SE volume and never the split-SE lookup. playOneShot, fadeTime and
		// dontCut pass straight through to the private PlaySE.
		float vol2 = Singleton<GlobalDataManager>.I.m_Config.volumeSe;

		// Always returns false, like the other public SE entry points.
		PlaySE( seName, vol2, ( seName == "cancel" ) || ( seName == "decide" ), isLoop, octa, 0, forceSE, isJingle, false, playOneShot, fadeTime, dontCut );

		return false;
	}

	/// <summary>
	/// リソースが指定したジングルか
	/// </summary>
	/// <param name="name">リソース名</param>
	public bool IsPlayingJingle( string name ) {
		// Needs a live jingle source that is playing a clip whose name equals the given name. Any
		// missing piece yields false.
		if ( m_AudioSourceJingle == null ) {
			return false;
		}
		if ( m_AudioSourceJingle.isPlaying == false ) {
			return false;
		}
		if ( m_AudioSourceJingle.clip == null ) {
			return false;
		}
		// Compares against AudioClip.name, which is the asset's file name without directory or
		// extension, so pass "Victory" rather than a path.
		if ( m_AudioSourceJingle.clip.name != name) {
			return false;
		}

		return true;
	}

	public void StopJingle() {
		m_AudioSourceJingle.Stop();
	}

	public void StopSELoop() {
		
		// The loop flag is also cleared, so the next PlaySE does not take the stop-the-loop branch
		// again for this source.
		m_AudioSourceSE.Stop();
		m_AudioSourceSE.loop = false;
	}

	/// <summary>
	/// BGMを停止する
	/// </summary>
	/// <param name="time">フェードアウト時間</param>
	public void StopBGM( float time = 0 ) {
		// Cleared first so Update does not resume the previous track after an explicit stop.
		m_isOneShotBgm = false;

		if ( time <= 0 ) {
			if ( m_AudioSourceBGM != null ) {
				m_AudioSourceBGM.Stop();
			}
		}
		else {
			// Started by name so Play and PlayWithoutCheck can stop it with
			// StopCoroutine("FadeOutBGM"). The fade only lowers volume; the source keeps its clip.
			StartCoroutine( "FadeOutBGM", time );
		}
	}

	private IEnumerator FadeInSE(float duration) {

		float currentTime = 0;
		// The starting volume is taken as the target. The loop ramps from 0 up toward it, and the
		// final line restores it exactly. It fades the whole SE source, including other one-shots
		// playing on it.
		float lastVol = m_AudioSourceSE.volume;

		while(duration > currentTime){
			// Example: with lastVol 1 and duration 0.5, the volume after 0.25 s of frames is 1 ×
			// (0.25 / 0.5) = 0.5.
			m_AudioSourceSE.volume = Mathf.Clamp01( lastVol * (currentTime / duration) );
			currentTime += Time.deltaTime;
			yield return null;
		}
		// Guarantees the exact original volume once the loop ends, since the last loop step stops
		// short of duration.
		m_AudioSourceSE.volume = lastVol;
	}

	private IEnumerator FadeOutBGM(float duration) {

		float currentTime = 0;
		float waitTime = 0.02f;

		// Each step advances currentTime by Time.fixedDeltaTime and then waits 0.02 s. The volume
		// is scaled by the fraction of time left.
		float firstVol = m_AudioSourceBGM.volume;

		while(duration > currentTime){
			currentTime += Time.fixedDeltaTime;
			// Example: with firstVol 0.5 and duration 1, at currentTime 0.5 the volume is 0.5 ×
			// 0.5 = 0.25. Past the duration the factor is negative and Clamp01 holds it at 0.
			m_AudioSourceBGM.volume = Mathf.Clamp01( firstVol * ((duration - currentTime) / duration));
			yield return new WaitForSeconds(waitTime);
		}
	}

	/// <summary>
	/// 追加でロードされるアクションファイルから再生すべき SE のアセットパス名の配列を生成する
	/// </summary>
	/// <param name="actName">対象のアクションファイル名</param>
	/// <param name="o_seFileNameList">再生すべき SE 名称を格納する配列</param>
	public void GetActionSe( string actName, List<string> o_seFileNameList ) {

		// A null or empty action name leaves the caller's list untouched. Otherwise matching paths
		// are appended without clearing the list first.
		if ( string.IsNullOrEmpty( actName ) ) return;

		List<string> tempSeFileNameList = new List<string>();

		ActionObjectTable aot = Singleton<CharacterManager>.I.LoadAction( actName ) as ActionObjectTable;
		if ( null != aot ) {
			aot.GetSeNameList( tempSeFileNameList );

			int seLen_A = tempSeFileNameList.Count;
			for ( int z = 0; z < seLen_A; z++ ) {

				// Only names matching GetExclusionRegex become asset paths. All other SE names of
				// the action are skipped.
				if ( GetExclusionRegex.IsMatch( tempSeFileNameList[ z ] ) ) {
					o_seFileNameList.Add( AssetModel.Sound.GetAssetPath( tempSeFileNameList[ z ] ) );
				}
			}
		}
	}

	/// <summary>
	/// クエスト中に呼ばれるサウンドロード
	/// </summary>
	public IEnumerator LoadQuestSeBundles( QuestGenerateModel.Param quest, List<UnitModel.Param> units ) {

		// Gathers SE names from many quest sources into one list and converts the matching ones to
		// asset paths. Paths in sePathNameList are downloaded. Paths also in seCachePathList are
		// preloaded after the download. Names are not deduplicated here.
		List<string> seNameList = new List<string>(128);
		List<string> sePathNameList = new List<string>(128);
		List<string> seCachePathList = new List<string>(128);

		int count = 0;

		// 攻撃側で使用する SE
		AttackTable.GetSeNameList( quest, seNameList );
		// スキルで使用する SE
		count = quest.actionSkills.Count;
		for ( int z = 0; z < count; z++ ) {
			quest.actionSkills[ z ].GetTouchSeNameList( seNameList );

			if ( quest.actionSkills[ z ].GetConditionSE() != null ) {
				seNameList.Add( quest.actionSkills[ z ].GetConditionSE() );
			}
		}

		// Every DirectActionSe name is added regardless of the quest. The regex filter below drops
		// those that do not match, such as "max".
		foreach ( var directSe in Enum.GetNames( typeof( DirectActionSe ) ) ) {
			seNameList.Add( directSe );
		}

		// アクション側の SE

		if ( CharacterManager.IsValid() ) {
			List<string> actNames = Singleton<CharacterManager>.I.GetDefaultAction();
			foreach ( string name in actNames ) {
				ActionObjectTable aot = Singleton<CharacterManager>.I.LoadAction( name ) as ActionObjectTable;
				if ( null != aot ) {
					aot.GetSeNameList( seNameList );
				}
			}
		}

		// ユニットの SE
		UnitModel.GetSeNameList( units, seNameList );

		// 敵の SE
		Monster.GetSeNameList( quest, seNameList );

		// First batch of names: matches go to both the download list and the preload list.
		count = seNameList.Count;
		for ( int z = 0; z < count; z++ ) {
			if ( GetExclusionRegex.IsMatch( seNameList[ z ] ) ) {
				string path = AssetModel.Sound.GetAssetPath( seNameList[ z ] );
				sePathNameList.Add( path );
				seCachePathList.Add( path );
			}
		}

		// The name list is reused for the second batch, so first-batch names are not converted
		// twice.
		seNameList.Clear();
		if ( CharacterManager.IsValid() ) {
			count = EffectManager.preloadActions.Length;
			for ( int z = 0; z < count; z++ ) {

				ActionObjectTable action = Singleton<CharacterManager>.I.LoadAction( EffectManager.preloadActions[ z ] ) as ActionObjectTable;
				if ( action != null ) {
					action.GetSeNameList( seNameList );
				}
			}

			// 飛び道具系の音声
			foreach ( int proWepId in Enum.GetValues( typeof( Refer.BulletType ) ) ) {

				// Enum.GetValues returns values sorted by value, so breaking at Max skips Max and
				// any value above it.
				if ( proWepId == ( int ) Refer.BulletType.Max ) {
					break;
				}

				GlobalDataManager.ProjectileWeapon weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( proWepId );
				if ( null != weapon ) {
					weapon.GetSeNameList( seNameList );
				}
			}

			// Second batch, from preload actions and projectile weapons: matches are downloaded
			// but not added to the preload list.
			count = seNameList.Count;
			for ( int z = 0; z < count; z++ ) {
				if ( GetExclusionRegex.IsMatch( seNameList[ z ] ) ) {
					sePathNameList.Add( AssetModel.Sound.GetAssetPath( seNameList[ z ] ) );
				}
			}
		}

		// ステージオブジェクトの SE

		int stageCount = quest.stageDatas.Count;
		for ( int z = 0; z < stageCount; z++ ) {
			int objCount = quest.stageDatas[ z ].stageObjects.Count;
			for ( int i = 0; i < objCount; i++ ) {
				QuestGenerateModel.Stage.PlacementObject tmp = quest.stageDatas[ z ].stageObjects[ i ];
				if ( tmp == null ) continue;
				if ( string.IsNullOrEmpty( tmp.variable ) ) continue;

				// Stage objects whose variable ends in "_voice" are loaded without the regex check
				// and go to both lists. Null objects and empty variables are skipped.
				if ( tmp.variable.EndsWith( "_voice" ) ) {
					string path = AssetModel.Sound.GetAssetPath( tmp.variable );
					sePathNameList.Add( path );
					seCachePathList.Add( path );
				}
			}
		}

		// バディスキル共鳴SE
		if ( CoopManager.IsValid() && Singleton<CoopManager>.I.HasCoopResonance() ) {
			// Coop resonance SE names are added only when CoopManager exists and reports a
			// resonance. They go to both lists unfiltered.
			foreach ( var item in Singleton<CoopManager>.I.GetCoopResonanceSEList() ) {
				string path = AssetModel.Sound.GetAssetPath( item );
				sePathNameList.Add( path );
				seCachePathList.Add( path );
			}
		}

		#region サポートスキルSEロード
		// Support skill SE names for the given units are added to both lists without filtering.
		List<string> saSeNames = SpecialAction.GetAllSeName( units );
		for ( int i = 0; i < saSeNames.Count; i++ ) {
			string path = AssetModel.Sound.GetAssetPath( saSeNames[i] );
			sePathNameList.Add( path );
			seCachePathList.Add( path );
		}
		#endregion


		// Without a ResourceManager, all the collecting above is discarded and nothing is
		// downloaded.
		if ( !ResourceManager.IsValid() ) yield break;

		string[] seNameArray = sePathNameList.ToArray();
		// The preload array comes first and the download array second, matching the parameter
		// order of _AdditiveLoadQuestSeBundle. There is no completion callback because the caller
		// waits on this coroutine.
		yield return StartCoroutine( _AdditiveLoadQuestSeBundle( seCachePathList.ToArray(), seNameArray, null ) );
	}

	/// <summary>
	/// 指定した名前が特別なサウンドのファイル名と合致しているかどうかを返します
	/// </summary>
	/// <param name="name">サウンドのファイル名</param>
	/// <returns>合致していれば true、そうでなければ false</returns>
	public bool IsMatchExclusionRegex( string name ) {

		// Same test that decides, in this class, which SE names get their own bundle path and
		// which are looked up as split SEs.
		return GetExclusionRegex.IsMatch( name );
	}

	public Regex GetExclusionRegex {
		get {
			return regex;
		}
	}

	/// <summary>
	/// Alternatives matched: a name starting with "se_as_" and three digits; a whole name of one
	/// uppercase letter, an underscore and two digits; a whole name of "nabi_" and one lowercase
	/// letter; a name starting with "navi_"; a name ending in a digit and "_voice"; and a name
	/// starting with "dl_".
	/// </summary>
	public const string SE_BUNDLE_EXCLUSION_REGEX = @"\Ase_as_\d{3}|\A[A-Z]{1}_\d{2}\z|\Anabi_[a-z]{1}\z|\Anavi_|\d{1}_voice\z|\Adl_";
	/// <summary>
	/// Built once per manager and shared by every IsMatch call through GetExclusionRegex.
	/// </summary>
	private Regex regex = new System.Text.RegularExpressions.Regex( SE_BUNDLE_EXCLUSION_REGEX );	// 特別なサウンドのファイル名を検知するための正規表現

	/// <summary>
	/// クエスト中にロードした SE のパス一覧
	/// </summary>
	private List<string> m_QuestLoadSeNameList = new List<string>( 256 );

	/// <summary>
	/// クエスト中にロードした BGM のパス一覧
	/// </summary>
	private List<string> m_QuestLoadBgmNameList = new List<string>( 24 );


	/// <summary>
	/// クエスト中に呼ばれる追加ロード
	/// </summary>
	public void AdditiveLoadQuestSeBundle( string[] pathList, string[] seNameList, Action onComplete ) {
		// Fire-and-forget wrapper. Callers learn of completion only through onComplete.
		StartCoroutine( _AdditiveLoadQuestSeBundle( pathList, seNameList, onComplete ) );
	}

	private IEnumerator _AdditiveLoadQuestSeBundle( string[] pathList, string[] seNameList, Action onComplete ) {

		var gdm = Singleton<GlobalDataManager>.I;
		// Parallelism defaults to 10 and load errors are not ignored, unless player info is
		// available to override both.
		bool isValidGdm = ( gdm != null ) && ( gdm.m_Player != null ) && ( gdm.m_Player.info != null );
		bool ignoreLoadError = false;
		int parallelNum = 10;
		if ( isValidGdm ) {
			// LoadSeParalleNum sets how many downloads ResourceManager runs at once.
			// IsIgnoreLoadSeError is passed through as its error-tolerance flag.
			parallelNum = gdm.m_Player.info.LoadSeParalleNum;
			ignoreLoadError = gdm.m_Player.info.IsIgnoreLoadSeError;
		}

		// サウンドのバンドルをダウンロード
		yield return StartCoroutine( Singleton<ResourceManager>.I.DownloadBundles( seNameList, this, parallelNum, ignoreLoadError) );

		// DL後、プリロード
		Singleton<ResourceManager>.I.PreloadBundleAsync( pathList, this );

		// Paths are recorded after the download so CleanUpQuestSeBundles unloads them later, and
		// Contains keeps each path once across repeated loads. The preload call above is not
		// yielded on, so onComplete can run before it finishes.
		foreach ( string name in seNameList ) {
			if ( m_QuestLoadSeNameList.Contains( name ) == false ) m_QuestLoadSeNameList.Add( name );
		}

		// Util.SafeInvoke is used so a null onComplete, as passed by LoadQuestSeBundles, does
		// nothing.
		Util.SafeInvoke( onComplete );
	}

	/// <summary>
	/// SE のバンドルをロードする
	/// </summary>
	public IEnumerator LoadSeBundles( List<string> seNameList ) {

		// Downloads and records the given asset paths with the same parallelism and error settings
		// as the quest loader, but without preloading.
		if ( !ResourceManager.IsValid() ) yield break;

		string[] seNameArray = seNameList.ToArray();
		var gdm = Singleton<GlobalDataManager>.I;
		bool isValidGdm = ( gdm != null ) && ( gdm.m_Player != null ) && ( gdm.m_Player.info != null );
		bool ignoreLoadError = false;
		int parallelNum = 10;
		if ( isValidGdm ) {
			parallelNum = gdm.m_Player.info.LoadSeParalleNum;
			ignoreLoadError = gdm.m_Player.info.IsIgnoreLoadSeError;
		}
		yield return StartCoroutine( Singleton<ResourceManager>.I.DownloadBundles( seNameArray, this, parallelNum, ignoreLoadError) );

		// Recorded with duplicate suppression so UnloadImmediate releases them together with the
		// quest SEs.
		foreach ( string name in seNameList ) {
			if ( m_QuestLoadSeNameList.Contains( name ) == false ) m_QuestLoadSeNameList.Add( name );
		}
	}

	/// <summary>
	/// 切り出しSEをキャッシュに格納する
	/// </summary>
	/// <param name="seNameList">切り出しSE名のリスト</param>
	public void CacheSplitSeAudioClip( List<string> seNameList ) {

		// Empty names are skipped and names already cached are kept as they are. New names are
		// fetched as non-local split SEs, so they come from their own asset first and fall back to
		// the union bundle.
		for ( int i = 0, len = seNameList.Count; i < len; ++i ) {
			if ( string.IsNullOrEmpty( seNameList[ i ] ) ) continue;

			if ( !cachedAudioClips.ContainsKey( seNameList[ i ] ) ) {
				// The result is cached even when null. PlaySE then reuses the null instead of
				// retrying until ClearAudioCache runs.
				cachedAudioClips.Add( seNameList[ i ], GetSeAudioClip( seNameList[ i ], false, true ) );
			}
		}
	}

	/// <summary>
	/// サウンド解放
	/// </summary>
	private void CleanUpQuestSeBundles() {
		// Does nothing when no quest SEs were recorded.
		if ( m_QuestLoadSeNameList != null && m_QuestLoadSeNameList.Count > 0 ) {
			// A new list is handed to Unload, so clearing the field afterwards does not change
			// what ResourceManager received.
			Singleton<ResourceManager>.I.Unload( new List<string>(m_QuestLoadSeNameList), this );
			m_QuestLoadSeNameList.Clear();
		}
	}

	#region BGM のロードとアンロード
	/// <summary>
	/// クエスト中に呼ばれるBGMロード
	/// </summary>
	/// <returns></returns>
	public IEnumerator LoadQuestBgmBundles( QuestGenerateModel.Param quest ) {

		// Collects BGM names from the attack table and skill touches, converts them to BGM asset
		// paths and downloads them with parallelism 5 and load errors not ignored.
		if ( !ResourceManager.IsValid() ) yield break;

		List<string> bgmNameList = new List<string>( 24 );

		AttackTable.GetBgmNameList( quest, bgmNameList );

		int count = quest.actionSkills.Count;
		for ( int i = 0; i < count; i++ ) {
			quest.actionSkills[ i ].GetTouchBgmNameList( bgmNameList );
		}

		int len = bgmNameList.Count;
		for ( int i = 0; i < len; ++i ) {
			string path = AssetModel.Sound.GetBGMAssetPath( bgmNameList[ i ] );
			// Appended to the field without clearing it first. Each call downloads the whole
			// accumulated list until CleanUpQuestBgmBundles empties it.
			m_QuestLoadBgmNameList.Add( path );
		}

		yield return StartCoroutine( Singleton<ResourceManager>.I.DownloadBundles( m_QuestLoadBgmNameList.ToArray(), this, 5, false ) );
	}

	/// <summary>
	/// BGM解放
	/// </summary>
	private void CleanUpQuestBgmBundles() {
		// Releases every BGM path recorded by LoadQuestBgmBundles and empties the list so a second
		// call does nothing.
		if ( m_QuestLoadBgmNameList.Count > 0 ) {
			Singleton<ResourceManager>.I.Unload( new List<string>( m_QuestLoadBgmNameList ), this );
			m_QuestLoadBgmNameList.Clear();
		}
	}
	#endregion

	/// <summary>
	/// 現在再生中の BGM のアセットパス
	/// </summary>
	private string currentBGMFile = string.Empty;

	/// <summary>
	/// The shared BGM path for Play, PlayWithoutCheck and the re-request made from a load callback.
	/// It stores the request, updates resume state, then loads and plays the clip.
	/// </summary>
	private void PlayBGM( string bgmName, bool isLoop, Action onPlay = null, bool isOneShot = false, float volume = -1 ) {
		// Stored before anything else, even when the BGM source is missing, so a load in flight
		// sees this call as the newest request.
		LastBgmRequest = new BgmRequestParam {
			bgmName = bgmName,
			isLoop = isLoop,
			onPlay = onPlay,
			isOneShot = isOneShot,
			volume = volume
		};

		if ( null == m_AudioSourceBGM ) {
			return;
		}

		// Same track already assigned and no one-shot involved: restart it if stopped and reapply
		// the volume. This undoes a finished FadeOutBGM. onPlay is not called on this path and
		// m_LastBgm is not touched.
		if ( m_CurrentBgm == bgmName && !isOneShot && !m_isOneShotBgm) {
			if ( m_AudioSourceBGM.isPlaying == false ) {
				m_AudioSourceBGM.Play();
			}

			if ( volume >= 0f ) {
				m_AudioSourceBGM.volume = volume;
			}
			else {
				m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
			}

			return;
		}

		// A one-shot never loops, because Update waits for it to stop, and it leaves m_LastBgm
		// alone so ResumeBGM returns to the track that was playing before.
		if ( isOneShot ) {
			isLoop = false;
			m_isOneShotBgm = true;
		} else {
			// m_PrevBgm changes only when the name really changes, so repeating the same request
			// keeps the older previous name.
			if ( m_LastBgm != bgmName ) {
				m_PrevBgm = m_LastBgm;
				m_LastBgm = bgmName;
			}

			m_LastBgmLoop = isLoop;
			m_LastBgmOnAction = onPlay;
			m_isOneShotBgm = false;
		}

		// Applies a loaded clip. It is shared by the synchronous Title path and the async
		// callback.
		Action<string, AudioClip> play = ( path, source ) => {

			// Outside one-shot mode, a clip whose path differs from this request's BGM path is
			// ignored.
			if ( !m_isOneShotBgm && GetAssetPathBGM(bgmName).Equals( path ) == false ) {
				return;
			}

			// The old clip is unloaded only when a different clip replaces it. Unloading the same
			// clip would free the one about to play. The old bundle is released through
			// currentBGMFile before that field is overwritten.
			if ( m_AudioSourceBGM.clip != null && m_AudioSourceBGM.clip != source ) {

				// 実体が指し合ってるのを明示的に剥がす (同じは参照を外しても使わないので同じ場合はやらない)
				Resources.UnloadAsset( m_AudioSourceBGM.clip );
				m_AudioSourceBGM.clip = null;
				Singleton<ResourceManager>.I.Unload( currentBGMFile, this );
			}

			// Recorded before the null check, so the next swap releases this path even if no clip
			// was assigned.
			currentBGMFile = path;

			// A null clip leaves the source without a clip and m_CurrentBgm unchanged.
			if ( source == null ) {
				return;
			}

			// m_CurrentBgm changes only here, once a real clip is about to play.
			m_CurrentBgm = bgmName;
			// Keeps the BGM source parented under the manager's transform.
			m_AudioSourceBGM.transform.parent = transform;

			m_AudioSourceBGM.clip = source;

			if ( volume >= 0f ) {
				m_AudioSourceBGM.volume = volume;
			}
			else {
				m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
			}

			m_AudioSourceBGM.loop = isLoop;
			m_AudioSourceBGM.priority = 0;
			m_AudioSourceBGM.Play();

			if ( onPlay != null ) {
				onPlay.Invoke();
			}
		};

		// タイトルのBGMの場合
		if ( bgmName == "Title" ) {
			// Title is loaded synchronously from Resources, bypassing ResourceManager and the
			// stale-request check below.
			string path = GetAssetPathBGM( bgmName );
			AudioClip source = Resources.Load( "Sound/BGM/" + bgmName ) as AudioClip;
			play( path, source );
		}
		else {
			string path = GetAssetPathBGM( bgmName );
			// The callback runs when the asset is ready. The trailing flags are passed to
			// ResourceManager's LoadAsync as they stand.
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( path, this, ( asset => {
				// A failed load plays nothing and leaves LastBgmRequest set.
				if ( asset.asset == null ) {
					return;
				}

				// ロード中に別の BGM がリクエストされていたら、最新のリクエストで再生し直す
				if ( LastBgmRequest == null ) {
					// Another load already played and reset the request, so this delivery is
					// dropped.
					return;
				} else if ( LastBgmRequest.Value.bgmName != bgmName ) {
					// Example: A is requested, then B before A loads. A's callback sees B as
					// newest and issues PlayBGM(B) again. Whichever B delivery arrives first
					// clears the request and plays B, and the other finds null and returns.
					var latestRequest = LastBgmRequest.Value;
					PlayBGM( latestRequest.bgmName, latestRequest.isLoop, latestRequest.onPlay, latestRequest.isOneShot, latestRequest.volume );
					return;
				}

				// Reset before playing so any later delivery for the same request is dropped by
				// the null check above.
				LastBgmRequest = null;

				var clip = asset.asset as AudioClip;
				play( path, clip );
			} ), true, false, true, false ) );
		}
	}

	#region Temporary

	/// <summary>
	/// 再生中か
	/// </summary>
	public bool IsPlayingBGM() {
		// False when the source or its clip is missing, even if Unity would report the source as
		// idle anyway.
		if ( null == m_AudioSourceBGM ) {
			return false;
		}
		if ( null == m_AudioSourceBGM.clip ) {
			return false;
		}
		return m_AudioSourceBGM.isPlaying;
	}

	/// <summary>
	/// Updates both the stored config and the live BGM source, so the change is heard immediately
	/// and survives later PlayBGM calls, which reread the config.
	/// </summary>
	public void ChangeBGMVolume( float volume ) {
		// ボリューム設定値を保持する
		Singleton<GlobalDataManager>.I.m_Config.volumeBgm = volume;

		if ( m_AudioSourceBGM != null ) {
			m_AudioSourceBGM.volume = volume;
		}
	}

	/// <summary>
	/// Only the config and NGUI's global UI sound volume change here. The SE AudioSource keeps its
	/// volume, and later SEs pick up the new value as their one-shot scale.
	/// </summary>
	public void ChangeSEVolume( float volume ) {
		// ボリューム設定値を保持する
		Singleton<GlobalDataManager>.I.m_Config.volumeSe = volume;

		// NGUITools.soundVolume is the volume NGUI uses for its own UI sounds.
		NGUITools.soundVolume = volume;
	}
	/// <summary>
	/// Only the config is written. Each PlayVoice reads it again, so the new value applies to the
	/// next voice.
	/// </summary>
	public void ChangeVoiceVolume( float volume ) {
		Singleton<GlobalDataManager>.I.m_Config.volumeVoice = volume;
	}

	/// <summary>
	/// Restores 0.5 for BGM, 0.7 for SE and 1 for voice, then plays decide at the restored SE
	/// volume.
	/// </summary>
	public void ResetSoundVolume() {
		ChangeBGMVolume( INIT_VOLUME_BGM );
		ChangeSEVolume( INIT_VOLUME_SE );
		ChangeVoiceVolume( INIT_VOLUME_VOICE );
		// Played after the reset, so it uses the new 0.7 SE volume.
		PlaySE( SE.decide.ToString() );
	}
	#endregion

	#region Jingle

	/// <summary>
	/// 現在のジングルのファイル名
	/// </summary>
	private string currentJingleFile = string.Empty;

	/// <summary>
	/// For example JINGLE.Victory gives "Sound/Jingle/Victory", the same path PlayJingle builds
	/// from the name.
	/// </summary>
	public static string GetAssetPathJingle( JINGLE index ) {
		return string.Format( "Sound/Jingle/{0}", index );
	}

	/// <summary>
	/// SourceにAudioClipを再生リクエスト
	/// </summary>
	/// <param name="name">リソース名</param>
	private void PlayJingle( string name, bool isLoop ) {
		// When the jingle source already holds the file named by currentJingleFile, it is only
		// restarted if stopped and not reloaded.
		if ( currentJingleFile.Equals( name ) && m_AudioSourceJingle != null ) {
			if ( m_AudioSourceJingle.isPlaying == false ) {
				m_AudioSourceJingle.Play();
			}
			return;
		}
		// Keeps the jingle source under the manager before its clip is swapped.
		m_AudioSourceJingle.transform.parent = transform;
		string dir = "Sound/Jingle";
		string path = dir + "/" + name;
		// Loaded synchronously from Resources. A missing resource yields a null clip and the Play
		// below is silent.
		m_AudioSourceJingle.clip = ( AudioClip ) Resources.Load( path );
		m_AudioSourceJingle.volume = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		m_AudioSourceJingle.loop = isLoop;
		// Jingles use the SE volume from the config and priority 128, the middle of Unity's range.
		m_AudioSourceJingle.priority = 128;
		m_AudioSourceJingle.Play();
	}
	#endregion
	#region SE
	/// <summary>
	/// Forgets every cached clip, including nulls cached after failed lookups, so the next play of
	/// each name fetches it again.
	/// </summary>
	public void ClearAudioCache() {
		cachedAudioClips.Clear();
	}

	/// <summary>
	/// 常駐で使われるかもしれない SE 格納用のディクショナリ
	/// </summary>
	private Dictionary<string, AudioClip> cachedAudioClips = new Dictionary<string, AudioClip>( 256 );

	// よく使う SE をあらかじめキャッシュに格納しておく
	public void PreCacheCommonSE() {
		// Loads 20 common SEs into cachedAudioClips. Dictionary.Add throws on a duplicate key, so
		// this must run only while none of these names is cached, for example after
		// ClearAudioCache.
		var dir = AssetModel.Sound.GetDirectoryPath();

		foreach ( var se in new SE[] {
			SE.get1,
			SE.gold,
			SE.gold_drop,
			SE.foot,
			SE.pichon,
			SE.glove_small,
			SE.magic_small,
			SE.magic_hit_small,
			SE.sword_small,
			SE.sword_hit_small,
			SE.hammer_small,
			SE.hammer_hit_small,
			SE.bow_small,
			SE.bow_hit_small,
			SE.skill_cam,
			SE.damage,
			SE.down,
			SE.enm_death,
			SE.guard,
			SE.dead,
		}) {
			var seName = se.ToString();
			var path = dir + "/" + seName + ".wav";
			AudioClip source = null;
			// Without asset bundles the clip comes from ResourceManager.Load. With bundles it is
			// read from the union SE bundle, which must already be loaded.
			if (!NetworkManager.UseAssetBundle) {
				source = Singleton<ResourceManager>.I.Load( path ) as AudioClip;
			}
			else {
				var cacheName = AssetModel.Sound.GetUnionAssetPath();
				var assetModel = Singleton<ResourceManager>.I.GetAssetModel( cacheName );
				// The path is the SE directory plus the name and ".wav", for example
				// "<dir>/gold.wav".
				source = ( AudioClip ) assetModel.assetBundle.Load( path );
			}
			// Even a null result is cached, so PlaySE will not look this name up again until the
			// cache is cleared.
			cachedAudioClips.Add( seName, source );
		}
	}


	/// <summary>
	///  フレーム内で SE を再生した回数
	/// </summary>
	private Dictionary<string, int> m_PlaySE = new Dictionary<string, int>();

	/// <summary>
	/// Upper bound for the overlap limit a caller may pass. The effective limit is the smaller of
	/// the two.
	/// </summary>
	public int m_GlobalOverlapLimit = 3;

	/// <summary>
	/// SourceにAudioClipを再生リクエスト　シンプル版
	/// </summary>
	/// <param name="name">リソース名</param>
	private GameObject PlaySE( string name, float volume, bool isLocal, bool isLoop, float octa = 0f, int overlapLimit = 0, bool forceSE = false, bool isJingle = false, bool isSplitSe = false, bool playOneShot = true, float fadeTime = 0f, bool dontCut = false ) {

		// Every public SE entry point ends here. Checks run in order: volume, SE asset loading
		// enabled, name present, voice mute, per-frame overlap. Then the clip is fetched and
		// played. The result is always null.
		if ( volume <= 0f ) {
			return null;
		}

		if ( !Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad ) {
			return null;
		}

		if ( string.IsNullOrEmpty( name ) ) return null;

		// 引数が強制つきでない場合で、ボリューム情報が0の場合無視
		if ( forceSE == false ) {
			// When the voice volume is 0, names listed in the config's SE_VOICES are dropped
			// unless forceSE is set.
			if ( Singleton<GlobalDataManager>.I.m_Config.volumeVoice <= 0f ) {
				if ( Singleton<GlobalDataManager>.I.m_Config.SE_VOICES.Contains( name ) == true ) {
					return null;
				}
			}
		}

		// 重複しすぎの抑制
		overlapLimit = Mathf.Min( overlapLimit, m_GlobalOverlapLimit );

		// Example with the default overlapLimit 0: the first call in a frame finds no entry, adds
		// 0 and increments it to 1. A second call finds 1 > 0 and returns. So each name sounds
		// once per frame until Update clears the counts.
		if ( m_PlaySE.ContainsKey( name ) == true
			&& m_PlaySE[ name ] > overlapLimit
		){
			return null;
		}
		if ( m_PlaySE.ContainsKey( name ) == false ) {
			m_PlaySE.Add( name, 0 );
		}
		// Counted before the clip is fetched, so a name whose clip is missing still uses up its
		// slot for this frame.
		m_PlaySE[ name ]++;

		AudioClip source = null;
		// The cache is keyed by name only, so the first call decides whether a name is loaded
		// locally or as a split SE.
		if ( cachedAudioClips.ContainsKey( name ) ) {
			source = cachedAudioClips[ name ];
		}
		else {
			source = GetSeAudioClip( name, isLocal, isSplitSe );
			// Misses are cached even when null, which makes later plays of that name skip the
			// lookup.
			cachedAudioClips.Add( name, source );
		}

		#region ジングル
		// Jingle mode puts the clip on the jingle source with the config SE volume, ignoring the
		// volume argument, pitch, fade and loop-cut handling.
		if ( isJingle == true ) {
			m_AudioSourceJingle.clip = source;
			m_AudioSourceJingle.volume = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
			m_AudioSourceJingle.loop = isLoop;
			m_AudioSourceJingle.priority = 128;
			m_AudioSourceJingle.Play();
		} else {
			#endregion

			// A running looping SE is stopped before the new SE plays, unless dontCut keeps it.
			if ( m_AudioSourceSE.loop && !dontCut ) {
				StopSELoop();
			}

			// octa is in semitones: 0 gives pitch 1, 12 gives 2 and -12 gives 0.5. The pitch stays
			// on the source and applies to everything it plays afterwards.
			m_AudioSourceSE.pitch = Mathf.Pow( 2f, octa / 12f );
			// Loops replace the source clip at priority 256, the least important value, and play
			// even with a null clip.
			if ( isLoop ) {
				m_AudioSourceSE.loop = true;
				m_AudioSourceSE.clip = source;
				m_AudioSourceSE.priority = 256;
				m_AudioSourceSE.Play();
			}
			else {
				if ( source != null ) {
					// PlayOneShot layers the clip over others, scaled by volume and multiplied by
					// the source volume. Otherwise the clip replaces the source clip and stops
					// whatever was on it.
					if ( playOneShot ) {
						m_AudioSourceSE.PlayOneShot( source, volume );
					}
					else {
						m_AudioSourceSE.loop = false;
						m_AudioSourceSE.clip = source;
						m_AudioSourceSE.Play();
					}
				}
			}
			// The fade starts from volume 0 and returns to the source's current volume, affecting
			// every sound on the SE source.
			if ( 0f < fadeTime ) {
				StartCoroutine( FadeInSE( fadeTime ) );
			}
		}

		return null;
	}

	/// <summary>
	/// Local names come from Resources. Remote names come from ResourceManager when bundles are
	/// off. With bundles, a split SE is read from its own loaded asset first and falls back to the
	/// shared union bundle. Null is returned when nothing is found.
	/// </summary>
	private AudioClip GetSeAudioClip( string name, bool isLocal, bool splitSe = false ) {

		AudioClip source = null;
		var dir = AssetModel.Sound.GetDirectoryPath();
		// Local lookups use "<dir>/<name>" without an extension, as Resources.Load expects.
		if ( isLocal ) {
			// ローカルから取得
			source = Resources.Load( dir + "/" + name ) as AudioClip;
		}
		else {
			// リモートから取得
			var path = AssetModel.Sound.GetAssetPath( name );

			// Without bundles the asset path is loaded directly through ResourceManager.
			if ( !NetworkManager.UseAssetBundle ) {
				source = Singleton<ResourceManager>.I.Load( path ) as AudioClip;
			} else {
				bool useSplit = splitSe;

				// The split asset must already be loaded; GetAssetModelImmediate is used, not an
				// async load. A missing asset switches to the union bundle path below.
				if ( useSplit ) {
					// 分割 SE は単体のアセットから取得
					var obj = Singleton<ResourceManager>.I.GetAssetModelImmediate( path, this );
					var asset = obj == null ? null : obj.asset;
					if ( asset != null ) {
						source = asset as AudioClip;
					} else {
						// 見つからなければまとめたバンドルにフォールバック
						useSplit = false;
					}
				}

				// The union bundle is asked with Contains first, so a missing entry yields null
				// instead of a failed Load.
				if ( !useSplit ) {
					var cacheName = AssetModel.Sound.GetUnionAssetPath();
					var assetModel = Singleton<ResourceManager>.I.GetAssetModel( cacheName );
					if ( assetModel.assetBundle.Contains( path ) == true ) {
						source = ( AudioClip ) assetModel.assetBundle.Load( path );
					}
				}

			}
		}

		return source;
	}

	#endregion
	#region Voice
	/// <summary>
	/// Example: cardId 123 and Win (value 4) give "Sound/Voice/Player/00000123/05.wav". The id is
	/// zero-padded to eight digits and the type to two.
	/// </summary>
	public static string GetAssetVoicePath( int cardId, VoiceType type ) {
		return string.Format( "Sound/Voice/Player/{0:00000000}/{1:00}.wav", cardId, ( int ) type + 1 );
	}

	public static string GetAssetVoicePath( VoiceExtraType type ) {
		switch ( type ) {
			case VoiceExtraType.OpeningPrologue: {
					return "Sound/Voice/Opening/prolog.wav";
				}
		}
		return "Sound/Voice/Opening/prolog.wav";
	}

	public static string[] GetAssetVoicePaths( int cardId ) {
		// SelfIntro is 23, so the array holds 23 paths for Skill through Join, files 01 to 23.
		// Types from SelfIntro on are not included.
		int typeMax = ( int ) VoiceType.SelfIntro;
		string[] paths = new string[ typeMax ];

		for ( int i = 0; i < typeMax; i++ ) {
			paths[ i ] = GetAssetVoicePath( cardId, ( VoiceType ) i );
		}

		return paths;
	}

	/// <summary>
	/// Loads the 23 voice paths of one card as a batch and passes the combined result to
	/// oncomplete.
	/// </summary>
	public IEnumerator LoadAsyncVoiceSet( int cardId, Action<AssetsModel> oncomplete ) {
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
			new List<string>( GetAssetVoicePaths( cardId ) ),
			this,
			oncomplete,
			true, false, true, false
			) );
	}

	/// <summary>
	/// Loads a single voice file of one card asynchronously. oncomplete gets the loaded model.
	/// </summary>
	public IEnumerator LoadAsyncVoice( int cardId, VoiceType voiceType, Action<AssetModel> oncomplete ) {
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
			GetAssetVoicePath( cardId, voiceType ),
			this,
			oncomplete,
			true, false, true, false
			) );
	}

	/// <summary>
	/// Releases the quest SE and BGM bundles, then everything else ResourceManager holds for this
	/// manager.
	/// </summary>
	public void UnloadImmediate() {
		CleanUpQuestSeBundles();
		CleanUpQuestBgmBundles();
		Singleton<ResourceManager>.I.Unload( this );
	}

	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <param name="cardId">対象キャラID</param>
	/// <param name="type">ボイスタイプ</param>
	public void PlayVoice( int cardId, VoiceType type ) {
		// Each PlayVoice overload repeats the asset-loading and voice-volume checks, so entering
		// at any level applies the same rules.
		if ( !Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad ) {
			return;
		}

		float vol = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if ( vol <= 0f) {
			return;
		}
		PlayVoice( GetAssetVoicePath( cardId, type ) );
	}

	public void PlayVoice( VoiceExtraType type ) {
		if ( !Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad ) {
			return;
		}

		float vol = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if ( vol <= 0f ) {
			return;
		}
		PlayVoice( GetAssetVoicePath( type ) );
	}
	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <param name="path">モデル側のパス名称</param>
	/// <param name="source">AudioSource</param>
	public void PlayVoice( string path, AudioSource source = null ) {
		if ( !Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad ) {
			return;
		}

		float vol = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if ( vol <= 0f ) {
			return;
		}
		// Loaded synchronously, so the voice asset should already be downloaded. The clip goes to
		// the AudioClip overload, which plays it.
		AudioClip audioClip = Singleton<ResourceManager>.I.Load( path ) as AudioClip;
		PlayVoice( audioClip, source );
	}

	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <param name="audioClip">ロードしたAudioClip</param>
	/// <param name="source">AudioSource</param>
	public void PlayVoice( AudioClip audioClip, AudioSource source = null ) {
		if ( !Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad ) {
			return;
		}

		float volume = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;
		if ( volume <= 0f ) {
			return;
		}
		// An explicit source lets a voice play from another AudioSource. Both paths use
		// PlayOneShot at priority 127, so voices overlap rather than replace each other.
		if ( source != null ) {
			source.priority = 127;
			source.PlayOneShot( audioClip, volume );
		} else {
			m_AudioSourceVoice.priority = 127;
			m_AudioSourceVoice.PlayOneShot( audioClip, volume );
		}
	}

	/// <summary>
	/// ボイスを停止する
	/// </summary>
	public void StopVoice() {
		// Stops only the default voice source. Voices played on a caller's source keep playing.
		m_AudioSourceVoice.Stop();
	}

	/// <summary>
	/// ボイスが再生中かどうか
	/// </summary>
	/// <returns>再生中なら true</returns>
	public bool IsPlayingVoice() {
		// Reports only the default voice source.
		return m_AudioSourceVoice.isPlaying;
	}
	#endregion


	/// <summary>
	/// サウンドのボリュームをまとめて変更
	/// </summary>
	public void SetSoundVolumeRate( float volRate = 1 ) {
		// Scales the four sources from the config volumes without changing the config. A rate of 0
		// or less mutes them. Example: SE 0.7 and rate 0.5 give an SE source volume of 0.35.
		if ( volRate > 0 ) {
			m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm * volRate;
			m_AudioSourceJingle.volume = Singleton<GlobalDataManager>.I.m_Config.volumeSe * volRate;
			m_AudioSourceSE.volume = Singleton<GlobalDataManager>.I.m_Config.volumeSe * volRate;
			m_AudioSourceVoice.volume = Singleton<GlobalDataManager>.I.m_Config.volumeVoice * volRate;
		} else {
			m_AudioSourceBGM.volume = 0;
			m_AudioSourceJingle.volume = 0;
			m_AudioSourceSE.volume = 0;
			m_AudioSourceVoice.volume = 0;
		}
	}

	/// <summary>
	/// BGMのボリュームを変更
	/// </summary>
	public void SetBGMVolumeRate( float volRate = 1 ) {
		// BGM-only version of SetSoundVolumeRate. A later PlayBGM resets the source to the config
		// volume.
		if ( volRate > 0 ) {
			m_AudioSourceBGM.volume = Singleton<GlobalDataManager>.I.m_Config.volumeBgm * volRate;
		} else {
			m_AudioSourceBGM.volume = 0;
		}
	}

	/// <summary>
	/// Plays a looping split SE on the jingle source, so it replaces any jingle and vice versa. A
	/// null or empty name is ignored.
	/// </summary>
	public void PlayLoopSplitSE( string SeName ) {
		if ( string.IsNullOrEmpty( SeName ) ) {
			return;
		}

		PlaySplitSE( SeName, true, 0f, false, true );
	}

	/// <summary>
	/// Stops the jingle source only if its current clip has this name, so a jingle that has since
	/// replaced the loop keeps playing.
	/// </summary>
	public void StopLoopSplitSE( string SeName ) {
		if ( string.IsNullOrEmpty( SeName ) ) {
			return;
		}

		if ( IsPlayingJingle( SeName ) ) {
			StopJingle();
		}
	}

	/// <summary>
	/// Stack of saved BGM names that PushBgm and PopBgm use.
	/// </summary>
	private Stack<string> m_BgmStack = new Stack<string>();

	/// <summary>
	/// Saves the current m_LastBgm. Nothing is pushed when no BGM has been requested yet.
	/// </summary>
	public void PushBgm() {
		if ( string.IsNullOrEmpty( m_LastBgm ) ) {
			return;
		}

		m_BgmStack.Push( m_LastBgm );
	}

	/// <summary>
	/// An empty stack does nothing. With isPlay true, the popped name goes through Play(string), so
	/// it must be a BGM enum name and is replayed with loop on and no callback.
	/// </summary>
	public void PopBgm( bool isPlay = true ) {
		if ( m_BgmStack.Count == 0 ) {
			return;
		}

		if ( isPlay ) {
			Play( m_BgmStack.Pop() );
		} else {
			m_BgmStack.Pop();
		}
	}


	#region Coop SE 通知
	/// <summary>
	/// Example: 10204 gives "se_as_00010204". Zero or negative ids give an empty string, which the
	/// SE players ignore.
	/// </summary>
	public static string GetSeName( int seId ) {
		if ( seId <= 0 ) return string.Empty;

		return "se_as_" + string.Format( "{0:D8}", seId );
	}

	/// <summary>
	/// 再生した SE を通知します
	/// </summary>
	public void SendPlaySeEvent( Character owner, string seName ) {

		// Sends only during coop play, and only for characters whose IsOriginal is true, so a copy
		// does not send the sound again.
		if ( !CoopManager.IsValid() || !Singleton<CoopManager>.I.IsCoop ) return;
		if ( !owner.IsOriginal ) return;

		var sendModel = new Coop_Model_PlaySe();
		// The target is the owner's stage object id, so receivers can tell which object played the
		// SE.
		sendModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( owner );
		sendModel.seName = seName;

		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( sendModel, true, null );
	}

	/// <summary>
	/// 再生して良さげな SE 用の通知を受け取ります
	/// </summary>
	public void HandlePlaySeEvent( Coop_Model_PlaySe model ) {
		// Remote SEs play through PlaySplitSE with default settings. They use the config SE volume
		// and the once-per-frame overlap limit.
		PlaySplitSE( model.seName );
	}
#endregion



}
