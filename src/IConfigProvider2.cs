using Gardalor.Config;

        public interface IConfigProvider2 {
            CommonConfig GetCommonConfig(ICredentialStore auth);
        }
