/// <summary>
/// Builds a state on the given FSM that plays a tk2d animation and hands over to toState once
/// playback ends. Entering plays the named clip, or the animator's current one when clipName is
/// null, and shows the object; each update advances it by the FSM's delta time; exiting stops and
/// hides it.
/// </summary>
public static class FSMStates
{
    public static FSM.State AnimationState(FSM fsm, tk2dSpriteAnimator animator, FSM.State toState, string clipName = null)
    {
        // "Run" gives "AnimState-Run"; null gives "AnimState".
        string stateName = string.Format("AnimState{0}{1}",
            clipName != null ? "-" : string.Empty, clipName != null ? clipName : string.Empty);

        FSM.State state = fsm.NewState(stateName);
        state.onEnter = s =>
        {
            if (clipName != null)
            {
                animator.Play(clipName);
            }
            else
            {
                animator.Play();
            }

            animator.gameObject.SetActive(true);
        };

        state.onUpdate = s =>
        {
            animator.UpdateAnimation(s.fsm.DeltaTime);
        };

        state.onExit = s =>
        {
            animator.Stop();
            animator.gameObject.SetActive(false);
        };

        state.AddTransition(new FSM.Transition()
        {
            to = toState,
            condition = (from, to) => !animator.Playing
        });
        return state;
    }
}
