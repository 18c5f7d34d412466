/*
 * Contract that writes a named string setting and checks whether a name exists.
 */
namespace Gardalor
{
    public interface ISettingsStore
    {
        void WriteSetting(string name, string value);
        bool HasSetting(string name);
    }
}
