/*
 * Shows a rating for the deck's explore point total: a header with up to three note sprites, one
 * of several face textures, and a localized comment picked by point band. UpdateComment is the
 * entry point. While the explore is in progress it sums the points with
 * UI_Explore.GetExplorePointSum and passes them to UpdateFaceIcon, which gets the note count from
 * GetOnpuNum and then sets the face and the comment. Any other status hides the header and shows a
 * fixed message with face index 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ExploreComment : MonoBehaviour
{
	[SerializeField] private UILabel m_GirlComment;
	[SerializeField] private UISprite m_FaceSprite;
	[SerializeField] private List<UITexture> m_FaceTextures;
	[SerializeField] private List<UISprite> m_OnpuList;
	[SerializeField] private GameObject m_HeaderObj;
	[SerializeField] private UITexture m_Texture;


	public void Awake()
	{
		// Kept hidden until the async load in SetExplorePanelImg delivers a texture, so a failed
		// load leaves nothing shown.
		m_Texture.gameObject.SetActive(false);
		SetExplorePanelImg();
	}

	/// <summary>
	/// Example: point 1600 gives 2 notes, so the first two sprites in m_OnpuList are shown and the
	/// rest hidden, face index 1 is shown, and the comment for the 1500–1649 band is used.
	/// </summary>
	private void UpdateFaceIcon(int point)
	{
		var num = GetOnpuNum(point);
		UpdateFaceIconTexture(num);
		foreach (var i in m_OnpuList.Select((v, i) => new { v, i }))
		{
			if (i.i < num)
			{
				i.v.gameObject.SetActive(true);
			}
			else
			{
				i.v.gameObject.SetActive(false);
			}
		}
		m_GirlComment.text = GetGirlComment(point);
	}

	/// <summary>
	/// Turns the note count into a face index by subtracting one and clamping at zero: counts 0 and
	/// 1 both give index 0, 2 gives 1 and 3 gives 2. Every face is hidden first, so an index past
	/// the end of the list leaves no face shown.
	/// </summary>
	private void UpdateFaceIconTexture(int onpuNum)
	{
		var onpu = onpuNum - 1;
		if (onpu < 1)
		{
			onpu = 0;
		}
		if (m_FaceTextures == null)
		{
			return;
		}
		m_FaceTextures.ForEach(x =>
		{
			x.gameObject.SetActive(false);
		});
		if (m_FaceTextures.Count <= onpu || onpu < 0)
		{
			return;
		}
		m_FaceTextures[onpu].gameObject.SetActive(true);
	}

	/// <summary>
	/// Each band includes its lower bound and excludes its upper one. A point of 0 or less matches
	/// no band and returns an empty string, which clears the label.
	/// </summary>
	string GetGirlComment(int point)
	{
		var girlComment = string.Empty;
		if (point > 0 && point < 1200)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_1);
		}
		else if (point >= 1200 && point < 1500)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_2);
		}
		else if (point >= 1500 && point < 1650)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_3);
		}
		else if (point >= 1650 && point < 1750)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_4);
		}
		else if (point >= 1750 && point < 1900)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_5);
		}
		else if (point >= 1900 && point < 2000)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_6);
		}
		else if (point >= 2000)
		{
			girlComment = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_7);
		}

		return girlComment;
	}

	string GetFaceImgName(int onpuNum)
	{
		var imgName = string.Empty;
		if (onpuNum < 2)
		{
			imgName = "icon_laretta_sad";
		}
		else if (onpuNum == 2)
		{
			imgName = "icon_laretta_nml";
		}
		else
		{
			imgName = "icon_laretta_hpy";
		}

		return imgName;
	}

	/// <summary>
	/// Thresholds are 1–1499 for 1 note, 1500–1749 for 2, and 1750 or more for 3. Zero or negative
	/// points give 0, which hides every note sprite.
	/// </summary>
	public static int GetOnpuNum(int point)
	{
		var onpuNum = 0;
		if (point > 0 && point < 1500)
		{
			onpuNum = 1;
		}
		else if (point >= 1500 && point < 1750)
		{
			onpuNum = 2;
		}
		else if (point >= 1750)
		{
			onpuNum = 3;
		}

		return onpuNum;
	}

	public void UpdateComment(ExploreModel.Param explore, UserExploreModel.Param userExplore)
	{
		if (userExplore.CurrentStatus == UserExploreModel.Param.Status.Progress)
		{
			m_HeaderObj.SetActive(true);
			var point = UI_Explore.GetExplorePointSum(userExplore.deck.HandUnits, explore);
			UpdateFaceIcon(point);
		}
		else
		{
			m_HeaderObj.SetActive(false);
			var point = UI_Explore.GetExplorePointSum(userExplore.deck.HandUnits, explore);
			m_GirlComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_GIRL_COMMENT_PROGRESS);
			UpdateFaceIconTexture(2);
		}
	}

	public void SetExplorePanelImg()
	{
		var imagePath = ExploreModel.GetExploreDefaultImgPath("bg_guild_pt_laretta.png");

		// m_Texture is checked again inside the callback because the load finishes later, possibly
		// after this object is gone. The texture is shown only when a non-null asset arrives.
		Singleton<ResourceManager>.I.LoadAsyncRequest(imagePath, m_Texture, (asset) =>
		{
			if (m_Texture != null)
			{
				if (asset != null)
				{
					if (asset.asset != null)
					{
						m_Texture.mainTexture = asset.asset as Texture2D;
						m_Texture.gameObject.SetActive(true);
					}
				}
			}
		}, true, false, true);
	}
}
