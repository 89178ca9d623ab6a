using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves this object along a spline in real time (the game is paused while it carries something)
/// and fires pathEnd once on reaching the end. directionPath -1 runs the spline backwards.
/// </summary>
public class FollowPath : MonoBehaviour
{
    public Spline spline;
    // Seconds to run the whole spline.
    public float duration = 1f;
    public int directionPath = 1;
    public UnityEvent pathEnd;

    float t;
    bool ended;

    /// <summary>
    /// Back to the start of the run (the spline's end when going backwards), placed at once.
    /// </summary>
    public void Reset()
    {
        t = ( directionPath > 0 ) ? 0f : 1f;
        ended = false;
        UpdatePosition();
    }

    void Update()
    {
        if ( ended ) return;

        t = Mathf.Clamp01( t + directionPath * Time.unscaledDeltaTime / duration );
        UpdatePosition();

        if ( ( directionPath > 0 && t >= 1f ) || ( directionPath < 0 && t <= 0f ) )
        {
            ended = true;
            pathEnd.Invoke();
        }
    }

    void UpdatePosition()
    {
        Vector3 position, tangent;
        spline.GetSplinePositionAndTangent( t, out position, out tangent );
        transform.position = position;
    }
}
