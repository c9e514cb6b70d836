/// <summary>
/// Holds the outcome of an asynchronous operation. Done marks it finished with a success flag and,
/// optionally, a result, which IsDone, IsSucceeded and Result then report. Done(bool) leaves Result
/// unchanged.
/// </summary>
public class Promise<T>
{
    private bool done = false;
    private bool success = false;

    public Promise()
    {
        done = false;
    }

    public T Result { get; private set; }

    public void Done(bool success, T result)
    {
        this.done = true;
        this.success = success;
        this.Result = result;
    }

    public void Done(bool success)
    {
        this.done = true;
        this.success = success;
    }

    public bool IsDone()
    {
        return done;
    }
    public bool IsSucceeded()
    {
        return success;
    }
}
