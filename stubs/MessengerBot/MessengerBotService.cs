// Stand-in for the messenger bot integration, the assembly that MessengerIntegrationModule loads through
// ComponentPaths.MessengerBotIntegrationAssembly, and for the cloud bot service behind it, whose protocol no file
// holds. It is connected between StartAsync and StopAsync; it keeps each notification it is handed and writes a
// line for it to its own log (MessengerBot.log); it delivers nothing to a messenger.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.MessengerBotIntegration.DataTransferObject;

namespace MessengerBot
{
    public sealed class MessengerBotService : Gardalor.IMessengerBotService
    {
        private readonly IMcLogger _logger = LogHost.GetLogger2("MessengerBot");
        private readonly List<Notification> _notifications = new List<Notification>();
        private volatile bool _isConnected;

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        /// <summary>
        /// The notifications handed to the bot, in order.
        /// </summary>
        public List<Notification> Notifications
        {
            get { lock (_notifications) return new List<Notification>(_notifications); }
        }

        public Task StartAsync()
        {
            _isConnected = true;
            _logger.LogInfo("Messenger bot stand-in started: notifications are kept here, none reaches a messenger");
            return Task.FromResult(0);
        }

        public Task StopAsync()
        {
            _isConnected = false;
            _logger.LogInfo("Messenger bot stand-in stopped");
            return Task.FromResult(0);
        }

        public Task SendNotificationAsync(Notification notification)
        {
            lock (_notifications)
                _notifications.Add(notification);
            _logger.LogInfo(string.Format("Notification for bot user {0} of system {1}: channel '{2}', message '{3}', attachment {4} byte(s)",
                notification.BotUserToken, notification.SystemToken, notification.ChannelName, notification.Message,
                notification.Attachment == null ? 0 : Convert.FromBase64String(notification.Attachment).Length));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Nothing calls it; the stand-in holds no settings of its own to change.
        /// </summary>
        public Task NotifyConfigChangedAsync(CommonConfig config)
        {
            return Task.FromResult(0);
        }
    }
}
