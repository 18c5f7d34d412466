/*
 * Base for plan elements bound to a channel and shown with a name, such as sensors and relays.
 * Each property setter raises PropertyChanged with the property's name, so bound views refresh.
 * Subclasses add their own notifying properties through OnPropertyChanged and must supply Clone.
 */
using System;
using System.ComponentModel;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public abstract class PlansUserControl : PlansElement, INotifyPropertyChanged, ICloneable
    {
        string _name;

        Guid _planId;

        Guid _channelId;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public Guid PlanId
        {
            get { return _planId; }
            set
            {
                _planId = value;
                OnPropertyChanged("PlanId");
            }
        }

        public Guid ChannelId
        {
            get { return _channelId; }
            set
            {
                _channelId = value;
                OnPropertyChanged("ChannelId");
            }
        }

        protected PlansUserControl(double x, double y, int id, Guid planId, Guid channelId, string name)
        {
            // Setting properties through their setters raises events before any handler can be
            // attached, so these calls only store values.
            abscissa = (int) x;
            ordinata = (int) y;
            this.id = id;
            PlanId = planId;
            ChannelId = channelId;
            Name = name;
        }

        /// <summary>
        /// Handlers are not serialized, so a deserialized element starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first stops a handler removed on another thread between the
            // null check and the call from causing a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public abstract object Clone();
    }
}
