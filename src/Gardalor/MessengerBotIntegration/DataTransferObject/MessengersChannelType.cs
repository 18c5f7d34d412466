/*
 * Messenger channels, each tagged with a Description key; Telegram, at 0, is the default.
 */
using System.ComponentModel;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    public enum MessengersChannelType
    {
        [Description("Configurator.BotService.Telegram")]
        Telegram = 0,
        [Description("Configurator.BotService.Facebook")]
        Facebook = 1,
        [Description("Configurator.BotService.Viber")]
        Viber = 2
    }
}
