using System.Diagnostics;

/// <summary>
/// Time spent in one profiled section (see MProfile.Begin/End): calls counted and seconds summed.
/// </summary>
public class ProfilerRecording
{
    public readonly string id;
    private int count;
    private long ticks;
    private readonly Stopwatch watch = new Stopwatch();

    public ProfilerRecording(string id)
    {
        this.id = id;
    }

    public void Start()
    {
        watch.Reset();
        watch.Start();
    }

    /// <summary>
    /// Ends the current call; a Stop without a Start adds nothing.
    /// </summary>
    public void Stop()
    {
        if (!watch.IsRunning)
            return;
        watch.Stop();
        ticks += watch.ElapsedTicks;
        ++count;
    }

    public void Reset()
    {
        watch.Reset();
        ticks = 0;
        count = 0;
    }

    public int Count
    {
        get { return count; }
    }

    public float Seconds
    {
        get { return (float)((double)ticks / Stopwatch.Frequency); }
    }
}
