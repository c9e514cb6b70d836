/*
 * Coroutine yield instruction that keeps waiting until the wrapped Promise is marked done, whether
 * or not it succeeded.
 */
using UnityEngine;

public class WaitForPromise<T> : CustomYieldInstruction
{
    Promise<T> Promise;

    public WaitForPromise(Promise<T> Promise)
    {
        this.Promise = Promise;
    }
    public override bool keepWaiting
    {
        get { return !this.Promise.IsDone(); }
    }
}
