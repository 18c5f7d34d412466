using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

/// <summary>
/// Валидатор. Определяет, соответсвует ли загруженная лицензия текущему дивайсу камеры
/// </summary>
public class CameraLicenseChecker
	{
		// Тип сервера
		private readonly ProductTypes _currentProductType;

		// Список имен загруженных плагинов
		private readonly List<string> _loadedCameraBrandNames;

		// !=false если запущен MC|EO
		private readonly bool _isMcOrEoRunning;

		#region Private static fields

		/// <summary>
		/// Product types limited to a single brand, each mapped to the plugin brand name it
		/// requires.
		/// </summary>
		private static readonly Dictionary<ProductTypes, string> LicensedDevTypeMatch = new Dictionary<ProductTypes, string>
			{
				{ProductTypes.McAxis, "Axis"},
				{ProductTypes.McBeward, "Beward"},
				{ProductTypes.McBosch, "Bosch"},
				{ProductTypes.McDahua, "Dahua"}
			};

		#endregion Private static fields

		/// <summary>
		/// ctor
		/// </summary>
		public CameraLicenseChecker(ProductTypes currentProductType, List<string> loadedCameraBrandNames, bool isMcOrEoRunning)
			{
				_currentProductType = currentProductType;
				_loadedCameraBrandNames = loadedCameraBrandNames;
				_isMcOrEoRunning = isMcOrEoRunning;
			}

		/// <summary>
		/// Выполняем валидацию загруженной лицензии
		/// </summary>
		/// <returns>True - всё хорошо. False - лицензия не действительна. Будем использовать псевдо-дивайс</returns>
		public bool IsCameraAllowed()
			{
				// Определяем локальные ошибки
				bool loggedMcTypeErr = _isMcOrEoRunning &&
									   !IsMcOrEoProductType(_currentProductType);
				// Both flags catch a mismatch between the running product and the licence type, in
				// either direction.
				bool notLoggedMcTypeErr = !_isMcOrEoRunning &&
										  IsMcOrEoProductType(_currentProductType);

				// An existing licence file allows the camera before any other check runs.
				if (AppEnvironment.LicenceFileExists)
					return true;

				// Тут если Mc или Eo запустили как Sorb, и наоборот
				if (loggedMcTypeErr || notLoggedMcTypeErr)
				{
					return false;
				}

				// Лимитированная лицензия не соответствует загруженному плагину камеры
				if (LimitedCameraVersion(_currentProductType) &&
					!LimitedVersionMathedToLoadedCameraPlugin(_currentProductType))
				{
					return false;
				}

				// Types other than the limited ones pass once the product type agrees.
				return true;
			}

		/// <summary>
		/// Проверка на то, является ли это лимитированной версией
		/// </summary>
		/// <param name="type">Тип сервера (захвачен из лицензии)</param>
		/// <returns>True - если загруженная лицензия предполагает наличия ОДНОЙ камеры</returns>
		private bool LimitedCameraVersion(ProductTypes type)
			{
				return LicensedDevTypeMatch.Keys.Any(a => type == a);
			}

		/// <summary>
		/// Соответсвует ли загруженный плагин Onvif - пришедшей лицензии
		/// </summary>
		/// <param name="type">Тип сервера (захвачен из лицензии)</param>
		/// <returns>True - всё отлично</returns>
		private bool LimitedVersionMathedToLoadedCameraPlugin(ProductTypes type)
			{
				if (HasDifferentCameraPlugins())
					return false;

				// At this point all names are equal, so the first one stands for every plugin.
				var expectedBrand = _loadedCameraBrandNames[0];
				return LicensedDevTypeMatch[type] == expectedBrand;
			}

		/// <summary>
		/// Если у нас больше одного плагина. То, это уже не Лайт клиент. Лайт клиент - у нас может быть только Axis, Beward, Bosch
		/// </summary>
		/// <returns>False - всё отлично</returns>
		private bool HasDifferentCameraPlugins()
			{
				// An empty plugin list throws instead of returning a result.
				if (_loadedCameraBrandNames.Count == 0)
					throw new System.ApplicationException("Camera plugins are not loaded");

				var withoutDeviceMask = _loadedCameraBrandNames[0];
				return _loadedCameraBrandNames.Any(a => a != withoutDeviceMask);
			}

		private bool IsMcOrEoProductType(ProductTypes productTypes)
			{
				// default(ProductTypes) counts as Mc or Eo.
				if (productTypes == default(ProductTypes) ||
					productTypes == ProductTypes.Mc ||
					productTypes == ProductTypes.Lornelio)
					return true;

				// IAPS or Sorb
				return false;
			}
	}
