/*
 * Subscription states with Description strings. Unknown, at 0, carries plain text instead of a
 * Configurator key like the others.
 */
using System.ComponentModel;

namespace Gardalor.MessengerBotIntegration
{
    public enum SubscribtionStatus
    {
        [Description("Unknown type")]
        Unknown              = 0,
        [Description("Configurator.BotService.SubscribtionType.LicenceNotInstalled")]
        LicenceNotInstalled  = 1,
        [Description("Configurator.BotService.SubscribtionType.Active")]
        Active               = 2,
        [Description("Configurator.BotService.SubscribtionType.Suspended")]
        Suspended            = 3
    }
}
