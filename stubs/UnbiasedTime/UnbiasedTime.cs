// Stand-in for the Unbiased Time plug-in (a clock that the device's time setting cannot cheat).
using System;

public class UnbiasedTime
{
	private static UnbiasedTime instance;

	public static UnbiasedTime Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UnbiasedTime();
			}
			return instance;
		}
	}

	// Stand-in only: a host or test may set the clock to move time; null is the machine's clock.
	public static DateTime? HostNow;

	// Here the machine's own clock is trusted as it is.
	public DateTime Now()
	{
		return HostNow ?? DateTime.Now;
	}
}
