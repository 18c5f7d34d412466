using System.Collections.Generic;

namespace Gardalor.Analysis.VideoAnalysts
{
	/// <summary>
	/// An analyst plugin whose general settings (those not bound to one channel) carry zones of
	/// their own (CommonConfigExtension reads them to list the zones of a channel's analysts).
	/// </summary>
	public interface IGeneralZonesAnalyst
	{
		List<VideoAnalystZone> GetGeneralZones(object settings);
	}
}
