/*
 * Finds devices of type MacroscopServer:1 through a UPnP smart control point and passes each
 * arrival and departure on to subscribers of OnAddedDevice and OnRemovedDevice. No search happens
 * until Start creates the control point, and ReScan and ForceDisposeDevice use it, so they need
 * Start to have run first. The finalizer detaches both sinks from the control point.
 */
namespace Gardalor.Upnp
{
    /// <summary>
    /// Auto-generated C# UPnP SCP class for device: MacroscopServer, Service: MacroscopServer
    /// Description: Intel UPnP Stack
    /// This class automatically finds devices of type: urn:schemas-upnp-org:device:MacroscopServer:1
    /// </summary>
    public class MacroscopServerDiscovery
    {
        /// <summary>
        /// Null until Start runs; it is created with the add sink and the device-type filter.
        /// </summary>
        private Intel.UPNP.UPnPSmartControlPoint scp;

        // 
        // Fired when a new device has been found.
        //
        public event DiscoveryHandler OnAddedDevice
        {
            add
            {
                // Handlers are kept in AddEvent, which OnAddSink fires.
                AddEvent.Register(value);
            }
            remove
            {
                AddEvent.UnRegister(value);
            }
        }

        //
        // Fired when a device has disappeared.
        //
        public event DiscoveryHandler OnRemovedDevice
        {
            add
            {
                RemoveEvent.Register(value);
            }
            remove
            {
                RemoveEvent.UnRegister(value);
            }
        }
        public delegate void DiscoveryHandler(MacroscopServerDiscovery sender, Intel.UPNP.UPnPDevice dev);

        private Intel.Utilities.WeakEvent AddEvent = new Intel.Utilities.WeakEvent();
        private Intel.Utilities.WeakEvent RemoveEvent = new Intel.Utilities.WeakEvent();


        public MacroscopServerDiscovery()
        {
        }

        /// <summary>
        /// Unhooks both sinks so the control point no longer calls back into this object.
        /// </summary>
        ~MacroscopServerDiscovery()
        {
            if (scp != null)
            {
                scp.OnRemovedDevice -= new Intel.UPNP.UPnPSmartControlPoint.DeviceHandler(OnRemoveSink);
                scp.OnAddedDevice -= new Intel.UPNP.UPnPSmartControlPoint.DeviceHandler(OnAddSink);
                scp = null;
            }
        }

        /// <summary>
        /// Starts the smart control point (<see cref="Intel.UPNP.UPnPSmartControlPoint"/>).
        /// Supporting only "MacroscopServer" devices.
        /// </summary>
        public void Start()
        {
            scp = new Intel.UPNP.UPnPSmartControlPoint(new Intel.UPNP.UPnPSmartControlPoint.DeviceHandler(OnAddSink), null, "urn:schemas-upnp-org:device:MacroscopServer:1");
            // Only the add handler is passed through the constructor; removal is subscribed
            // separately here.
            scp.OnRemovedDevice += new Intel.UPNP.UPnPSmartControlPoint.DeviceHandler(OnRemoveSink);
        }
        public void ReScan()
        {
            scp.Rescan();
        }
        public void UnicastSearch(System.Net.IPAddress address)
        {
        }
        /// <summary>
        /// Walks up ParentDevice to the root device and disposes that one, so passing an embedded
        /// device disposes its whole root.
        /// </summary>
        public void ForceDisposeDevice(Intel.UPNP.UPnPDevice dev)
        {
            if (dev.ParentDevice != null)
            {
                ForceDisposeDevice(dev.ParentDevice);
            }
            else
            {
                scp.ForceDisposeDevice(dev);
            }
        }

        private void OnAddSink(Intel.UPNP.UPnPSmartControlPoint sender, Intel.UPNP.UPnPDevice d)
        {
            // Re-fires the device with this object as sender in place of the control point.
            AddEvent.Fire(this, d);
        }

        private void OnRemoveSink(Intel.UPNP.UPnPSmartControlPoint sender, Intel.UPNP.UPnPDevice d)
        {
            RemoveEvent.Fire(this, d);
        }
    }
}
