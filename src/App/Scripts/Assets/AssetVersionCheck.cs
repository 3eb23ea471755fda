/*
 * Runs the startup check that asset bundle versions are current and that the bundles needed at
 * launch are already cached. CheckVersionStartupDownloadBundles is a coroutine. It first requests
 * the version list, retrying through a Yes/No dialog, and waits for the global data manager's
 * update request. It stops if the NGUI atlas is flagged outdated, then loads the startup list file
 * and checks each listed directory against the cache. A stale or uncached item opens a dialog that
 * soft-resets the game. Request or load errors switch to the fatal scene. onComplete gets true
 * only when every check passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public class AssetVersionCheck : MonoBehaviour
{

    public IEnumerator CheckVersionStartupDownloadBundles(UnityEngine.Object owner, Action<bool> onComplete)
    {
        bool isSuccess = false;

        // AsetBundleのバージョンを確認する
        bool isExec = true;
        // The callback may fire on a later frame, so the captured flag is polled once per frame;
        // if it fires at once, the loop is skipped.
        RequestAssetBundleVersionList((bool ret) =>
        {
            isSuccess = ret;
            isExec = false;
        });
        while (isExec)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!isSuccess)
        {
            // onComplete is not invoked on this path; the fatal scene takes over.
            ChangeFatalScene();
            yield break;
        }

        // UpdateAssetBundleVersionComplete通知を投げる
        isExec = true;
        Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
        {
            isExec = false;
        });
        while (isExec)
        {
            yield return new WaitForEndOfFrame();
        }

        // NGUIAtlasのバージョンを確認する
        if (Singleton<GlobalDataManager>.I.IsNGUIAtlasOutdated)
        {
            // The flag is raised in AssetBundleVersionInfo when an NGUIAtlas line's version
            // differs from the one parsed before it.
            ShowAssetBundleVersionUpDialog();
            onComplete.Invoke(false);
            yield break;
        }
        
        //※ここまでで 起動直後に一括ダウンロードするバンドルのリストは取得済み

        //起動直後に一括ダウンロードするバンドルファイルをダウンロードする
        var listPath = AssetModel.List.BulkDownload.GetStartupAssetPath();
        // When bundles are in use, the startup list itself must already be cached; otherwise the
        // user goes through the version-up dialog.
        if (NetworkManager.UseAssetBundle && !NetworkManager.IsCached(listPath))
        {
            ShowAssetBundleVersionUpDialog();
            onComplete.Invoke(false);
            yield break;
        }

        //リストのロード
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            listPath, owner, (AssetModel asset) =>
            {
                // A load error goes to the fatal scene without calling onComplete.
                if (asset.error != 0)
                {
                    ChangeFatalScene();
                    return;
                }

                var downloaDirList = new List<string>();

                var lines = (asset.asset as TextAsset).text.Split('\n');
                var globalDataManager = Singleton<GlobalDataManager>.I;

                bool isLoadSeAsset;
                foreach (var line in lines)
                {
                    //空行を無視
                    if (string.IsNullOrEmpty(line)) continue;

                    // Lines are compared whole. 'Effect' is always skipped, and the sound
                    // directory is skipped when the config turns SE asset loading off.
                    isLoadSeAsset = (line == AssetModel.Sound.GetDirectoryPath());
                    //EffectディレクトリとSEが無効化されている場合は無視
                    if (line == "Effect" || (isLoadSeAsset && !globalDataManager.m_Config.IsSEAssetLoad)) continue;

                    //ディレクトリのリストにを追加
                    var dirPath = line;
                    downloaDirList.Add(dirPath);
                }

                //ディレクトリがキャッシュ済みか確認する
                if (downloaDirList.Count > 0)
                {
                    // The first uncached directory ends the check with false. With an empty list
                    // or UseAssetBundle off, the result is true.
                    foreach (var dir in downloaDirList)
                    {
                        if (NetworkManager.UseAssetBundle && !NetworkManager.IsCached(dir))
                        {
                            ShowAssetBundleVersionUpDialog();
                            onComplete.Invoke(false);
                            return;
                        }
                    }
                }

                onComplete.Invoke(true);
            }, true, false, true, false));
    }

    private void ChangeFatalScene()
    {
        // If neither manager is valid, nothing happens.
        if (Singleton<OutGameManager>.IsValid())
            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
        else if(Singleton<InGameManager>.IsValid())
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
    }

    private void ShowAssetBundleVersionUpDialog()
    {
        if (Singleton<UIManager>.IsValid())
        {
            // SoftReset(false) runs on whatever result closes the dialog; without a UIManager the
            // fatal scene is used instead.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.OK,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DETECTION_STARTUPDOWNLOADDATA_VERSIONUP),
                (Dialog.Result r) => { Singleton<GlobalDataManager>.I.SoftReset(false); },
                false
                );
        }
        else
        {
            ChangeFatalScene();
        }
    }

    /// <summary>
    /// AssetBundleのバージョンリストをリクエスト
    /// </summary>
    public void RequestAssetBundleVersionList(System.Action<bool> onComplete)
    {
        Singleton<NetworkManager>.I.Request(
            AssetBundleVersionModel.URL,
            (AssetBundleVersionModel ret) =>
            {
                var error = ret.Error;
                if (error != Error.Success)
                {

                    // Each Yes sends a new request with the same onComplete, so retries repeat
                    // until success or No, and onComplete is called only when that chain ends.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        (Dialog.Result result) =>
                        {
                            if (result == Dialog.Result.Yes)
                            {
                                RequestAssetBundleVersionList(onComplete);
                            }
                            else
                            {
                                onComplete(false);
                            }
                        });
                }
                else
                {
                    onComplete(true);
                }
            },
            string.Empty);
    }
}
