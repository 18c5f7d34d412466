using System;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IFrameSink2 : IDisposable
{
	/// <summary>
	/// Close is exposed alongside Dispose from IDisposable.
	/// </summary>
	void Close();
}
