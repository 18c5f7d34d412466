/*
 * Declares read access to analysers keyed by channel Guid. It offers collections split by state
 * (all, active, stopped, failed), per-channel state checks, and several single-analyser lookups
 * with identical signatures. The last lookup may create the analyser. The interface does not fix
 * which lookups throw or return null.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ConfigProviding;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IAnalyserRegistry : IService
{
	bool HasAnalysers { get; }

	IReadOnlyCollection<IChannelAnalyser> GetAllAnalysers();

	IReadOnlyCollection<IChannelAnalyser> GetActiveAnalysers();

	IReadOnlyCollection<IChannelAnalyser> GetStoppedAnalysers();

	IReadOnlyCollection<IChannelAnalyser> GetFailedAnalysers();

	bool ContainsChannel(System.Guid channelId);

	bool IsActive(System.Guid channelId);

	bool IsPaused(System.Guid channelId);

	bool IsDisposed(System.Guid channelId);

	IChannelAnalyser GetAnalyser(System.Guid channelId);

	IChannelAnalyser GetAnalyserOrNull(System.Guid channelId);

	IChannelAnalyser FindAnalyser(System.Guid channelId);

	IChannelAnalyser GetRequiredAnalyser(System.Guid channelId);

	/// <summary>
	/// All three flags are optional, so a call with only the id passes true, false, false.
	/// </summary>
	IChannelAnalyser GetOrCreateAnalyser(System.Guid channelId, bool streamIsRequired = true,
		bool needThrowIfnotFound = false, bool doNotRequestStream = false);
}
