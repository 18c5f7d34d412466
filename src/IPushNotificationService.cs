using Gardalor;
using Gardalor.MobilePush;
using System.Collections.Generic;

        public interface IPushNotificationService : IService {
            void SendMessage(MobilePushRunnableMessage message);

            /// <summary>
            /// Batch overload of SendMessage. Subscribe, Unsubscribe and IsDeviceSubscribed report
            /// their outcome as a bool.
            /// </summary>
            void SendMessage(List<MobilePushRunnableMessage> messages);

            bool SubscribeDevice(MobilePushDeviceInfo device);

            bool UnsubscribeDevice(MobilePushDeviceInfo device);

            bool IsDeviceSubscribed(MobilePushDeviceInfo device);

            void StopSendingNotifications();
        }
