/*
 * Shows a vertically scrolling album list for the jukebox and tracks which album and track is set
 * as the town BGM. Open clears old items and reads the saved jukebox selection. Open_Imp then
 * fetches the album list from the server, builds at most m_ItemNumMax items, centers the first one
 * and starts Scroll. Scroll recycles that fixed pool over the longer album list by moving an edge
 * item to the other end and rebinding it. Selecting an item hides this list and opens MusicList,
 * whose callbacks write the chosen track to the save data and bring this list back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;

public class AlbumList : MonoBehaviour
{
	/// <summary>
	/// Per-position look, indexed 0 for the centered item, 1 for its neighbours and 2 for every
	/// other item; UpdateItemsDepth reads only depth from it.
	/// </summary>
	[System.Serializable]
	public class ItemCond
	{
		public int   depth	 = 0;
		public float scale	 = 0;
		public Color color	 = Color.white;
	}

	[SerializeField]
	private UI_JukeBox  m_uiJukeBox;
	[SerializeField]
	private MusicList  m_MusicList;
	
	// generate item
	[SerializeField]
	private AlbumListItem m_ItemPrefab;
	[SerializeField]
	private Transform     m_RoopAnchor;
	/// <summary>
	/// Size of the recycled item pool; fewer items are created when the server returns fewer
	/// albums.
	/// </summary>
	[SerializeField]
	private int			  m_ItemNumMax;												
	[SerializeField]
	private ItemCond[]    m_ItemCond = new ItemCond[3]; // center, adjacent, other
	
	// UI components
	[SerializeField]
	private UICenterOnChild		m_UiCenterOnChild;
	[SerializeField]
	private UIGrid				m_Grid;
	[SerializeField]
	private UIScrollView		m_Scroll;
	
	[SerializeField]
	private float				m_DispPosLarge;
	[SerializeField]
	private float				m_CenteringDig;															   

	private List<JukeBoxAlbumListModel.Album> m_AlbumInfos = new List<JukeBoxAlbumListModel.Album>();
	/// <summary>
	/// Pool ordered top to bottom on screen; Scroll reorders it so index 0 is always the topmost
	/// item.
	/// </summary>
	private List<AlbumListItem> m_AlbumItems = new List<AlbumListItem>();

	/// <summary>
	/// Album index bound to m_AlbumItems[0]; the pool shows albums from this index to this index
	/// plus the pool size minus one.
	/// </summary>
	private int				    m_CurrentAlbumInfoIndex;

	private int				    m_SelectAlbumId;
	private SoundManager.BGM	m_SelectMusicId;

	// for Scroll
	private float			    m_ItemSize;
	/// <summary>
	/// Scroll threshold: when the view passes it by one cell, one item is moved and the threshold
	/// shifts by m_ItemSize.
	/// </summary>
	private float				m_ScrollPos;
	/// <summary>
	/// Pool index that last got center depth, so depths are recomputed only when the centered item
	/// changes.
	/// </summary>
	private int					m_LastCenterdIndex;
	
	
	public void Open()
	{
		// clear
		for(int i = 0; i < m_AlbumItems.Count; ++i)
		{
			// Destroying the previous pool keeps reopening from stacking duplicate items.
			Destroy(m_AlbumItems[i].gameObject);
		}

		m_AlbumItems.Clear();
		m_SelectMusicId = Singleton<GlobalDataManager>.I.m_CommonSaveData.jukeBox.MusicId;
		
		// set selected Music
		{
			GlobalDataManager.CommonSaveData commnData = Singleton<GlobalDataManager>.I.m_CommonSaveData;
			int albumId = commnData.jukeBox.albumId;
			int musicId = commnData.jukeBox.musicId;
			string title = commnData.jukeBox.BGMTitle;
			// Runs before m_AlbumInfos is cleared, so its flag changes touch the previous list;
			// the newly loaded albums get their isPlaying flag in Open_Imp.
			SetPlayingBGMData(albumId, musicId, title);
		}

		// Set on the prefab so every instantiated item inherits the atlas.
		m_ItemPrefab.SetAtlas(m_uiJukeBox.m_JukeBoxAtlas);

		m_AlbumInfos.Clear();
		StartCoroutine(Open_Imp());
	}
	
	private IEnumerator Open_Imp()
	{
			
		// コンプリート率 ジュークボックスリスト　取得 
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// FrontalCollider blocks input from here until the response callback clears it, on success
		// and on error alike.
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<JukeBoxAlbumListModel>("ajax/jukebox/albumlist",  (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error == App.Network.Error.None)
			{
				m_AlbumInfos = ret.result.albumList;
				
				// With an empty album list no items are built and Scroll is never started.
				if (m_AlbumInfos.Count > 0)
				{
					// playing変更前にやらないと、current再生が、Notcompにされた時に、falseになる。
					for(int i = 0; i < m_AlbumInfos.Count; ++i)
					{
						JukeBoxAlbumListModel.Album info = m_AlbumInfos[i];
						
						// The loaded album objects are new, so the saved selection has to be
						// flagged as playing again here.
						if(info.albumId == m_SelectAlbumId)
						{
							info.isPlaying = true;
						}
					}
					
					
					for (int i = 0; i < m_ItemNumMax; ++i)
					{
						if (m_AlbumInfos.Count <= i)
						{
							break;
						}
						
						JukeBoxAlbumListModel.Album info = m_AlbumInfos[i];
						
						// gameObject の初期化
						GameObject newObj = GameObject.Instantiate(m_ItemPrefab.gameObject) as GameObject;
						newObj.transform.SetParent(m_Grid.transform, false); 
						newObj.SetActive(true);

						AlbumListItem item = newObj.GetComponent<AlbumListItem>(); 
						item.Open(this, info);
						m_AlbumItems.Add(item);
						// Called once per new item, so the last call gives index 0 center depth,
						// index 1 adjacent depth and all later items the other depth.
						this.UpdateItemsDepth(0);
					}

					// set scroll pos
					m_Scroll.currentMomentum = Vector3.zero;
					m_Scroll.DisableSpring();
					
					m_Grid.Reposition();
					m_UiCenterOnChild = m_Grid.GetComponent<UICenterOnChild>();
					m_UiCenterOnChild.CenterOnImmediate(m_AlbumItems[0].transform, true);
					m_RoopAnchor.position = Vector3.zero;

					m_CurrentAlbumInfoIndex = 0;
					m_ItemSize = m_Grid.cellHeight;
					// Initial threshold is three cell heights past the anchor; with a cellHeight
					// of 100 and the anchor at 0 it is 300.
					m_ScrollPos = m_RoopAnchor.position.y + m_ItemSize * 3;
					StartCoroutine(Scroll());
				}
			}
			else
			{
				// error
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo
				,	ret.Error
				, (sel)=>{
						// Yes retries the whole request; No leaves for the Fatal out-game scene.
						if (sel == Dialog.Result.Yes) {
							StartCoroutine(Open_Imp());
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
				);
			}
		}, string.Empty ));
	}
	
	// -----------------------------------------
	// # method
	// -----------------------------------------
	
	// kind of interface
	public void PlayBGM(int albumId, SoundManager.BGM id)
	{
		// BGM.None means the town default track is played instead.
		if (id != SoundManager.BGM.None)
		{
			Singleton<SoundManager>.I.Play(id, isLoop:true, onPlay:null);
		}
		else
		{
			// デフォルト曲に戻す
			Singleton<SoundManager>.I.Play(Singleton<TownManager>.I.GetDefaultBGM(), isLoop:true, onPlay:null);
		}
		// The music list is notified of the album and id even when the default track was played.
		m_MusicList.PlayMusic(albumId, id);
	}

	public void ResetBGM()
	{
		// Replays the stored selection, which PlayBGM calls may have changed.
		PlayBGM(m_SelectAlbumId, m_SelectMusicId);
	}

	public void SetPlayingBGM(  int albumId,  int musicId,  string title )
	{
		this.SetPlayingBGMData(albumId, musicId, title);
		
		//街のBGMを変更
		Singleton<TownManager>.I.SetBGM();
	}
	
	/// <summary>
	/// Clears the old album's playing flag before setting the new one, so reselecting the same
	/// album still ends with it flagged. Also writes the choice to the common save data, updates
	/// the jukebox title and refreshes the music list.
	/// </summary>
	private void SetPlayingBGMData(  int albumId,  int musicId,  string title )
	{
		
		if (m_SelectAlbumId != -1)
		{
			var currentInfo = this.m_AlbumInfos.Find( info => ( info.albumId == this.m_SelectAlbumId ) );

			if (null != currentInfo)
			{
				currentInfo.isPlaying = false;

				//だめおし更新
				this.UpdateItemsStatus();
			}
		}
		
		//街BGMの更新
		GlobalDataManager.CommonSaveData commnData = Singleton<GlobalDataManager>.I.m_CommonSaveData;
		commnData.jukeBox.albumId    = albumId;
		commnData.jukeBox.musicId    = musicId;
		commnData.jukeBox.BGMTitle	 = title;
		
		//ジュークボックスの流れてるBGMタイトルを書き換える
		m_uiJukeBox.SetTitle(title);
		

		var nextInfo = this.m_AlbumInfos.Find( info => ( info.albumId == albumId ) );
		if( null != nextInfo)
		{
			nextInfo.isPlaying = true;
		}

		m_SelectAlbumId = albumId;
		m_SelectMusicId = (SoundManager.BGM)musicId;

		m_MusicList.PlayMusic(m_SelectAlbumId, m_SelectMusicId);
		m_MusicList.UpdateItemStatuses();
	}

	/// <summary>
	/// The title is the formatted JUKEBOX_BGM_TITLE message with album and track names; it stays
	/// empty when the album is not in m_AlbumInfos.
	/// </summary>
	private void SetPlayingBGM(int albumId, JukeBoxMusicListModel.Music music)
	{
		// プレイ中の表記
		string title = string.Empty;
		// タイトルをアルバム名にする
		var isFound = m_AlbumInfos.Find(info => (info.albumId == albumId));
		if (isFound != null)
		{
			title = string.Format( Singleton<MessageManager>.I.GetMessage( Common_msg.JUKEBOX_BGM_TITLE ), isFound.name, music.name );
		}

		SetPlayingBGM(albumId, music.musicId, title);

	}
	
	// callback from AlbumListItem
	public void SelectItem(JukeBoxAlbumListModel.Album albumInfo)
	{
		// Stopping momentum and spring keeps the list from drifting while it is hidden.
		m_Scroll.currentMomentum = Vector3.zero;
		m_Scroll.DisableSpring();
		
		m_MusicList.gameObject.SetActive(true);
		m_MusicList.Open(albumInfo);
		
		this.m_uiJukeBox.SetBackKeyEnable(false);
		
		
		// Deactivating this object also stops its running Scroll coroutine, which MusicListClose
		// restarts.
		gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// True only when both the album and the track match the current selection.
	/// </summary>
	public bool MusicListCheckPlayingMusic(int albumId, SoundManager.BGM musicId)
	{
		if (m_SelectAlbumId != albumId)
		{
			return false;
		}
		if (m_SelectMusicId != musicId)
		{
			return false;
		}
		return true;
	}


	public void MusicListItemSelect(int albumId, JukeBoxMusicListModel.Music music)
	{
		SetPlayingBGM(albumId, music);
		
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.OK
			, Singleton<MessageManager>.I.GetMessage( Common_msg.JUKEBOX_TOWN_BGM_SET )
			, null
			, false
			);
	}
	
	/// <summary>
	/// Marks the album Complete unless any of its tracks is Locked; the loop stops at the first
	/// lock, and an empty track list counts as Complete.
	/// </summary>
	public void MusicListClose(JukeBoxMusicListModel.Param musicParam)
	{
		var albumInfo = m_AlbumInfos.Find( info => ( info.albumId == musicParam.albumId ) );
		if(null != albumInfo)
		{
			JukeBoxAlbumListModel.eStatus status = JukeBoxAlbumListModel.eStatus.Complete;
			for( int i = 0; i < musicParam.musicList.Count; ++i)
			{
				JukeBoxMusicListModel.Music musicInfo = musicParam.musicList[i];
				if( musicInfo.Status == JukeBoxMusicListModel.eStatus.Lock)
				{
					status = JukeBoxAlbumListModel.eStatus.NotComplete;
					break;
				}
			}
			
			albumInfo.Status = status;
		}
		
		
		this.UpdateItemsStatus();
		
		gameObject.SetActive(true);

		// Restarted because deactivation in SelectItem stopped the previous Scroll coroutine.
		StartCoroutine(Scroll());
	}
	
	private void UpdateItemsStatus()
	{
		for(int i = 0 ; i < m_AlbumItems.Count; ++i)
		{
			var obj = m_AlbumItems[i];
			obj.UpdateStatus();
		}
	}
	
	/// <summary>
	/// Runs once per frame while the object is active, recycling items and then updating their
	/// look.
	/// </summary>
	private IEnumerator Scroll()
	{
		while (true)
		{
			Vector3 anchor = m_RoopAnchor.localPosition;
			// Current scroll offset measured in the same terms as m_ScrollPos.
			float pos = anchor.y + m_Scroll.transform.localPosition.y;
			
			// 左スクロール
			while (pos < m_ScrollPos - m_ItemSize && m_CurrentAlbumInfoIndex > 0)
			{
				// update index
				m_ScrollPos -= m_ItemSize;
				
				// get edge item
				AlbumListItem item = m_AlbumItems[m_AlbumItems.Count - 1];
				
				// move item
				Vector3 newPos = item.transform.localPosition;
				// Moves the bottom item above the top one; with 5 items and a cell of 100 it rises
				// 500 and is rebound to the album before the current first.
				newPos.y = newPos.y + m_ItemSize * m_AlbumItems.Count;
				m_AlbumItems.RemoveAt(m_AlbumItems.Count - 1);
				m_AlbumItems.Insert(0, item);
				item.transform.localPosition = newPos;
				
				// update
				item.Setup(m_AlbumInfos[m_CurrentAlbumInfoIndex-1]);
				
				m_CurrentAlbumInfoIndex = m_CurrentAlbumInfoIndex - 1;
			}
			
			// 右スクロール
			while (pos > m_ScrollPos && ((m_CurrentAlbumInfoIndex + m_ItemNumMax) < m_AlbumInfos.Count))
			{
				//update index
				m_ScrollPos += m_ItemSize;
				
				// Moves the top item below the last one and binds it to the album just after the
				// pool, e.g. with index 0 and 5 items it gets album 5 and the index becomes 1.
				AlbumListItem item = m_AlbumItems[0];
				
				Vector3 newPos = item.transform.localPosition;
				newPos.y = newPos.y - m_ItemSize * m_AlbumItems.Count;
				m_AlbumItems.RemoveAt(0);
				m_AlbumItems.Add(item);
				item.transform.localPosition = newPos;
				
				//update
				item.Setup(m_AlbumInfos[m_CurrentAlbumInfoIndex + m_ItemNumMax]);
				
				m_CurrentAlbumInfoIndex = m_CurrentAlbumInfoIndex + 1;
			}
			
			
			// Runs after recycling so the look uses this frame's final item positions.
			UpdateItemConditions();
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Scores each item as its distance from the view center divided by m_DispPosLarge; for example
	/// 50 units with m_DispPosLarge 200 gives 0.25. The lowest score becomes the center, and
	/// opening is allowed only while the score is below m_CenteringDig.
	/// </summary>
	private void UpdateItemConditions()
	{
		int   currentIndex 		= -1;
		float minimumPosDif 	= float.PositiveInfinity; 

		
	
		for (int i = 0; i < m_AlbumItems.Count; ++i)
		{
			float  pos ;
			float  newPos ;
			
			Vector3 scpos = m_Scroll.transform.localPosition;
			pos      = scpos.y + m_AlbumItems[i].transform.localPosition.y;
			newPos = Mathf.Abs(pos / m_DispPosLarge);
			
			
			m_AlbumItems[i].UpdateCondition(newPos);
			
			
			//center new?
			if( newPos < minimumPosDif)
			{
				minimumPosDif = newPos;
				currentIndex = i; 
			}
			
			
			// update event
			m_AlbumItems[i].IsEnableOpen = ( -m_CenteringDig < newPos && newPos < m_CenteringDig );
		}
		
		// -1 only happens with an empty pool; an unchanged center skips the depth pass.
		if( currentIndex == -1 || currentIndex == m_LastCenterdIndex)
		{
			return;
		}
		this.UpdateItemsDepth(currentIndex);
		
		m_LastCenterdIndex = currentIndex;
	}
	
	/// <summary>
	/// With centerIndex 2, items 1 and 3 take adjacent depth, item 2 center depth and every other
	/// item the third depth.
	/// </summary>
	private void UpdateItemsDepth(int centerIndex)
	{
		for(int i = 0 ; i < m_AlbumItems.Count; ++i)
		{
			var obj = m_AlbumItems[i];
			if( i ==  centerIndex)
			{
				// center
				obj.UpdateDepth( m_ItemCond[0].depth );
			}
			else if( i == centerIndex - 1 || i == centerIndex + 1)
			{
				// adjacent
				obj.UpdateDepth( m_ItemCond[1].depth );
			}
			else
			{
				// etc
				obj.UpdateDepth( m_ItemCond[2].depth );
			}
		}
	}
}
