// Stand-in for the UnbiasedTime plugin (a cheat-proof clock): here simply the machine's local time.
using System;

public class UnbiasedTime
{
	public static readonly UnbiasedTime Instance = new UnbiasedTime();

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
