// Stand-in for the UnbiasedTime plugin (a cheat-proof clock): here simply the machine's local time.
using System;

public class UnbiasedTime
{
	static UnbiasedTime instance;

	public static UnbiasedTime Instance {
		get { return instance ?? (instance = new UnbiasedTime()); }
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
