using System;
using System.Windows.Forms;

namespace Gardalor.CloudIntegration.Common
{
	/// <summary>
	/// Bit flags, so several warnings can be set at once; None (0) means no warning.
	/// </summary>
	[Flags]
	public enum CloudConfigReceivingWarnings : int
	{
		/// <summary> нет проблемы.</summary>
		None = 0,

		/// <summary>
		/// Set when there is no server to receive the configuration from.
		/// </summary>
		NoOneServersToReceive = 1<<0,//0x0001 возможно пустой конфиг или нет доступности серваков облку
		/// <summary> пир конфиг не получен. </summary>
		PeerConfigNotReceived = 1 << 1,//0x0002

		/// <summary> не активировано распознавание лиц. </summary>
		FaceRecognitionDisabled = 1 << 2, //0x0004

		/// <summary> не активировано распознавание номеров машин. </summary>
		PlateRecognitionDisabled = 1 << 3,//0x0008

		/// <summary>
		/// Set when at least one server is disabled.
		/// </summary>
		AnyServersDisabled = 1 << 4//0x0010 один из серверов отключен
	}
}
