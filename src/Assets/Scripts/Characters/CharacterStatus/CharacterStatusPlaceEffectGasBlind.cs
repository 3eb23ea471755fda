/*
 * Gas place effect that narrows the local player's view. It reads a sight radius and an overlay
 * color from the hit, builds a screen overlay and masks the minimap. The overlay follows the
 * component's enable and disable. On destroy, the radius tweens back out before removal, and
 * minimap masking returns to the stage's own setting.
 */
using UnityEngine;

public class CharacterStatusPlaceEffectGasBlind : CharacterStatusPlaceEffect
{
    public const int StatusEffectNo = 0;
    private ScreenEffect_PlaceEffectGasBlind screenEffect;  // 画面エフェクト
    /// <summary>
    /// Sight radius the overlay narrows to; 6.0 unless hit.num0 is positive.
    /// </summary>
    private float sightDistance = 6.0f;

    public override void SetupDerivation(Character owner, AttackTable.HitData hit, bool hostFlag)
    {
        base.SetupDerivation(
            (int)Refer.Status.PlaceEffectGasBlind,
            owner,
            hit,
            StatusEffectNo,
            hostFlag);

        if (0 < hit.num0)
        {
            // num0 is in hundredths: 450 gives 4.5.
            sightDistance = hit.num0 * 0.01f;
        }

        SetupScreenEffect();

        if (screenEffect != null)
        {
            // num1 packs red, green and blue as three-digit decimal groups on a 0-255 scale. For
            // example, 255128064 gives r 255/255, g 128/255 and b 64/255. A negative value uses
            // the overlay's default color.
            if (hit.num1 >= 0)
            {
                float r = ((hit.num1 / 1000000) % 1000) / 255.0f;
                float g = ((hit.num1 / 1000) % 1000) / 255.0f;
                float b = ((hit.num1 / 1) % 1000) / 255.0f;

                screenEffect.SetColor(new Color(r, g, b), false);
            }
            else
            {
                screenEffect.SetDefaultColor();
            }
        }
    }

    /// <summary>
    /// Empty override, so the base countdown never runs for this status.
    /// </summary>
    protected override void UpdateTimer()
    {
    }

    private void SetupScreenEffect()
    {
        if (owner == null)
        {
            return;
        }

        // Only the locally controlled player gets the overlay and minimap masking.
        Player player = Singleton<CharacterManager>.I.myChara as Player;
        if (player != owner)
        {
            return;
        }

        // The overlay is built once; a repeat setup only reapplies the minimap mask.
        if (screenEffect == null)
        {
            screenEffect = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/ScreenEffectPlaceEffectGasBlind"))).GetComponent<ScreenEffect_PlaceEffectGasBlind>();
            screenEffect.transform.parent = Singleton<UIManager>.I.UIScreenEffect.transform;
            screenEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 9.0f);
            screenEffect.transform.localRotation = Quaternion.identity;
            screenEffect.transform.localScale = Vector3.one;
            screenEffect.parentPanel = Singleton<InGameManager>.I.InGameUI.panel;
            screenEffect.owner = owner;

            GameObject go = screenEffect.gameObject;
            // Tweens the visible radius from 30 down to sightDistance, calling OnUpdateEffect on
            // the overlay at each step.
            iTween.ValueTo(
                go,
                iTween.Hash(
                    "from", 30.0f,
                    "to", sightDistance,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnUpdateEffect",
                    "onupdatetarget", go));
        }

        Singleton<InGameManager>.I.InGameUI.MiniMap.SetupMapMasking(true);
    }

    public override void CleanupScreenEffect()
    {
        if (Singleton<InGameManager>.IsValid() && (screenEffect != null))
        {
            // User-controlled owners tween the radius back out to 30 and remove the overlay when
            // the tween completes; other owners remove it at once.
            if ((owner != null) && (owner.controller != null) && owner.controller.IsUser())
            {
                screenEffect.gameObject.SetActive(true);
                GameObject go = screenEffect.gameObject;
                iTween.ValueTo(
                    go,
                    iTween.Hash(
                        "from", sightDistance,
                        "to", 30.0f,
                        "easetype", iTween.EaseType.easeOutQuad,
                        "onupdate", "OnUpdateEffect",
                        "onupdatetarget", go,
                        "oncomplete", "OnCompleteRemove",
                        "oncompletetarget", go));
            }
            else
            {
                screenEffect.OnCompleteRemove();
            }
        }

        // Cleared on every path, so a later OnEnable builds a new overlay.
        screenEffect = null;

        Player player = Singleton<CharacterManager>.I.myChara as Player;
        if (player != owner)
        {
            return;
        }

        if (Singleton<InGameManager>.IsValid() && Singleton<StageManager>.IsValid())
        {
            // Restores masking to what the current stage asks for instead of switching it off.
            Singleton<InGameManager>.I.InGameUI.MiniMap.SetupMapMasking(Singleton<StageManager>.I.CurrentStage.data.IsHideMapStage);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (screenEffect != null)
        {
            screenEffect.gameObject.SetActive(true);
        }
        else
        {
            SetupScreenEffect();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (screenEffect != null)
        {
            screenEffect.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        if (null != screenEffect)
        {
            // Stops running tweens before cleanup starts the fade-out tween.
            iTween.Stop(screenEffect.gameObject);
        }

        base.OnDestroy();
        CleanupScreenEffect();
    }
}
