/*
 * Groups a player's skinned mesh parts (a combined mesh and the head, body and rider parts) so
 * they can be shown or hidden together, or hidden on another renderer only where the two overlap.
 * Any part may be null, and each method skips null parts.
 */
using UnityEngine;

/// <summary>
/// PlayerModel用の実際のモデルバンドル
/// </summary>
public class PlayerModelRenderer : IModelRenderer
{
    // メッシュレンダラ
    public SkinnedMeshRenderer combinedSkinnedMesh = null;
    public SkinnedMeshRenderer head;
    public SkinnedMeshRenderer body;
    public SkinnedMeshRenderer rider;

    /// <summary>
    /// Toggles the GameObject of each assigned part.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if(combinedSkinnedMesh != null) combinedSkinnedMesh.gameObject.SetActive(isActive);
        if (head != null) head.gameObject.SetActive(isActive);
        if (body != null) body.gameObject.SetActive(isActive);
        if (rider != null) rider.gameObject.SetActive(isActive);

    }
    /// <summary>
    /// 指定したモデルレンダラと重なる部位を無効にする
    /// </summary>
    public void SetActiveExclusively(IModelRenderer src)
    {
        // All of this renderer's parts are shown first; the source is only changed when it is also
        // a PlayerModelRenderer.
        SetActive(true);

        // The source hides a part only when both renderers have that part, so parts this renderer
        // lacks stay visible.
        PlayerModelRenderer player = src as PlayerModelRenderer;
        if (player == null) return;

        if (head != null && player.head != null) player.head.gameObject.SetActive(false);
        if (body != null && player.body != null) player.body.gameObject.SetActive(false);
        if (rider != null && player.rider != null) player.rider.gameObject.SetActive(false);
        // The source's combined mesh is hidden whenever it exists, regardless of this renderer's
        // parts.
        if (player.combinedSkinnedMesh != null) player.combinedSkinnedMesh.gameObject.SetActive(false);
    }

    /// <summary>
    /// Assigned parts are packed from index 0 in the order combined, head, body, rider.
    /// </summary>
    public SkinnedMeshRenderer[] GetMeshRenderers()
    {
        // The array always has four slots; with only head and body set, slots 2 and 3 stay null.
        SkinnedMeshRenderer[] meshRenderers = new SkinnedMeshRenderer[4];
        int index = 0;
        if (combinedSkinnedMesh != null)
        {
            meshRenderers[index] = combinedSkinnedMesh;
            index++;
        }
        if (head != null)
        {
            meshRenderers[index] = head;
            index++;
        }
        if (body != null)
        {
            meshRenderers[index] = body;
            index++;
        }
        if (rider != null)
        {
            meshRenderers[index] = rider;
            index++;
        }

        return meshRenderers;
    }
}
