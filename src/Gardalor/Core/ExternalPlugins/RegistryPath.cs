using Microsoft.Win32;

namespace Gardalor.Core.ExternalPlugins
{
    /// <summary> Динамический путь до вложенной папки со сборками в формате реестра. </summary>
    internal class RegistryPath
    {
        private readonly string _keyName;
        private readonly string _valueName;

        /// <summary> Конструктор </summary>
        /// <param name="keyName">Путь к папке в реестре (start с HKLM\, HKCU\, ...)</param>
        /// <param name="valueName">Имя параметра, содержащего путь до папки</param>
        public RegistryPath(string keyName, string valueName)
        {
            _keyName = keyName;
            _valueName = valueName;
        }

        public string Value
        {
            get
            {
                // The registry is read again on every access, so repeated reads can differ if the
                // registry changes. The result is null when the lookup itself returns null.
                return PlatformDetector.GetRegistryValue(_keyName, _valueName, string.Empty)?.ToString();
            }
        }
    }
}
