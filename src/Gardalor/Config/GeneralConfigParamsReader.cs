/*
 * Exposes general values of the common config, such as its name, ids, revision, timestamp,
 * editions and super user credentials, as read-only properties. Nothing is cached: each getter
 * asks the injected reader for the config again, so each read sees the reader's current config.
 * Two reads in a row can come from different config objects if the config is replaced between
 * them. ConfigExists is passed straight through from the reader.
 */
using Autofac.Core;
using System;

namespace Gardalor.Config
{
    public class GeneralConfigParamsReader : IService, IGeneralConfigParamsReader
    {
        private readonly ICommonConfigReader _commonConfigReader;
        /// <summary>
        /// Fetched on every access rather than stored, so this class holds no config state of its
        /// own.
        /// </summary>
        private CommonConfig CurrentCmnCfg
        {
            get
            {
                return _commonConfigReader.GetCommonConfig();
            }
        }

        public string Name
        {
            get
            {
                return CurrentCmnCfg.Name;
            }
        }

        public bool ConfigExists
        {
            get
            {
                return _commonConfigReader.ConfigExists;
            }
        }

        public int ActualSchemaVersion
        {
            get
            {
                return CurrentCmnCfg.ActualSchemaVersion;
            }
        }

        public Guid Id
        {
            get
            {
                return CurrentCmnCfg.Id;
            }
        }

        public Guid RevId
        {
            get
            {
                return CurrentCmnCfg.RevId;
            }
        }

        public int RevNum
        {
            get
            {
                return CurrentCmnCfg.RevNum;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return CurrentCmnCfg.TimeStamp;
            }
        }

        public SystemEditions SystemEdition
        {
            get
            {
                return CurrentCmnCfg.SystemEdition;
            }
        }

        public ProductEditions ProductEdition
        {
            get
            {
                return CurrentCmnCfg.ProductEdition;
            }
        }

        public int UsersCount
        {
            get
            {
                return CurrentCmnCfg.UsersCount;
            }
        }

        public string SuperUser
        {
            get
            {
                return CurrentCmnCfg.SuperUser;
            }
        }

        public string SuperPass
        {
            get
            {
                return CurrentCmnCfg.SuperPass;
            }
        }

        /// <summary>
        /// A null reader is rejected at construction, so the property getters can use it without
        /// checks.
        /// </summary>
        public GeneralConfigParamsReader(ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
            {
                throw new ArgumentNullException("commonConfigReader");
            }

            _commonConfigReader = commonConfigReader;
        }
    }
}
