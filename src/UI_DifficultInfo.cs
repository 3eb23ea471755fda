/*
 * Drives a difficulty badge from a single integer passed to SetDifficulty, which stores it and
 * redraws at once. Below 10 only the row of mini stars shows, one per point. From 10 up to 39 one
 * big star is chosen by the tens digit and the ones digit sets the mini stars. At
 * hardestDifficulty (40) and above the stars are hidden and a separate hardest sprite and number
 * label are shown instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// 難易度表示クラス
/// </summary>
public class UI_DifficultInfo : MonoBehaviour
{
    [SerializeField]
    private List<UISprite> m_SpriteStars;

    [SerializeField]
    private UISprite m_SpriteStar;

    [SerializeField]
    private GameObject m_SpriteStarsObject;

    [SerializeField]
    private List<UISprite> m_SpriteBigStars;

    [SerializeField]
    private UISprite m_SpriteStarHardest;

    [SerializeField]
    private UILabel m_LabelDifficulty;

    [SerializeField]
    private UILabel m_LabelStarCount;

    private int m_Difficulty;
    /// <summary>
    /// Threshold at and above which the hardest-style display replaces the star rows.
    /// </summary>
    private int hardestDifficulty = 40;

    #region プロパティ

    /// <summary>
    /// 難易度表示設定
    /// </summary>
    public void SetDifficulty( int difficulty )
    {
        this.m_Difficulty = difficulty;
        UpdateDisplay();
    }

    #endregion

    /// <summary>
    /// Updates the display.
    /// </summary>
    private void UpdateDisplay()
    {
        // The star-count label always gets the raw number, whatever branch runs below.
        if( m_LabelStarCount != null )
        {
            m_LabelStarCount.text = m_Difficulty.ToString();
        }
        if( m_Difficulty < hardestDifficulty )
        {
            // Single-digit values use only the mini star row, so the hardest sprite and difficulty
            // label are hidden.
            if( m_Difficulty < 10 )
            {
                if( m_SpriteStars != null )
                {
                    ViewMiniStar( m_Difficulty );
                }
                if( m_SpriteStarHardest != null )
                {
                    m_SpriteStarHardest.gameObject.SetActive( false );
                }
                if( m_LabelDifficulty != null )
                {
                    m_LabelDifficulty.text = String.Empty;
                    m_LabelDifficulty.gameObject.SetActive( false );
                }
            }
            else
            {
                // Tens digit picks the big star, ones digit the mini stars; for 25, i = 25 / 10 -
                // 1 = 1 and u = 25 % 10 = 5, so big star index 1 and five mini stars are shown.
                int i = m_Difficulty / 10 - 1;
                m_SpriteBigStars[i].gameObject.SetActive( true );
                m_SpriteStar.gameObject.SetActive( true );
                // Moves the mini star row sideways to make room for the big star, keeping its
                // current y.
                m_SpriteStarsObject.transform.localPosition = new Vector3( 101.0f, m_SpriteStarsObject.transform.localPosition.y, 0.0f );
                int u = m_Difficulty % 10;
                if( m_SpriteStars != null )
                {
                    ViewMiniStar( u );
                }
                if( m_SpriteStarHardest != null )
                {
                    m_SpriteStarHardest.gameObject.SetActive( false );
                }
                if( m_LabelDifficulty != null )
                {
                    m_LabelDifficulty.text = String.Empty;
                    m_LabelDifficulty.gameObject.SetActive( false );
                }
            }
        }
        else
        {
            if( m_SpriteStars != null )
            {
                // The hardest display replaces the mini stars, so all of them are switched off.
                m_SpriteStars.ForEach( x => x.gameObject.SetActive( false ) );
            }
            if( m_SpriteStarHardest != null )
            {
                m_SpriteStarHardest.gameObject.SetActive( true );
            }
            if( m_LabelDifficulty != null )
            {
                m_LabelDifficulty.gameObject.SetActive( true );
                m_LabelDifficulty.text = m_Difficulty.ToString();
            }
        }
    }

    /// <summary>
    /// Views the star.
    /// </summary>
    /// <param name="difficulty">Difficulty.</param>
    private void ViewMiniStar( int difficulty )
    {
        // Pairs each sprite with its index so that sprite i is active only when difficulty > i;
        // for 3, indices 0, 1 and 2 show and the rest hide, and for 0 all hide.
        foreach( var pair in m_SpriteStars.Select( ( v, i ) => new { v = v, i = i } ) )
        {
            UISprite sprite = pair.v;
            sprite.gameObject.SetActive( difficulty > pair.i );
        }
    }

}
