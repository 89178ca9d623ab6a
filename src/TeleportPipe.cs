/*
 * Carries an object through a pipe along a path. The object is handed to a path mover by message
 * and the game is paused. At the path's end the object is released, sent to another scene or
 * passed to a linked pipe. An entering pipe waits for the interact touch button and prompts for
 * it, while an exiting pipe takes control at once and runs the path backwards. A level load in the
 * active scene releases any held object.
 */
using UnityEngine;
using UnityEngine.Events;

public class TeleportPipe : MonoBehaviour
{
    [System.Serializable]
    public class EnterPipeEvent : UnityEvent { };
    [System.Serializable]
    public class ExitPipeEvent : UnityEvent { };

    public FollowPath               pathMover = null;
    public enum TeleportMode
    {
        Enter,
        Exit
    }
    public TeleportMode teleportMode = TeleportMode.Enter;
    public SceneController          sceneController = null;
    public SceneController.SceneSpawnParam      teleportToScene;
    public TeleportPipe             teleportToPipe = null;
    public EnterPipeEvent           enterPipe;
    public ExitPipeEvent            exitPipe;

    GameObject          externalRequested = null;
    GameObject          externalControled = null;
    UITouchInteract     touchInteract = null;

    void Awake()
    {
        if ( UIManager.Instance != null )
        {
            // The interact touch area is found by its control index in the UI manager; without it,
            // an entering pipe can never take control.
            touchInteract = UIManager.Instance.touchArea[ (int)UITouchArea.UIControl.Interact ] as UITouchInteract;
        }

        // OnPathEnd decides what happens when the mover reaches the end of its path.
        pathMover.pathEnd.AddListener( OnPathEnd );
    }

    void OnEnable()
    {
        Messenger.AddListener( gameObject, "LoadLevel", OnLoadLevel );
    }

    void OnDisable()
    {
        Messenger.RemoveListener( gameObject, "LoadLevel", OnLoadLevel );
    }

    void Update()
    {
        bool press = false;
        if ( touchInteract != null && touchInteract.TouchedUp() && touchInteract.TouchActionId == UITouchAction.TouchActionId.EnterPipe )
        {
            press = true;
        }

        // The request is cleared every frame below, so it must be repeated each frame to keep the
        // prompt shown; if the button is released that frame, control is taken instead.
        if ( externalRequested != null )
        {
            if ( teleportMode == TeleportMode.Enter )
            {
                if ( press )
                {
                    ExternalControl( externalRequested );
                }
                else if ( touchInteract != null )
                {
                    touchInteract.RequestAction( UITouchAction.TouchActionId.EnterPipe );
                }
            }
            externalRequested = null;
        }
    }

    public void RequestControl( Collider2D col )
    {
        RequestControl( col.gameObject );
    }

    public void RequestControl( GameObject control )
    {
        if ( teleportMode == TeleportMode.Exit )
        {
            ExternalControl( control );
        }
        else
        {
            // Enter mode only stores the request; Update decides whether to take control.
            externalRequested = control;
        }
    }

    void ExternalControl( GameObject controled )
    {
        // Only one object can be held at a time; later requests are ignored until release.
        if ( controled != null && externalControled == null )
        {
            enterPipe.Invoke();
            pathMover.enabled = true;
            // The value 1 runs the path forwards for entering and -1 runs it backwards for
            // exiting.
            pathMover.directionPath = ( teleportMode == TeleportMode.Enter ) ? 1 : -1;
            pathMover.Reset();
            Messenger.Send<GameObject, bool>( controled, "ExternalControl", pathMover.gameObject, true );
            externalControled = controled;

            if ( teleportMode == TeleportMode.Enter )
            {
                AudioManager.Instance.Play( "TELEPORT", null );
            }

            // This pause is undone only by ReleaseControl.
            GameManager.Instance.PauseGame( true );
        }
    }

    public void ReleaseControl()
    {
        if ( externalControled != null )
        {
            Messenger.Send<GameObject, bool>( externalControled, "ExternalControl", gameObject, false );
            externalControled = null;
            externalRequested = null;
            pathMover.enabled = false;

            GameManager.Instance.PauseGame( false );
        }
    }

    void OnLoadLevel()
    {
        // is this the active scene ? ( likely was unpaused by pause menu return )
        if ( GameManager.Instance == null || !GameManager.Instance.isLoadedLevelAdditive )
        {
            if ( externalControled != null )
            {
                Transform myTransform = externalControled.transform;
                // The position is read before release and written back after, so the object ends
                // where it was when the load began.
                Vector3 pos = myTransform.position;

                ReleaseControl();

                myTransform.position = pos;
            }
        }
    }

    void OnPathEnd()
    {
        if ( externalControled == null ) return;

        exitPipe.Invoke();

        if ( teleportMode == TeleportMode.Enter )
        {
            // A scene name takes precedence over a linked pipe.
            if ( teleportToScene.scene.Length > 0 )
            {
                SceneController.spawnParam = teleportToScene;
                sceneController.LoadScene( teleportToScene.scene );
            }
            else if ( teleportToPipe != null )
            {
                // HACK: releasing / requesting control here 
                GameObject tempControl = externalControled;
                ReleaseControl();

                // The linked pipe is switched to Exit so that RequestControl takes control at once
                // and plays its path backwards; it goes back to Enter when its own path ends.
                teleportToPipe.teleportMode = TeleportMode.Exit;
                teleportToPipe.RequestControl( tempControl );
            }
        }
        else
        {
            ReleaseControl();
            teleportMode = TeleportMode.Enter;
        }
    }
}
