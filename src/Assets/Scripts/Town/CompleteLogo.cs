/*
 * Shows a level-up or build-complete logo over a town building and keeps it attached to that
 * building on screen. PlayLogo picks the anchor transform, waits for the camera move, chooses one
 * of two animations and the level digits, then stays visible until the animation ends. LateUpdate
 * and UpdatePosition map the anchor from the 3D camera into the 2D UI camera every frame, so
 * PlayLogo must set the target before the logo is shown.
 */
using UnityEngine;
using System.Collections;

public class CompleteLogo : MonoBehaviour
{
    [SerializeField] private Logo upgradeLogo;
    [SerializeField] private Logo completeLogo;

    [SerializeField] private UISprite numSprite1;
    [SerializeField] private UISprite numSprite2;

    Building targetBuilding = null;
    Transform centerTransform = null;

    public IEnumerator PlayLogo(Building target)
    {
        this.gameObject.SetActive(false);

        targetBuilding = target;

        // A child named town_scalePivot is used as the anchor when present, and the model root
        // otherwise.
        centerTransform = targetBuilding.ModelObject.transform.FindChild("town_scalePivot");
        if (centerTransform == null)
        {
            centerTransform = targetBuilding.ModelObject.transform;
        }

        UpdatePosition();
        // The logo stays hidden for as long as the main camera takes to move.
        yield return new WaitForSeconds(Singleton<TownManager>.I.MainCamera.posLerpTime);

        Animation playAnimation = null;
        // Level 1 shows the complete logo; any other level shows the upgrade logo.
        if (target.Info.bLevel == 1)
        {
            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
            this.upgradeLogo.animation.gameObject.SetActive(false);
            this.completeLogo.animation.gameObject.SetActive(true);
            playAnimation = completeLogo.animation;
        }
        else
        {
            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_done, false);
            this.upgradeLogo.animation.gameObject.SetActive(true);
            this.completeLogo.animation.gameObject.SetActive(false);
            playAnimation = upgradeLogo.animation;
        }
        playAnimation.Play(playAnimation.clip.name);

        if (10 > target.Info.bLevel)
        {
            numSprite1.gameObject.SetActive(true);
            numSprite2.gameObject.SetActive(false);

            // Levels below 10 use one digit sprite, e.g. level 7 gives townfont_07.
            numSprite1.spriteName = "townfont_0" + target.Info.bLevel.ToString();
        }
        else
        {
            numSprite1.gameObject.SetActive(true);
            numSprite2.gameObject.SetActive(true);

            // Two-digit levels split into tens and units, e.g. 23 gives townfont_02 and
            // townfont_03.
            numSprite1.spriteName = "townfont_0" + (target.Info.bLevel / 10).ToString();
            numSprite2.spriteName = "townfont_0" + (target.Info.bLevel % 10).ToString();
        }

        UpdatePosition();
        this.gameObject.SetActive(true);

        while(playAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        this.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        UpdatePosition();
    }

    void UpdatePosition()
    {
        Vector3 worldPos = centerTransform.position;
        // The logo sits above the anchor by the model's collider height plus 2 world units.
        worldPos.y += targetBuilding.ModelObject.GetComponent<BoxCollider>().size.y + 2;

        // Goes from world to viewport in the 3D camera, then from viewport to world in the 2D
        // camera, and z is flattened to 0 for the UI.
        Vector3 viewportPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);

        Vector3 uiPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewportPos);
        uiPos.z = 0;

        this.transform.position = uiPos;
    }
}
