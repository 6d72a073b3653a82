// Stand-in support shared by the outside-library stand-ins (BestHTTP, AWS, Stan's Assets): runs their callbacks on the frame loop, as their Unity plugins do.
using System;
using UnityEngine;

namespace StandInSupport
{
	// Work posted from any thread runs at the start of the next frame (EngineLoop.Post). A poster is
	// bound to the world alive when it was taken: after EngineLoop.Reset its late results are dropped.
	internal static class FrameQueue
	{
		static int generation;

		static FrameQueue() { EngineLoop.ResetHooks += () => generation++; }

		// Take on the main thread, when the work starts.
		internal static Action<Action> Poster()
		{
			int g = generation;
			System.Threading.Interlocked.Increment(ref EngineLoop.s_pending);
			return work => { System.Threading.Interlocked.Decrement(ref EngineLoop.s_pending); EngineLoop.Post(() => { if (g == generation) work(); }); };
		}
	}
}
