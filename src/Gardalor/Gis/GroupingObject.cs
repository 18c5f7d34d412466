/*
 * Serializable object that holds other BaseObjects, which may themselves be groups, together with
 * its own zoom, and builds a GroupModel as its model.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public sealed class GroupingObject : BaseObject
    {
        private List<BaseObject> _objects;
        private double _zoom;

        public List<BaseObject> Objects
        {
            get => _objects;
            set => _objects = value;
        }
        
        public double Zoom
        {
            get => _zoom;
            set => _zoom = value;
        }

        public GroupingObject()
        {
            _objects = new List<BaseObject>();
        }

        /// <summary>
        /// Casts the argument rather than this, so passing a non-grouping argument throws
        /// InvalidCastException.
        /// </summary>
        public override ObjectModel2 CreateObjectModel(BaseObject baseObject)
        {
            return new GroupModel((GroupingObject) baseObject);
        }
    }
}
