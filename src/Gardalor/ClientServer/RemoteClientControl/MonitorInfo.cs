/*
 * Serializable descriptions of what a remote client's monitor shows. MonitorInfo bundles a monitor
 * number, computer id, active grid type, active view id and a list of ViewInfo layouts.
 * ClientMonitorInfo pairs one MonitorInfo with a grid mode, and SetMessageOnMonitorRequest adds a
 * text message to a request that its base ties to a monitor id. Fields are readonly and set only
 * by constructors, and OptionalField lets data that lacks a field still deserialize, leaving it at
 * its default. IsSimilar compares two MonitorInfo snapshots field by field, then matches their
 * views through ViewInfo.IsSimilar regardless of list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor.Config;

namespace Gardalor.ClientServer.RemoteClientControl
{
    [System.Serializable, GardalorSerializable]
    public class ClientMonitorInfo
    {
        [OptionalField]
        private readonly MonitorInfo _monitoringGridInfo;

        [OptionalField]
        private readonly GridModes _activeGridMode;

        public MonitorInfo MonitoringGridInfo { get { return _monitoringGridInfo; } }

        public GridModes ActiveGridMode { get { return _activeGridMode; } }

        public ClientMonitorInfo(MonitorInfo monitoringGridInfo, GridModes activeGridMode)
        {
            _monitoringGridInfo = monitoringGridInfo;
            _activeGridMode = activeGridMode;
        }
    }

    [System.Serializable, GardalorSerializable]
    public class SetMessageOnMonitorRequest : RemoteClientCommandRequest
    {
        [OptionalField]
        private readonly string _message;

        public string Message { get { return _message; } }

        public SetMessageOnMonitorRequest(ServerUrls serverUrls, AuthInfo authInfo, string message, Guid monitorId)
            : base(serverUrls, authInfo, monitorId)
        {
            _message = message;
        }
    }

    [System.Serializable, GardalorSerializable]
    public class MonitorInfo
    {
        [OptionalField]
        private readonly List<ViewInfo> _viewInfos;

        [OptionalField]
        private readonly GridTypes _activeGridType;

        [OptionalField]
        private readonly Guid _activeLocalViewId;

        [OptionalField]
        private readonly Guid _computerId;

        [OptionalField]
        private readonly int _monitorNum;

        [OptionalField, Obsolete("Outdated 07.11.2019, use _ViewImfos")]
        private readonly Dictionary<GridTypes, GridInfo> _gridTypeToGridInfoMap;

        public MonitorInfo(int monitorNum, Guid computerId, List<ViewInfo> viewInfos, GridTypes activeGridType, Guid activeLocalViewId)
        {
            _activeGridType = activeGridType;
            _activeLocalViewId = activeLocalViewId;
            _computerId = computerId;
            _monitorNum = monitorNum;
            // A null view list becomes an empty one, so GetViewInfo and IsSimilar can use
            // _viewInfos without a null check on objects built through this constructor.
            _viewInfos = viewInfos ?? new List<ViewInfo>();
        }

        public GridTypes ActiveGridType {
            get { return _activeGridType; }
            set { }
        }

        public Guid ComputerId {
            get { return _computerId; }
            set { }
        }

        public int MonitorNum {
            get { return _monitorNum; }
            set { }
        }

        public List<ViewInfo> ViewInfos
        {
            get { return _viewInfos; }
        }

        public Guid ActiveLocalViewId
        {
            get { return _activeLocalViewId; }
        }

        public ViewInfo GetViewInfo(Guid viewInfoId)
        {
            // Returns the first view whose ViewInfoId matches, or null when none does, because
            // List.Find returns the default value.
            return _viewInfos.Find(a => a.ViewInfoId == viewInfoId);
        }

        public bool IsSimilar(MonitorInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.ActiveGridType != ActiveGridType)
            {
                return false;
            }

            if (!other.ComputerId.Equals(ComputerId))
            {
                return false;
            }

            if (!other._activeLocalViewId.Equals(_activeLocalViewId))
            {
                return false;
            }

            if (!other.MonitorNum.Equals(MonitorNum))
            {
                return false;
            }

            // Equal counts are checked first because the loop below only tests that each view in
            // other has some match here, not that every view here is used.
            if (other._viewInfos.Count != _viewInfos.Count)
            {
                return false;
            }

            // Matching is not one-to-one: a single view here may satisfy several views in other,
            // so this = {A, B} and other = {A, A} passes when A is similar to A.
            foreach (var a in other._viewInfos)
            {
                if (!_viewInfos.Select(v => v.GridType).ToList().Contains(a.GridType))
                {
                    return false;
                }

                // ViewInfo.IsSimilar also compares ids and cell channels, so a matching grid type
                // alone is not enough.
                if(!_viewInfos.Any(v => v.IsSimilar(a)))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
