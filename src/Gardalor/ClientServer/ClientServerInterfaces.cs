using System.ComponentModel;
using System.Windows.Forms;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Статус автообновления.
	/// </summary>
	public enum AutoUpdateStatus
	{
		/// <summary>
		/// Обновление не нужно.
		/// </summary>
		NotNeedToUpdate,
		/// <summary>
		/// Обновление нужно.
		/// </summary>
		NeedToUpdate,
	}

	/// <summary>
	/// Тип клиента.
	/// </summary>
	public enum ClientType
	{
		/// <summary>
		/// Настольный клиент.
		/// </summary>
		[Description( "Common.EnumDescriptions.ClientType.Desktop" )]
		Desktop,
		/// <summary>
		/// Веб-клиент.
		/// </summary>
		[Description( "Common.EnumDescriptions.ClientType.Web" )]
		Web,
		/// <summary>
		/// Мобильный клиент.
		/// </summary>
		[Description( "Common.EnumDescriptions.ClientType.Mobile" )]
		Mobile,
		/// <summary>
		/// Сервер.
		/// </summary>
		[Description( "Common.EnumDescriptions.ClientType.Server" )]
		Server,
		/// <summary>
		/// Неизвестный клиент.
		/// </summary>
		[Description( "Common.EnumDescriptions.ClientType.Unknown" )]
		Unknown
	}

	/// <summary>
	/// Тип сети подключения.
	/// </summary>
	public enum NetworkType
	{
		/// <summary>
		/// HTTP.
		/// </summary>
		Http,
		/// <summary>
		/// Одноранговое подключение.
		/// </summary>
		PeerToPeer
	}
}
