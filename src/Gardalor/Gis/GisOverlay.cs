/*
 * Serializable overlay node that forms a tree through Children, each node carrying its own
 * OverlaySettings for zoom and position.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public sealed class GisOverlay
    {
        private Guid _id;
        private string _name;
        private List<GisOverlay> _children;
        private OverlaySettings _overlaySettings;

        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public List<GisOverlay> Children
        {
            get => _children;
            set => _children = value;
        }

        public OverlaySettings OverlaySettings
        {
            get => _overlaySettings;
            set => _overlaySettings = value;
        }

        /// <summary>
        /// A new overlay gets a fresh random Id, default settings and an empty child list. Name
        /// stays null until it is set, whereas BasePlan starts its names as empty strings.
        /// </summary>
        public GisOverlay()
        {
            Id = Guid.NewGuid();
            OverlaySettings = new OverlaySettings();
            Children = new List<GisOverlay>();
        }
    }
}
