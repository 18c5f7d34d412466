using System.Diagnostics;
using System.IO;

namespace Gardalor.Configurator
{
    public class StartConfiguratorHelper
    {
        /// <summary>
        /// With null credentials, only the additional arguments are passed, after a leading space.
        /// </summary>
        public static void LaunchConfigurator(ConnectionSettings credentials, 
            string additionalCommandLineArgs = "")
        {
            using (var process = new Process())
            {
                process.StartInfo.FileName = Path.Combine(AppEnvironment.ExecutableDirectory, MacroscopPaths.ConfiguratorExeName);

                InitStartInfoArguments(process.StartInfo, credentials);

                // This appends even when additionalCommandLineArgs is empty, leaving a trailing
                // space, which is harmless.
                process.StartInfo.Arguments += " " + additionalCommandLineArgs;

                process.Start();
            }
        }

        static void InitStartInfoArguments(ProcessStartInfo startInfo, ConnectionSettings credentials)
        {
            if (credentials == null)
            {
                // No connection flags are added at all without credentials.
                return;
            }
            // Assignment, not append, so any earlier Arguments value is replaced.
            startInfo.Arguments = " -nvrmode ";

            // сервер
            startInfo.Arguments += " -server ";
            startInfo.Arguments += credentials.Host;

            // порт серера
            startInfo.Arguments += " -port ";
            startInfo.Arguments += credentials.Port;

            // протокол
            startInfo.Arguments += " -connectionprotocol ";
            // The protocol is passed as its numeric enum value, so renumbering the enum changes
            // the command line.
            startInfo.Arguments += ((int)credentials.Protocol).ToString();

            // username
            startInfo.Arguments += " -user ";
            // The user name is quoted so names with spaces stay one argument.
            startInfo.Arguments += "\"" + credentials.AuthInfo.UserName + "\"";

            // тип пользователя
            var userType = CommandLineArgs.GetUserTypeString(credentials.AuthInfo);
            startInfo.Arguments += " -usertype ";
            startInfo.Arguments += userType;

            // пароль
            if (!string.IsNullOrEmpty(credentials.AuthInfo.Password))
            {
                startInfo.Arguments += " -ph ";
                startInfo.Arguments += CommandLineArgs.GetUserPasswordString(credentials.AuthInfo);
            }
        }
    }
}
