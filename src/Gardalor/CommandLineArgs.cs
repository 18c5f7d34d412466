/*
 * Builds the startup settings from the process command line plus optional extra arguments read
 * from a file beside the executable. Create collects the arguments with GetArgs and hands them to
 * Construct. Construct walks them in order, fills the private fields, and finally turns the
 * collected password into PassHash according to the user type. Any exception during parsing is
 * logged and ends the process. The static helpers map an AuthInfo back to the user-type and
 * password strings that the same options accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Gardalor.ActiveDirectory;
using Gardalor.CommandLineArguments;
using Gardalor.Network;

namespace Gardalor
{
    [GardalorSerializable]
    [Serializable]
    public class CommandLineArgs
    {
        /// <summary>
        /// These are the user-type strings GetUserTypeString produces; Construct switches to an
        /// external user only for the last three.
        /// </summary>
        public const string InternalUserType = "internal";
        public const string ExternalUserType = "external";
        public const string ExternalWithEncodedPasswordUserType = "externalencoded";
        public const string CloudUserType = "cloud";
        public string ServerIp { get { return serverIp; } set { serverIp = value; } }
        public int ServerPort { get { return serverPort; } set { serverPort = value; } }
        public int ServerSslPort { get { return _serverSslPort; } set { _serverSslPort = value; } }
        public int GatewayPort { get { return _gatewayPort; } set { _gatewayPort = value; } }
        public string UserName { get { return userName; } set { userName = value; } }
        public string PassHash { get { return passHash; } set { passHash = value; } }
        public NetworkProtocol UserConnectionProtocol
        {
            // The stored int is cast without a range check, so any number given to
            // -connectionprotocol becomes a NetworkProtocol value.
            get { return (NetworkProtocol)_connectionProtocol; }
            set { _connectionProtocol = (int)value; }
        }
        public bool IsExternalUser { get { return _isExternalUser; } set { _isExternalUser = value; } }
        public bool No3d { get { return no3d; } set { no3d = value; } }
        public static bool FileExists { get { return fileExists; } }
        public int MonitorNumber { get { return monitorNumber; } set { monitorNumber = value; } }
        public int ServerInstance { get { return _serverInstance; } set { _serverInstance = value; } }
        public bool ReloadFlag { get { return reloadFlag; } set { reloadFlag = value; } }
        public bool NvrFlag { get { return nvrFlag; } set { nvrFlag = value; } }
        public bool HideStandaloneStatusWindow { get { return hideStandaloneStatusWindow; } set { hideStandaloneStatusWindow = value; } }
        public bool NoAutoUpdate { get { return noAutoUpdate; } set { noAutoUpdate = value; } }
        public bool UnsuccessfullUpdate { get { return unsuccessfullUpdate; } set { unsuccessfullUpdate = value; } }
        public bool DisableUpdateServersConfigsMechanism { get { return disableUpdateServersConfigsMechanism; } set { disableUpdateServersConfigsMechanism = value; } }
        public int SetServerPort { get { return _setServerPort; } set { _setServerPort = value; } }
        public bool InstallLicMode { get { return _installLicMode; } set { _installLicMode = value; } }
        public string ConfigForLoad { get { return _configForLoad; } set { _configForLoad = value; } }
        public bool IsLoadingConfigFromFile { get { return _isLoadingConfigFromFile; } set { _isLoadingConfigFromFile = value; } }
        public bool IsCloud { get { return _isCloud; } set { _isCloud = value; } }
        public bool IsSmokeTest { get { return _isSmokeTest; } set { _isSmokeTest = value; } }
        public bool IsSslCertificatesValidationDisabled { get { return _isSslCertificatesValidationDisabled; } set { _isSslCertificatesValidationDisabled = value; } }

        public static CommandLineArgs Create()
        {
            var args = GetArgs();
            return Construct(args);
        }

        /// <summary>
        /// Both encoded and encrypted Active Directory types map to "externalencoded", and any
        /// unlisted type falls back to "external".
        /// </summary>
        public static string GetUserTypeString(AuthInfo authInfo)
        {
            switch (authInfo.UserType)
            {
                case UserType.Internal:
                    return InternalUserType;
                case UserType.ActiveDirectory:
                    return ExternalUserType;
                case UserType.ActiveDirectoryWithEncodedPassword:
                case UserType.ActiveDirectoryWithEncryptedPassword:
                    return ExternalWithEncodedPasswordUserType;
                case UserType.Cloud:
                    return CloudUserType;

                default:
                    return ExternalUserType;
            }
        }

        /// <summary>
        /// For ActiveDirectoryWithEncryptedPassword the stored value is decrypted and then
        /// Base64-decoded, reversing the encode-then-encrypt order Construct uses for external
        /// users.
        /// </summary>
        public static string GetUserPasswordString(AuthInfo authInfo)
        {
            switch (authInfo.UserType)
            {
                case UserType.Internal:
                    return authInfo.Password;
                case UserType.ActiveDirectory:
                    return authInfo.Password;
                case UserType.ActiveDirectoryWithEncodedPassword:
                    return authInfo.Password;
                case UserType.Cloud:
                    return authInfo.Password;
                case UserType.ActiveDirectoryWithEncryptedPassword:
                    return Base64Helper.DecodeText(ActiveDirectoryUser.GetDecryptedPassword(authInfo.Password));
                default:
                    return ExternalUserType;
            }
        }

        /// <summary>
        /// Resets only user name, server address, password hash and the external flag; ports, flags
        /// and the other settings keep their values.
        /// </summary>
        public void Clear()
        {
            UserName = "";
            ServerIp = "";
            PassHash = "";
            IsExternalUser = false;
        }

        /// <summary>
        /// Options are matched case-insensitively, and because the loop runs in order a later
        /// option overwrites an earlier one, including values set by -unionlaunchoptions. Options
        /// that take a value read it with args[++i], so a missing value throws, and the catch turns
        /// that into a logged exit.
        /// </summary>
        static CommandLineArgs Construct(string[] args)
        {
            var result = new CommandLineArgs();
            try
            {
                var password = string.Empty;

                var hasPasswordHash = false;

                for (int i = 0; i < args.Length; ++i)
                {
                    if (args[i].ToLower() == "-s" || args[i].ToLower() == "-server")
                    {
                        result.serverIp = args[++i];
                    }
                    else if (args[i].ToLower() == "-port")
                    {
                        // TryParse leaves 0 on failure, so an unparsable value sets the port to 0;
                        // only a parsed negative number keeps the current port.
                        int port;
                        int.TryParse(args[++i], out port);
                        if (port >= 0)
                            result.serverPort = port;
                    }
                    else if (args[i].ToLower() == "-gatewayport")
                    {
                        // Unlike -port and -sslport, these values go straight into the field with
                        // no sign check, and a failed parse stores 0.
                        int.TryParse(args[++i], out result._gatewayPort);
                    }
                    else if (args[i].ToLower() == "-sslport")
                    {
                        int port;
                        int.TryParse(args[++i], out port);
                        if (port >= 0)
                            result.ServerSslPort = port;
                    }
                    else if (args[i].ToLower() == "-setserverport")
                    {
                        int.TryParse(args[++i], out result._setServerPort);
                    }
                    else if (args[i].ToLower() == "-u" || args[i].ToLower() == "-user" || args[i].ToLower() == "-login")
                    {
                        result.userName = args[++i];
                    }
                    else if (args[i].ToLower() == "-p" || args[i].ToLower() == "-pass" || args[i].ToLower() == "-password")
                    {
                        // The value is taken only when one exists and does not start with '-', so
                        // in "-p -u name" the password stays as it was and -u is handled on the
                        // next pass.
                        if (i < args.Length - 1)
                        {
                            if (args[i + 1][0] != '-')
                            {
                                password = args[++i];
                            }
                        }
                    }
                    else if (args[i].ToLower() == "-ph")
                    {
                        // -ph marks the value as already hashed, so the final step stores it as
                        // given instead of applying MD5.
                        if (i < args.Length - 1)
                        {
                            if (args[i + 1][0] != '-')
                            {
                                password = args[++i];
                                hasPasswordHash = true;
                            }
                        }
                    }
                    else if (args[i].ToLower() == "-connectionprotocol")
                    {
                        int.TryParse(args[++i], out result._connectionProtocol);
                    }
                    else if (args[i].ToLower() == "-usertype" &&
                        (args[i + 1].ToLower() == ExternalUserType || args[i + 1].ToLower() == ExternalWithEncodedPasswordUserType || args[i + 1].ToLower() == CloudUserType))
                    {
                        // This branch matches only when the next argument is external,
                        // externalencoded or cloud, and it does not consume that argument, which
                        // then matches no option on the next pass. Any other value, such as
                        // internal, leaves IsExternalUser false. Cloud users are also marked
                        // external, but IsCloud keeps their password out of the Active Directory
                        // encryption step below.
                        result.IsCloud = args[i + 1].ToLower() == CloudUserType;
                        result.IsExternalUser = true;
                    }
                    else if (args[i].ToLower() == "-nod3d")
                    {
                        result.no3d = true;
                    }
                    else if (args[i].ToLower() == "-reload")
                    {
                        result.reloadFlag = true;
                    }
                    else if (args[i].ToLower() == "-mon")
                    {
                        // When a following argument exists it is always consumed, and a
                        // non-numeric one sets -1; as the last argument -mon is ignored.
                        if (i < args.Length - 1)
                        {
                            int monNum;
                            if (int.TryParse(args[++i], out monNum))
                            {
                                result.MonitorNumber = monNum;
                            }
                            else
                            {
                                result.MonitorNumber = -1;
                            }
                        }
                    }
                    else if (args[i].ToLower() == "-serverinstance")
                    {
                        int.TryParse(args[++i], out result._serverInstance);
                    }
                    else if (args[i].ToLower() == "-nvrmode")
                    {
                        result.nvrFlag = true;
                    }
                    else if (args[i].ToLower() == "-standalonehidden")
                    {
                        result.hideStandaloneStatusWindow = true;
                    }
                    else if (args[i].ToLower() == "-noautoupdate")
                    {
                        result.noAutoUpdate = true;
                    }
                    else if (args[i].ToLower() == "-unsuccessfullupdate")
                    {
                        result.unsuccessfullUpdate = true;
                    }
                    else if (args[i].ToLower() == "-disableupdateserversconfigs")
                    {
                        result.disableUpdateServersConfigsMechanism = true;
                    }
                    else if (args[i].ToLower() == "-installlicmode")
                    {
                        result._installLicMode = true;
                    }
                    else if (args[i].ToLower() == "-load")
                    {
                        // The flag is set even with no following value, and ConfigForLoad then
                        // becomes empty; otherwise the next argument is taken even if it starts
                        // with '-'.
                        result._isLoadingConfigFromFile = true;
                        if (i < args.Length - 1)
                            result._configForLoad = args[++i];
                        else
                            result._configForLoad = string.Empty;
                    }
                    else if (args[i].ToLower() == "-smoke")
                    {
                        result.IsSmokeTest = true;
                    }
                    else if (args[i].ToLower() == "-disablesslcertificatesvalidation")
                    {
                        result.IsSslCertificatesValidationDisabled = true;
                    }
                    else if (args[i].ToLower() == "-unionlaunchoptions")
                    {
                        // Overwrites server address, port, protocol and login at once, and its
                        // password is treated as already hashed, like -ph.
                        var unionLaunchOptions = UnionLaunchOptionsParser.ParseUnionLaunchOptions(args[++i]);

                        result.ServerIp = unionLaunchOptions.ServerIp;
                        result.ServerPort = unionLaunchOptions.ServerPort;
                        result.UserConnectionProtocol = unionLaunchOptions.NetworkProtocol;
                        result.UserName = unionLaunchOptions.Login;

                        password = unionLaunchOptions.Password;
                        hasPasswordHash = true;
                    }
                }

                // Example: with "-p secret -usertype external", PassHash becomes
                // GetEncryptedPassword applied to the Base64 text of "secret". Without -usertype
                // it is MD5HashWithCheckEmpty of "secret", and with "-ph secret" it is "secret"
                // unchanged.
                if (result.IsExternalUser && !result.IsCloud)
                {
                    password = ActiveDirectoryUser.GetEncryptedPassword(Base64Helper.EncodeText(password));
                    result.PassHash = password;
                }
                else
                    result.PassHash = hasPasswordHash ? password : MD5Helper.MD5HashWithCheckEmpty(password);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Incorrect command line parameters");
                // After the exit call the method returns null, and Create passes that null on.
                Util.ProcessHelper.CollectGarbageAndExit(0);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Environment.GetCommandLineArgs puts the executable path at index 0, hence the RemoveAt.
        /// Arguments from the file are appended after the real ones, so their options win on
        /// conflicts.
        /// </summary>
        static string[] GetArgs()
        {
            var args = new List<string>(Environment.GetCommandLineArgs());

            args.RemoveAt(0);

            var path = Path.Combine(AppEnvironment.ExecutableDirectory, AppEnvironment.ExecutableName + ".CmdLineArgs");

            if (File.Exists(path))
            {
                // Splitting on spaces and line breaks without quote handling means no value in
                // this file can contain a space.
                args.AddRange(File.ReadAllText(path).Split(new []{' ', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries));
            }

            return args.ToArray();
        }


        /// <summary>
        /// The -1 values here are kept whenever no option sets the field.
        /// </summary>
        string serverIp = "";
        int serverPort = -1;
        int _gatewayPort = -1;
        int _serverSslPort = -1;
        string userName = "";
        string passHash = "";
        int monitorNumber = -1;
        int _serverInstance = -1;
        int _connectionProtocol;
        bool _isExternalUser;
        bool no3d;
        static bool fileExists;
        bool reloadFlag;
        bool nvrFlag;
        bool hideStandaloneStatusWindow;
        bool noAutoUpdate;
        bool unsuccessfullUpdate;
        bool disableUpdateServersConfigsMechanism;
        int _setServerPort;
        bool _installLicMode;
        bool _isSmokeTest;
        bool _isSslCertificatesValidationDisabled;
        string _configForLoad;
        /// <summary>
        /// OptionalField lets serialized data written without these two fields still be
        /// deserialized.
        /// </summary>
        [OptionalField]
        bool _isLoadingConfigFromFile;
        [OptionalField]
        bool _isCloud;
    }
}
