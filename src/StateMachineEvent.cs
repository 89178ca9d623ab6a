/*
 * Relays an Animator state's enter, exit and update callbacks to C# events, so other scripts can
 * react to state changes by subscribing instead of writing their own state machine behaviour.
 */
using UnityEngine;

public class StateMachineEvent : StateMachineBehaviour
{
    public delegate void StateEventHandler( Animator animator, AnimatorStateInfo stateInfo, int layerIndex );
    public event StateEventHandler OnStateEntered;
    public event StateEventHandler OnStateExited;
    public event StateEventHandler OnStateUpdated;

    override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        // The event is null while nobody has subscribed, so each callback checks before raising
        // it.
        if ( OnStateEntered != null )
        {
            OnStateEntered( animator, stateInfo, layerIndex );
        }
    }

    override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        if ( OnStateExited != null )
        {
            OnStateExited( animator, stateInfo, layerIndex );
        }
    }

    override public void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        if ( OnStateUpdated != null )
        {
            OnStateUpdated( animator, stateInfo, layerIndex );
        }
    }
}
