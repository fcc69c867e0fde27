/*
 * Animator state hook that caches the state's Character on entry and clears its IsAttacking flag
 * when the state exits.
 */
using UnityEngine;

public class BattleAnimator : StateMachineBehaviour {
    private Character owner;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
        owner = animator.GetComponent<Character>();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
        owner.IsAttacking = false;
    }
}
