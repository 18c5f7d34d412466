/*
 * Generic event arguments carrying two read-only values fixed at construction.
 */
namespace Gardalor.Scenario
{
	using System;

	public class EventArg<T1, T2> : EventArgs
	{
		public readonly T1 Parameter1;

		public readonly T2 Parameter2;

		public EventArg(T1 param1, T2 param2)
		{
			Parameter1 = param1;
			Parameter2 = param2;
		}
	}
}
