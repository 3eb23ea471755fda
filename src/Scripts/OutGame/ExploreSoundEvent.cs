/*
 * Provides sound hooks for the explore result cut-in animation. PlaySE maps each SEType to a
 * SoundManager effect, and StopBgm stops the background music.
 */
using UnityEngine;

//  探索結果画面　カットインアニメーションから
//	呼ばれるイベント
public class ExploreSoundEvent : MonoBehaviour
{
    /// <summary>
    /// Values start at 0 and follow declaration order; inserting or reordering members changes the
    /// number of every later member, which matters wherever a value is stored as a number.
    /// </summary>
    public enum SEType
    {
        ResultMonster = 0,
        ResultSuccess,
        ResultFail,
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
    }

    //探索結果画面のセリフ再生
    public void PlaySE(SEType type)
    {
        // The three result types map to the ExploreCut sounds, and ExploreSE1 to ExploreSE10 each
        // map to the sound effect of the same name. A value outside the enum plays nothing.
        switch(type)
        {
        case SEType.ResultMonster:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreCutMonster, false);
            break;
        case SEType.ResultSuccess:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreCutSuccess, false);
            break;
        case SEType.ResultFail:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreCutFail, false);
            break;
        case SEType.ExploreSE1:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE1, false);
            break;
        case SEType.ExploreSE2:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE2, false);
            break;
        case SEType.ExploreSE3:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE3, false);
            break;
        case SEType.ExploreSE4:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE4, false);
            break;
        case SEType.ExploreSE5:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE5, false);
            break;
        case SEType.ExploreSE6:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE6, false);
            break;
        case SEType.ExploreSE7:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE7, false);
            break;
        case SEType.ExploreSE8:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE8, false);
            break;
        case SEType.ExploreSE9:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE9, false);
            break;
        case SEType.ExploreSE10:
            Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE10, false);
            break;
        }
    }

    public void StopBgm()
    {
        Singleton<SoundManager>.I.StopBGM();
    }
}
