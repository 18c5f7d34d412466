using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.Push;
using Gardalor.ConfigProviding;
using Gardalor.MobilePush;

/// <summary>
/// Hands mobile push messages to the push server that the server settings name (PushServerAddress
/// as host:port, PushServerLogin, PushServerPassword), while the push agent is on: one PushClient
/// session a message, that is the identity packet with this server's id, the handshake, the push
/// state, the credentials, then the message.
/// </summary>
public class MobilePushService : IMobilePushService
{
    private readonly IMcLogger _logger = LogHost.GetLogger2("MobilePush");

    public void SendMessage(MobilePushRunnableMessage message)
    {
        Send(message);
    }

    public void SendMessage(List<MobilePushRunnableMessage> messages)
    {
        foreach (var message in messages)
            Send(message);
    }

    /// <summary>
    /// The push server keeps the devices itself; nothing in the server calls these, so they fail.
    /// </summary>
    public bool RegisterDevice(MobilePushDeviceInfo device)
    {
        return false;
    }

    public bool UpdateDevice(MobilePushDeviceInfo device)
    {
        return false;
    }

    public bool RemoveDevice(MobilePushDeviceInfo device)
    {
        return false;
    }

    public void Dispose()
    {
    }

    private bool Send(MobilePushRunnableMessage message)
    {
        var configReader = new SingleServerConfigReader();
        var settings = configReader.TryGetServerSettings();
        if (settings == null || settings.PushAgentEnabled != true || string.IsNullOrEmpty(settings.PushServerAddress))
        {
            _logger.LogInfo("The push agent is off or has no push server: the message is not sent");
            return false;
        }

        var client = new PushClient();
        try
        {
            var address = new Uri("tcp://" + settings.PushServerAddress);
            if (!client.Connect(address.Host, address.Port))
            {
                _logger.LogError("Can't connect to the push server " + settings.PushServerAddress);
                return false;
            }
            client.SendIdentity(configReader.TryGetServerId());
            if (!client.VerifyHandshake())
            {
                _logger.LogError("The push server " + settings.PushServerAddress + " refused the handshake");
                return false;
            }
            client.SetConnectionState(ConnectionState.Push);
            client.SendCredentials(settings.PushServerLogin, settings.PushServerPassword);
            client.SendMessage(message);
            _logger.LogInfo("Push message sent to " + settings.PushServerAddress + ": " + message.MessageToSend);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, "Can't send a push message to " + settings.PushServerAddress);
            return false;
        }
        finally
        {
            client.Close();
        }
    }
}
