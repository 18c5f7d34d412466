/*
 * Gets and sets one SettingsItem value.
 */
using Gardalor.Video;
using Gardalor.ViewSettings;

public interface ISettingsItemAccessor
{
	SettingsItem GetValue();
	void SetValue(SettingsItem value);
}
