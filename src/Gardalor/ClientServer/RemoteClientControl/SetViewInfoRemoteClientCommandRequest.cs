/*
 * SetViewInfoRemoteClientCommandRequest carries one ViewInfo in a request that its base ties to a
 * monitor id. ViewInfo describes a grid layout as a grid type, an id, a name and an array of
 * GridCellParameters, and IsSimilar tells whether two layouts put the same channels in the same
 * cells. RemoteClientUserRights holds a single messenger flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace Gardalor.ClientServer.RemoteClientControl
{
    [System.Serializable, GardalorSerializable]
    public class SetViewInfoRemoteClientCommandRequest : RemoteClientCommandRequest
    {
        [OptionalField]
        private readonly ViewInfo _viewInfo;

        public SetViewInfoRemoteClientCommandRequest(ServerUrls serverUrls, AuthInfo authInfo, ViewInfo viewInfo, Guid monitorId)
            : base(serverUrls, authInfo, monitorId)
        {
            _viewInfo = viewInfo;
        }

        public ViewInfo ViewInfo { get { return _viewInfo; } }
    }

    [System.Serializable, GardalorSerializable]
    public class ViewInfo
    {
        private Config.GridTypes _gridType;
        private GridCellParameters[] _gridCells;
        private Guid _viewInfoId;
        private string _viewName;

        public ViewInfo(Config.GridTypes gridType, GridCellParameters[] gridCells, Guid viewInfoId, string viewName = "")
        {
            // Cells are required because GridCells and IsSimilar read the array without a null
            // check; the other arguments are stored as given.
            if(gridCells == null) throw new ArgumentNullException("gridCells");

            _gridType = gridType;
            _gridCells = gridCells;
            _viewInfoId = viewInfoId;
            _viewName = viewName;
        }

        private ViewInfo()
        {
        }

        public Config.GridTypes GridType {
            get { return _gridType; }
            set { _gridType = value; }
        }
        public Guid ViewInfoId {
            get { return _viewInfoId; }
            set { _viewInfoId = value; }
        }
        public List<GridCellParameters> GridCells
        {
            // The getter builds a new list on each call, so adding to the returned list does not
            // change the view; assign GridCells to replace the cells. The setter copies into a new
            // array, and a null value makes ToArray throw ArgumentNullException.
            get { return _gridCells.ToList(); }
            set { _gridCells = value.ToArray(); }
        }
        public string ViewName 
        {
            get { return _viewName; }
            set { _viewName = value; }
        }

        /// <summary>
        /// Views match when grid type, id and cell count agree and each cell here finds cells in
        /// other with the same CellIndex and ChannelId; name, archive flag, start time and play
        /// speed are ignored. Example: {0:X, 1:Y} against {1:Y, 0:X} is similar, against {0:X, 1:Z}
        /// it is not.
        /// </summary>
        public bool IsSimilar(ViewInfo other)
        {
            if (other == null) return false;

            if (_gridType != other._gridType) return false;

            if (_viewInfoId != other._viewInfoId) return false;

            if (other._gridCells.Length != _gridCells.Length) return false;

            foreach(var a in _gridCells)
            {
                var aFounded = false;
                foreach(var b in other._gridCells)
                {
                    // Every cell in other with this index is checked, so a repeated index there
                    // must carry the same channel as well.
                    if(b.CellIndex == a.CellIndex)
                    {
                        aFounded = true;
                        if(b.ChannelId != a.ChannelId) return false;
                    }
                }

                if(!aFounded) return false;
            }

            return true;
        }
    }

    [System.Serializable, GardalorSerializable]
    public class RemoteClientUserRights
    {
        private bool _messengerCanReceiveMessages;
        public bool MessengerCanReceiveMessages
        {
            get { return _messengerCanReceiveMessages; }
            set { _messengerCanReceiveMessages = value; }
        }
    }
}
