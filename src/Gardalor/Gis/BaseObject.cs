/*
 * Abstract serializable base for placed objects. Each object gets a fresh random Id and a
 * WorldPosition. Subclasses turn an instance into an ObjectModel2 through CreateObjectModel, which
 * takes the object as an argument.
 */
using System;
using Gardalor.Gis.Primitives.Models.Interfaces;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public abstract class BaseObject : IObjectModelCreator<ObjectModel2>
    {
        private Guid _id;
        private WorldPoint _worldPosition;

        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        public WorldPoint WorldPosition
        {
            get => _worldPosition;
            set => _worldPosition = value;
        }

        protected BaseObject()
        {
            Id = Guid.NewGuid();
        }

        public abstract ObjectModel2 CreateObjectModel(BaseObject baseObject);
    }
}
