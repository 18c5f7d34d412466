/*
 * Access to one user's config: its hash, the CommonConfig, plans as raw bytes by Guid, and the
 * videowall config, which can also be saved.
 */
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.Config.ConfigHash;
using System;
using System.Collections.Generic;

namespace Gardalor.ConfigProviding
{
    public interface ISingleUserConfigProvider
    {
        SingleUserConfigHash GetSingleUserConfigHash();

        /// <summary>
        /// Callers that pass no priority get ClientsConfigPriority.Low.
        /// </summary>
        CommonConfig         GetSingleUserConfig(ClientsConfigPriority priority = ClientsConfigPriority.Low);
        void SaveVideowallConfig(VideowallConfig newVideowallConfig);

        byte[]               GetPlan(Guid planId);

        List<Guid>           GetNonExistedPlans(List<Guid> checkedPlanIds);

        VideowallConfig      GetVideowallConfig();
    }
}
