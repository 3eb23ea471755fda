/*
 * Base controller that attaches an AIRuntimeController to its GameObject and hands it an
 * AIController asset. A path is resolved through ResourceManager first, then Unity Resources. The
 * runtime component is found or added on the first setup and reused by later setups.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// AISystem で考えるコントローラーの基底. AIRuntimeController を持ち、AIアセットを読み込んで動かす.
/// </summary>
public class AIControllerBase : ControllerBase {
    public AIRuntimeController aiRuntimeController = null;

    // AIアセットを読み込む（ダウンロードして読み込み済みのバンドル "Data/AISystem/..." か、アプリの Resources）
    protected AIController GetAIController(string path) {
        AIController controller = Singleton<ResourceManager>.I.Load(path) as AIController;
        // If both lookups fail, null is passed on to SetupAIController.
        return controller != null ? controller : Resources.Load(path) as AIController;
    }

    // AI設定（アセットのパス）
    public void SetupAIController(string path) {
        this.SetupAIController(this.GetAIController(path));
    }

    // AI設定（読み込み済みのAI）
    public void SetupAIController(AIController controller) {
        if (this.aiRuntimeController == null) {
            this.aiRuntimeController = this.gameObject.GetComponent<AIRuntimeController>();
            if (this.aiRuntimeController == null) {
                this.aiRuntimeController = this.gameObject.AddComponent<AIRuntimeController>();
            }
        }
        // Each setup call replaces the previous AI before SetAIController runs.
        this.aiRuntimeController.originalController = controller;
        this.aiRuntimeController.SetAIController();
    }
}
