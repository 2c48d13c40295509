/*
 * A coroutine that waits a span of real time, unaffected by Time.timeScale, checking once per
 * frame.
 */
using UnityEngine;
using System.Collections;

public class WaitForRealtimeSeconds
{
    public static IEnumerator Run(float seconds)
    {
        float endTime = Time.realtimeSinceStartup + seconds;
        
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return 0;
        }
    }
}
