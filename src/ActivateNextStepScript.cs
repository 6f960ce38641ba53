/*
 * Hides the optional disable_target, shows target, and plays target's UITweener forward when
 * target has one, so the newly shown step can animate in.
 */
using UnityEngine;

public class ActivateNextStepScript : MonoBehaviour
{
    public GameObject disable_target;
    public GameObject target;

    public void Execute()
    {
        // disable_target may be left unassigned; target is used without a check.
        if (disable_target != null)
        {
            disable_target.SetActive(false);
        }

        target.SetActive(true);

        UITweener animation = target.GetComponent<UITweener>();
        if (animation != null)
        {
            target.GetComponent<UITweener>().PlayForward();
        }
    }
}
