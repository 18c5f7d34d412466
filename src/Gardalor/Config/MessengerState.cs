/*
 * Serializable messenger states, each with a Description key. The key for None ends in Inactive,
 * so the Description text and the member name differ.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public enum MessengerState
    {
        [Description("Configurator.BotService.MessengerState.Inactive")]
        None,

        [Description("Configurator.BotService.MessengerState.Authorized")]
        Authorized,

        [Description("Configurator.BotService.MessengerState.NotAuthorized")]
        NotAuthorized
    }
}
