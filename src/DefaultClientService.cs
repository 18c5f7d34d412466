/*
 * Gives fixed capability answers for a local-server setup: replication and cloud off, local server
 * on, not read-only, and names returned unchanged. Only the videowall check and the channel lookup
 * read live state, through ClientFacade and ServerFacade.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class DefaultClientService : IService, IClientCapabilities {
    public virtual bool IsReplicationSupported() {
        return false;
    }

    public bool IsCloudSupported() {
        return false;
    }

    public bool IsLocalServerSupported() {
        return true;
    }

    public bool HasVideowallConfigurers() {
        CommonConfig config = ClientFacade.Config;
        // With no client session or no config there are no groups to check, so the answer is
        // false.
        if (config == null) return false;

        if (config.UserGroups.Any(userGroup => userGroup.CanConfigureVideowall)) {
            return true;
        }

        return false;
    }

    public RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo) {
        return ServerFacade.GetServerRealTimeCameraChannel(channelId);
    }

    public string NormalizeChannelName(string channelName) {
        return channelName;
    }

    public string NormalizeHostName(string hostName) {
        return hostName;
    }

    public bool IsReadOnly => false;
}
