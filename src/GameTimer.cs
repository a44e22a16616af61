/*
 * One-shot countdown polled by callers: the constructor starts a System.Timers.Timer, whose
 * handler sets the Elapsed flag and stops the timer; Reset clears the flag and restarts the timer,
 * and Dispose releases it.
 */
using System;
using System.Timers;

public class GameTimer
{
	
	private bool elapsed;
	private Timer timer;
	
	public GameTimer(float seconds)
	{
		Initialize(seconds);
	}
	
	public bool Elapsed
	{
		get { return elapsed; }
	}
	
	private void Initialize(float seconds)
	{
		elapsed = false;
		// Seconds become milliseconds, e.g. 1.5 gives 1500; a zero or negative value makes the
		// Timer constructor throw.
		timer = new Timer(TimeSpan.FromSeconds(seconds).TotalMilliseconds);
		timer.Elapsed += new ElapsedEventHandler((object source, ElapsedEventArgs e) =>
            {
				elapsed = true;
				timer.Stop();
            });
		timer.AutoReset = false;
		timer.Start();
	}
	
	public void Reset()
	{
		if(timer != null)
		{
			elapsed = false;
			timer.Stop();
			timer.Start();
		}
	}
	
	public void Stop()
	{
		if(timer != null)
			timer.Stop();
	}
	
	public void Dispose()
	{
		if(timer != null)
		{
			timer.Dispose();
			timer = null;
		}
	}
	
}
