/*
 * Abstract serializable plan with an id, a name, a flat list of objects and a list of children of
 * type T; GisPlan uses GisOverlay for T.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public abstract class BasePlan<T>
    {
        private Guid _id;
        private string _name;
        private List<BaseObject> _objects;
        private List<T> _children;
        
        public List<BaseObject> Objects
        {
            get => _objects;
            set => _objects = value;
        }

        public List<T> Children
        {
            get => _children;
            set => _children = value;
        }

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

        protected BasePlan()
        {
            // Every plan starts with a new random Id, an empty name and empty lists, so callers
            // can add items without null checks unless a setter replaces a list with null.
            Id = Guid.NewGuid();
            Name = string.Empty;
            Objects = new List<BaseObject>();
            Children = new List<T>();
        }
    }
}
