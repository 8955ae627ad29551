// Replacement for the UnbiasedTime plugin: the clock follows the engine (wall time at start + real time elapsed), so the host can fast-forward waits and a device clock change can't shorten them.
using System;
using UnityEngine;

public class UnbiasedTime
{
	public static UnbiasedTime Instance { get; } = new UnbiasedTime();

	// Wall time when the engine clock was at zero, taken once.
	readonly DateTime start;

	UnbiasedTime() { start = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup); }

	public DateTime Now() { return start.AddSeconds(Time.realtimeSinceStartup); }
}
