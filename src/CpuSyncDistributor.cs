using System;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface CpuSyncDistributor : IDisposable
{
	/// <summary>
	/// Two overloads: one keyed by media id, one with a dispose flag defaulting to true.
	/// </summary>
	IEncodedFrame CreateScope(bool needDispose = true);

	IEncodedFrame CreateScope(int mediaId);
}
