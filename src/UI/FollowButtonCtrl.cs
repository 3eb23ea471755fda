/*
 * Shows follow, unfollow or already-followed state for one friend and sends follow or unfollow
 * requests for that friend's user ID. Init stores the ID, wires both buttons and picks the first
 * visibility. A click sends a request through NetworkManager; on success it raises OnFollow or
 * OnUnFollow and swaps the buttons through SwitchFollowButton. FrontalCollider is turned on before
 * each request and turned off on success or when an OK error dialog closes.
 */
using System;
using UnityEngine;

/// <summary>
/// フォローボタン
/// </summary>
public class UI_FollowButtonCtrl : MonoBehaviour {

  // =============================================
  // field

  [HeaderAttribute("フォローボタン")]
  [SerializeField]
  UIButton followButton;

  [HeaderAttribute("アンフォローボタン")]
  [SerializeField]
  UIButton unFollowButton;

  [HeaderAttribute("フォロー済みアイコン")]
  [SerializeField]
  UISprite followedSprite;

  /// <summary>
  /// フォローをしたか
  /// </summary>
  public System.Action OnFollow;

  /// <summary>
  /// アンフォローをしたか
  /// </summary>
  public System.Action OnUnFollow;

  /// <summary>
  /// フレンドのユーザーID
  /// </summary>
  private int friendUserId;

  // =============================================
  // public method

  public void Init(int friendUserId, bool isFollowing) {
    this.followButton.onClick.Add(new EventDelegate(this.ExecFollow));
    this.unFollowButton.onClick.Add(new EventDelegate(this.ExecUnfollow));
    this.friendUserId = friendUserId;
    // A friend already followed shows only the followed icon and no button. Otherwise only the
    // follow button shows, and the unfollow button appears only after a successful follow.
    if(isFollowing) {
      this.followButton.gameObject.SetActive(false);
      this.unFollowButton.gameObject.SetActive(false);
      this.followedSprite.gameObject.SetActive(true);
    } else {
      this.followButton.gameObject.SetActive(true);
      this.unFollowButton.gameObject.SetActive(false);
      this.followedSprite.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Toggles only the two buttons and leaves followedSprite as Init set it: true shows unfollow,
  /// false shows follow.
  /// </summary>
  public void SwitchFollowButton( bool isFollowing ) {
    if( isFollowing ) {
      this.followButton.gameObject.SetActive(false);
      this.unFollowButton.gameObject.SetActive(true);
    }else {
      this.followButton.gameObject.SetActive(true);
      this.unFollowButton.gameObject.SetActive(false);
    }
  }

  // =============================================
  // private method

  private void ExecFollow() {
    // The success branch and the OK-dialog branches turn this back off. The retry branch calls
    // ExecFollow again, which sets it anew.
    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
    FriendFollowSendParam param = new FriendFollowSendParam();
    param.friendUserId = this.friendUserId;
    Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, param,
      delegate(FriendFollowModel ret){
        switch(ret.Error){
        case App.Network.Error.None:
          Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
          this.OnFollow.Invoke();
          this.SwitchFollowButton(true);
          break;
        // Follow-limit and follower-limit errors only show an OK dialog. The buttons keep their
        // state, so the follow button stays available.
        case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
          Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.OK,
            ret.Error,
            (Dialog.Result res)=>{
              Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            }
          );
          break;
        case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
          Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.OK,
            ret.Error,
            (Dialog.Result res)=>{
              Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            }
          );
          break;
        // Any other error offers a retry. Yes reruns ExecFollow with the same friendUserId, and No
        // switches to the Fatal out-game scene.
        default:
          Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.YesNo,
            ret.Error,
            (Dialog.Result sel)=>{
              if (sel == Dialog.Result.Yes)
                ExecFollow();
              else
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }
          );
          break;
        }
      }
    );
  }


  private void ExecUnfollow() {
    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
    FriendUnfollowSendParam param = new FriendUnfollowSendParam();
    param.friendUserId = this.friendUserId;
    Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(FriendUnfollowModel.URL, param,
      delegate(FriendUnfollowModel ret){
        switch(ret.Error){
        case App.Network.Error.None:
          Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
          this.OnUnFollow.Invoke();
          this.SwitchFollowButton(false);
          break;
        // A database error on unfollow shows an OK dialog and leaves the buttons as they are.
        case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
          Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.OK,
            ret.Error,
            (Dialog.Result res)=>{
              Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            }
          );
          //フォローは外部から取得し直して更新するので、ここではしない
          break;
        // Other errors work as in ExecFollow: Yes retries the unfollow, and No changes to the
        // Fatal scene.
        default:
          Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.YesNo,
            ret.Error,
            (Dialog.Result sel)=>{
              if (sel == Dialog.Result.Yes)
                ExecUnfollow();
              else
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }
          );
          break;
        }
      }
    );
  }
}
