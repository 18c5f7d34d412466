using System;
using System.Reflection;
using System.Linq;

using ActiveDirectoryAuthentication;

namespace Gardalor.ClientServer
{
    /// <summary> Registration information extension methods for processors's queries Query.</summary>
    internal static class RequestProcessorRegInfoProvider
    {
        /// <summary> Receive attributes registration queries being processed. </summary>
        /// <param name = "requestProcessor">Writer queries processing. </param>
        /// <returns> attribute, containing the registration information. </returns>
        public static IChannelStatus GetRegInfo(this IRequestProcessor requestProcessor)
        {
            return GetRegInfo(requestProcessor.GetType());
        }

        /// <summary> Получить информацию о регистрации обработчика запросов. </summary>
        /// <returns> атрибут, содержащий информацию о регистрации. </returns>
        public static IChannelStatus GetRegInfo(Type requestProcessorType)
        {
            // Only the first matching attribute is used, and null means the type carries no
            // registration information.
            return requestProcessorType.GetCustomAttributes().
                   FirstOrDefault(attribute => attribute is IChannelStatus) as IChannelStatus;
        }
    }
}
