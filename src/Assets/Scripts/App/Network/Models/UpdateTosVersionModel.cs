/*
 * Reports the user's agreed play version to the server and, on success, records the acceptance
 * locally. RequestIfNeed posts only when GlobalDataManager's agreement version is above 1;
 * otherwise it calls onComplete at once. Request wraps that same version in a PostParameter.
 * FrontalCollider on the common UI is switched on while the post is in flight and switched off
 * again in the response handler. A network error opens a yes/no dialog: Yes resends the same
 * parameters and anything else changes to the fatal out-game scene, so on that path onComplete
 * runs only after a post without a network error.
 */
using System;
using App.Network;

public class UpdateTosVersionModel : BaseModel
{
    private const string URL = "/ajax/user/update-tos-version";


    public class TermsOfService
    {
        public string   url;
        public int      version;
        public string   date;
        public bool     showDialog;
    }

    public ReceiveParameter result;

    public class PostParameter
    {
        public int tosVersion;

        private PostParameter() {}

        public PostParameter( int version )
        {
            this.tosVersion = version;
        }
    }

    public class ReceiveParameter
    {
        public int success;
    }

    public static void RequestIfNeed( Action onComplete )
    {
        if ( Singleton<GlobalDataManager>.I.GetAgreementPlayVersion() > 1 )
        {
            // 第二弾以前のプレイに合意する情報が含まれている場合のみ実行する
            Request( onComplete );
        }
        else
        {
            onComplete();
        }
    }

    public static void Request( Action onComplete )
    {
        Request( new PostParameter( Singleton<GlobalDataManager>.I.GetAgreementPlayVersion() ), onComplete );
    }

    private static void Request( PostParameter postParam, Action onComplete )
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<PostParameter, UpdateTosVersionModel>(URL, postParam, network =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if ( network.Error == Error.None )
            {
                // 記録が成功してるっぽい時は、利用規約の同意情報を更新しておく
                if ( network.result.success == 1)
                {
                    Singleton<GlobalDataManager>.I.OnAcceptAgreementPlay();
                }

                // Called even when success is not 1.
                onComplete();
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, network.Error,(result) =>
                {
                    if (result == Dialog.Result.Yes)
                        Request(postParam, onComplete);
                    else
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);

                });
            }
        }, string.Empty);
    }
}
