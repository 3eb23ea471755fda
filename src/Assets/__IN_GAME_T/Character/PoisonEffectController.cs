/*
 * On Awake, adds a PoisonEffect to each renderer under the first child Animator that lacks one. It
 * then wraps that animator's controller in an AnimatorOverrideController whose first clip is
 * replaced by a poison animation loaded from Resources.
 */
using UnityEngine;

public class PoisonEffectController : MonoBehaviour
{
    void Awake()
    {
        var animator = GetComponentInChildren<Animator>();

        var childs = animator.GetComponentsInChildren<Renderer>();

        for (int i = 0, imax = childs.Length; i < imax; ++i)
        {
            if (childs[i].gameObject.GetComponent<PoisonEffect>() == null)
            {
                childs[i].gameObject.AddComponent<PoisonEffect>();
            }
        }

        var clip = Resources.Load("Effect/poison_animation2") as AnimationClip;

        AnimatorOverrideController overrideController = new AnimatorOverrideController();

        overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;

        var anim = overrideController.clips;

        // Only the first clip pair is replaced; any other states keep their original clips.
        anim[0].overrideClip = clip;

        // Writing the array back is what applies the override to the controller.
        overrideController.clips = anim;

        animator.runtimeAnimatorController = overrideController;
    }
}
