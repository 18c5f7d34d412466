namespace Gardalor.ClientServer.LicenseInstall
{
	/// <summary>
	/// Модели лицензионных ключей
	/// </summary>
	public enum LicenseKeyVendor
	{
		/// <summary>
		/// Продукция Vendor 1
		/// </summary>
		Vendor1,
		/// <summary>
		/// Продукция Vendor 2
		/// </summary>
		Vendor2
	}

	/// <summary>
	/// Типы лицензионных ключей
	/// </summary>
	public enum LicenseKeyTypes
	{
		/// <summary>
		/// USB ключ
		/// </summary>
		Usb,
		/// <summary>
		/// Программный ключ
		/// </summary>
		Soft
	}
}
