/*
 * Provides two stopwatches: one runs on scaled game time, and one runs on unscaled time that keeps
 * counting while the time scale is zero. Negative infinity marks a stopped timer, which reports
 * zero elapsed and not running.
 */
using UnityEngine;

public class Timer
{
    float start = Mathf.NegativeInfinity;

    public float elapsed
    {
        get
        {
            if ( start > Mathf.NegativeInfinity ) return Time.time - start;

            return 0.0f;
        }
        set
        {
            // Setting elapsed starts the timer as if it had started that long ago: at time 12,
            // setting 2 puts start at 10.
            start = Time.time - value;
        }
    }

    public bool running
    { 
        get
        {
            return start > Mathf.NegativeInfinity;
        }
    }

    public void Reset()
    {
        start = Time.time;
    }

    public void Start()
    {
        // Start leaves a running timer alone; Reset restarts it.
        if ( start == Mathf.NegativeInfinity )
        {
            Reset();
        }
    }

    public void Stop()
    {
        start = Mathf.NegativeInfinity;
    }
}

public class UnscaledTimer
{
    float start = Mathf.NegativeInfinity;

    public float elapsed
    {
        get
        {
            if ( start > Mathf.NegativeInfinity ) return Time.unscaledTime - start;

            return 0.0f;
        }
        set
        {
            // Same rule as the scaled timer, on unscaled time.
            start = Time.unscaledTime - value;
        }
    }

    public bool running
    {
        get
        {
            return start > Mathf.NegativeInfinity;
        }
    }

    public void Reset()
    {
        start = Time.unscaledTime;
    }

    public void Start()
    {
        if ( start == Mathf.NegativeInfinity )
        {
            Reset();
        }
    }

    public void Stop()
    {
        start = Mathf.NegativeInfinity;
    }
}
