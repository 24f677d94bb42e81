/*
 * Bucket use: the peak comes only after AttackProgress rises past 0.5 and drops back again. It
 * then collects the single DropBase under the crosshair, counting trigger colliders, toward the
 * animator's position.
 */
using System.Collections;
using UnityEngine;
[CreateAssetMenuAttribute(menuName = "ScriptableObjects/BucketAttack")]
public class BucketAttack : AttackWeapon
{
    public override GameItems.AttackType Type => GameItems.AttackType.Bucket;

    public override void OnBegin()
    {
        
    }

    public override IEnumerator WaitForPeak(Animator Animator)
    {
        Animator.SetBool("IsAttack", true);
        while (Animator.GetFloat("AttackProgress") < 0.5f)
        {
            yield return null;
        }
        while (Animator.GetFloat("AttackProgress") > 0.5f)
        {
            yield return null;
        }
        Animator.SetBool("IsAttack", false);
    }

    public override IEnumerator OnPeak()
    {
        if (_attack.GetHitted<GameItems.DropBase>(CrossHairUIController.Instance.attackRay, out RaycastHit hit, 0.3f, QueryTriggerInteraction.Collide) is GameItems.DropBase drop)
        {
            // A drop is collected when it is pickup-able or has a nonzero PickupTime; otherwise
            // only a log line is written, and this attack never wears anything down.
            if (drop.IsPickupAble || drop.PickupTime != 0)
                drop.GetDrop(_attack.Animator.transform.position);
            else
                Debug.Log("drop not inited");
        }
        else
            Debug.Log("drop not found");
        yield break;
    }
}
