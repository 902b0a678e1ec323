using System;
using System.Collections;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs work on a background thread. A coroutine yields the enumerator run returns and resumes on
/// the main thread once the work is done.
/// </summary>
public class ThreadJob
{
    public ThreadJob(MonoBehaviour owner)
    {
    }

    public IEnumerator run(Action work)
    {
        Thread thread = new Thread(() => work());
        thread.IsBackground = true;
        thread.Start();
        while (thread.IsAlive)
        {
            yield return null;
        }
    }
}
