/*
 * Response for one card's detail view. It holds text, voice and art credits, the leader skill, two
 * active skills, an extra skill and a party skill. Slots that the server leaves unset keep their
 * -1 defaults, and the helper properties test those defaults. UnitSkillExInfo copies the
 * extra-skill fields out of a CardDetail so that they can be handled on their own.
 */
using System;

public class DeckUserCardDetailModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();
	}

	[Serializable]
	public class CardDetail
	{
		private const int PTS_ID_DEFAULT = -1;

		public int cId;

		public string text = string.Empty;

		public string cvName = string.Empty;

		public string bgType = string.Empty;

		public string frameType = string.Empty;

		public string bgmType = string.Empty;

		public string illustratorStand;

		public string illustratorAwake;

		public string music;

		public int isLegend;

		public int fiendEvolveDirectionType;

		public int lsId;

		/// <summary>
		/// Defaults to 1, not 0, when the response omits it.
		/// </summary>
		public int lsType = 1;

		public int lsWType;

		public int lsTType;

		public int lsElementType;

		public int lsEventType;

		public int lsEffect;

		public int lsNum1;

		public int lsNum2;

		public int lsNum3;

		public int lsNum4;

		public string lsName = string.Empty;

		public string lsDesc = string.Empty;

		/// <summary>
		/// -1 means the first active skill slot is empty until the server fills it.
		/// </summary>
		public int asId1 = -1;

		public int asSp1;

		public int asSpType1;

		public float asRange1;

		public int asCancel1;

		public int asRecast1;

		public int asHitFlg1;

		public string asDesc1 = string.Empty;

		public int asId2 = -1;

		public int asSp2;

		public int asSpType2;

		public float asRange2;

		public int asCancel2;

		public int asRecast2;

		public int asHitFlg2;

		public string asDesc2 = string.Empty;

		public string exTitle;

		public string exName;

		/// <summary>
		/// -1 means the extra skill has no SP cost; UnitSkillExInfo.IsValidSp checks for this.
		/// </summary>
		public int exSp = -1;

		public int exSpType;

		public string exDesc;

		public string record;

		/// <summary>
		/// -1 means the card has no party skill, and HasPartySkill compares against it.
		/// </summary>
		public int ptsId = -1;

		public string ptsName;

		public string ptsDesc;

		public CardModel.FriendEvolDirectionType FiendEvolveDirectionType
		{
			get
			{
				return (CardModel.FriendEvolDirectionType)this.fiendEvolveDirectionType;
			}
		}

		public bool HasPartySkill
		{
			get
			{
				return this.ptsId != -1;
			}
		}
	}

	public class UnitSkillExInfo
	{
		public string title;

		public string name = string.Empty;

		public string desc = string.Empty;

		public int sp = -1;

		public int spType;

		/// <summary>
		/// With a null detail, every field keeps its default: title null, name and desc empty, sp
		/// -1. IsValid is then false.
		/// </summary>
		public UnitSkillExInfo(DeckUserCardDetailModel.CardDetail detail)
		{
			if (detail != null) {
				this.title = detail.exTitle;
				this.name = detail.exName;
				this.desc = detail.exDesc;
				this.sp = detail.exSp;
				this.spType = detail.exSpType;
			}
		}

		public bool IsValid()
		{
			// Validity rests only on the description, so an extra skill with a name but no text
			// counts as absent.
			return !string.IsNullOrEmpty(this.desc);
		}

		public bool IsValidSp()
		{
			// Zero counts as a valid cost; only the -1 default, or any other negative value,
			// fails.
			return this.sp >= 0;
		}
	}

	public DeckUserCardDetailModel.Param result = new DeckUserCardDetailModel.Param();

	public static string URL = "ajax/deck/usercarddetail";
}
