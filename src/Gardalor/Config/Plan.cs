/*
 * Models one floor plan: its size, scale, background image id, place in a plan tree through Parent
 * and Children, and the elements drawn on it, which are cameras, links to other plans, sensors and
 * relays. Each element carries an integer id that the add and create methods choose as the lowest
 * value unused in its own list, found by rescanning that list. The delete, find and move methods
 * look elements up by that id. Moving an element or retargeting a link replaces the list entry
 * with a new object, so other holders of the old object keep its old values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class Plan : IComparable<Plan>
    {
        Guid parent;
        double length;
        double width;
        Guid identifier;
        /// <summary>
        /// Public lists that callers may edit directly; the methods below pick unused ids, but
        /// direct edits bypass that search.
        /// </summary>
        public List<PlansCamera> cameras = new List<PlansCamera>();
        public List<PlansCoordLink> coord_links = new List<PlansCoordLink>();
        List<Guid> children = new List<Guid>();
        string name = "";
        double scaleFactor = 1;
        Guid imageGuid = Guid.Empty;
        public double scaleLengthFactor = 1;
        public double scaleWidthFactor = 1;

        [OptionalField]
        private List<PlansCameraSensor> _sensors =
            new List<PlansCameraSensor>();

        [OptionalField]
        private List<PlansCameraRelay> _relays =
            new List<PlansCameraRelay>();

        public Plan()
        {
        }

        /// <summary>
        /// An empty name keeps the default ""; identifier and image id get fresh GUIDs, whereas the
        /// parameterless constructor leaves both as Guid.Empty.
        /// </summary>
        public Plan(string name)
        {
            if (name != "")
            {
                this.name = name;
            }
            identifier = Guid.NewGuid();
            imageGuid = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public Guid ImageId
        {
            get { return imageGuid; }
            set { imageGuid = value; }
        }

        public Guid Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public List<PlansCameraSensor> Sensors
        {
            get { return _sensors; }
            set { _sensors = value; }
        }

        public List<PlansCameraRelay> Relays
        {
            get { return _relays; }
            set { _relays = value; }
        }

        public int ChildrenCount
        {
            get { return children.Count; }
        }

        public List<Guid> Children
        {
            get { return children; }
            set { children = value; }
        }

        public int CamerasCount
        {
            get { return cameras.Count; }
        }

        public int CoordLinksCount
        {
            get { return coord_links.Count; }
        }

        /// <summary>
        /// Height is stored in the width field and Width in the length field.
        /// </summary>
        public double Height
        {
            get { return width; }
            set { width = value; }
        }

        public double Width
        {
            get { return length; }
            set { length = value; }
        }

        public double ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Finds the smallest non-negative id not used by any camera, then appends the new camera
        /// with it. A pass that hits the current candidate bumps it and forces another pass, so
        /// list order does not matter: with ids 1 and 0, the first pass moves 0 to 1, the second
        /// moves 1 to 2, and the third finds nothing, so 2 is used.
        /// </summary>
        public void AddCamera(double abscissa, double ordinata, Guid planId, Guid id, CameraFieldOfView cameraFov = null)
        {
            bool idTaken = true;

            int free_id = 0;

            while (idTaken)
            {
                idTaken = false;

                for (int i = 0; i < CamerasCount; i++)
                {
                    if (cameras[i].id == free_id)
                    {
                        idTaken = true;
                        free_id++;
                    }
                }
            }
            PlansCamera tmp = new PlansCamera(abscissa, ordinata, free_id, planId, id, cameraFov);

            cameras.Add(tmp);
        }

        /// <summary>
        /// Same search as in AddCamera, for any element list; it enumerates the list several times,
        /// so it needs a collection that can be re-enumerated. Ids 0, 1 and 3 give 2.
        /// </summary>
        private int FindFreeId(IEnumerable<PlansElement> elements)
        {
            var idTaken = true;

            var freeId = 0;

            while (idTaken)
            {
                idTaken = false;

                foreach (var element in elements)
                {
                    if (element.id == freeId)
                    {
                        idTaken = true;
                        freeId++;
                    }
                }
            }

            return freeId;
        }

        public PlansCameraSensor CreateSensor(double abscissa, double ordinata, Guid planId, Guid channelId, string sensorName,
            int inputNumber)
        {
            var sensor = new PlansCameraSensor(abscissa, ordinata, FindFreeId(_sensors), planId, channelId, sensorName, inputNumber);
            _sensors.Add(sensor);

            return sensor;
        }

        public PlansCameraRelay CreateRelay(double abscissa, double ordinata, Guid planId, Guid channelId, string triggerName,
            int outputNumber)
        {
            var relay = new PlansCameraRelay(abscissa, ordinata, FindFreeId(_relays), planId, channelId, triggerName, outputNumber);
            _relays.Add(relay);

            return relay;
        }

        /// <summary>
        /// Picks the first free link id the same way as AddCamera; second_link_id is stored
        /// unchanged as id2.
        /// </summary>
        public void AddCoordLink(double abscissa, double ordinata, Guid plan, int second_link_id, double dist)
        {
            bool idTaken = true;

            int free_id = 0;

            while (idTaken)
            {
                idTaken = false;

                for (int i = 0; i < CoordLinksCount; i++)
                {
                    if (coord_links[i].id == free_id)
                    {
                        idTaken = true;
                        free_id++;
                    }
                }
            }
            coord_links.Add(new PlansCoordLink(abscissa, ordinata, free_id, plan, second_link_id, dist));
        }

        /// <summary>
        /// Removes only the first link with this id and stops.
        /// </summary>
        public void DeleteCoordLink(int id)
        {
            for (int i = 0; i < CoordLinksCount; i++)
            {
                if (coord_links[i].id == id)
                {
                    coord_links.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Matches on id2 rather than id; reading the count once is fine because the loop returns
        /// right after its single removal.
        /// </summary>
        public void DeleteSecondCoordLink(int secondCoordLinkId)
        {
            for (int i = 0, count = CoordLinksCount; i < count; ++i)
            {
                if (coord_links[i].id2 == secondCoordLinkId)
                {
                    coord_links.RemoveAt(i);
                    return;
                }
            }
        }

        public void DeleteCamera(int id)
        {
            for (int i = 0; i < CamerasCount; i++)
            {
                if (cameras[i].id == id)
                {
                    cameras.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every camera bound to this channel; stepping i back rechecks the slot the next
        /// camera shifted into after RemoveAt.
        /// </summary>
        public void DeleteCamera(Guid id)
        {
            for (int i = 0; i < CamerasCount; i++)
            {
                if (cameras[i].channel_id.Equals(id))
                {
                    cameras.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Rebuilds each link with this id at its current position but with the new target plan,
        /// second id and distance.
        /// </summary>
        public void SetPlanForCoordLink(int firstLinkId, Guid id_plan, int secondLinkId, double dist)
        {
            for (int i = 0; i < CoordLinksCount; i++)
            {
                if (firstLinkId == coord_links[i].id)
                {
                    coord_links[i] = new PlansCoordLink(coord_links[i].abscissa, coord_links[i].ordinata,
                        firstLinkId, id_plan, secondLinkId, dist);
                }
            }
        }

        /// <summary>
        /// Edits the camera object itself, unlike CameraSetNewCoords, which replaces it.
        /// </summary>
        public void SetChannelForCamera(int id_cam, Guid channelId)
        {
            for (int i = 0; i < CamerasCount; i++)
            {
                if (id_cam == cameras[i].id)
                {
                    cameras[i].channel_id = channelId;
                }
            }
        }

        /// <summary>
        /// When no link has this id, the first link is returned instead; null comes back only when
        /// the list is empty.
        /// </summary>
        public PlansCoordLink FindCoordLinkById(int id)
        {
            for (int i = 0; i < CoordLinksCount; i++)
            {
                if (id == coord_links[i].id)
                {
                    return coord_links[i];
                }
            }
            if (coord_links.Count > 0)
            {
                return coord_links[0];
            }
            return null;
        }

        /// <summary>
        /// With no match this returns the first camera; on an empty list cameras[0] throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public PlansCamera GetCameraById(int id)
        {
            for (int i = 0; i < CamerasCount; i++)
            {
                if (id == cameras[i].id)
                {
                    return cameras[i];
                }
            }
            return cameras[0];
        }

        /// <summary>
        /// Looks up by channel instead of element id and returns null when none matches.
        /// </summary>
        public PlansCamera GetCameraById(Guid id)
        {
            for (int i = 0; i < CamerasCount; i++)
            {
                if (id == cameras[i].channel_id)
                {
                    return cameras[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The replacement keeps id, target plan, id2 and distance, but its constructor sets width
        /// and height back to 50 by 20 and angle to 0.
        /// </summary>
        public void CoordLinkSetNewCoords(double abs, double ord, int id)
        {
            for (int i = 0; i < CoordLinksCount; i++)
            {
                if (id == coord_links[i].id)
                {
                    coord_links[i] = new PlansCoordLink(abs, ord, coord_links[i].id,
                        coord_links[i].target_plan, coord_links[i].id2, coord_links[i].distance);
                }
            }
        }

        /// <summary>
        /// The replacement keeps plan, channel and the existing field-of-view object, so the field
        /// of view does not follow the new position; width, height and angle return to 40, 20 and
        /// 0.
        /// </summary>
        public void CameraSetNewCoords(double abs, double ord, int id)
        {
            for (int i = 0; i < CamerasCount; i++)
            {
                if (id == cameras[i].id)
                {
                    cameras[i] = new PlansCamera(abs, ord, cameras[i].id, cameras[i].plan, cameras[i].channel_id, cameras[i].CameraFieldOfView);
                }
            }
        }

        public String ImageToString(String path)
        {
            return "";
        }

        public bool HasCamera(int id)
        {
            bool found = false;
            for (int i = 0; i < CamerasCount; i++)
            {
                if (id == cameras[i].id)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public bool HasCoordLink(int id)
        {
            bool found = false;
            for (int i = 0; i < CoordLinksCount; i++)
            {
                if (id == coord_links[i].id)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        #region Члены IComparable<Plan>

        /// <summary>
        /// Orders plans by Name with the string's culture-sensitive comparison; a null plan sorts
        /// first, since any plan compares greater than it.
        /// </summary>
        public int CompareTo(Plan plan)
        {
            if (plan != null)
            {
                return Name.CompareTo(plan.Name);
            }

            return 1;
        }

        #endregion

        public override string ToString()
        {
            return Name + " {" + Id + "}";
        }

        public delegate void PlansSaveEventHandler(object sender, PlansEventArgs e);

        public event PlansSaveEventHandler PlansSave;

        /// <summary>
        /// Stored data without the optional sensor and relay fields leaves them null; they are
        /// reset to empty lists so Sensors, Relays, CreateSensor and CreateRelay can rely on them.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (_sensors == null)
                _sensors = new List<PlansCameraSensor>();

            if (_relays == null)
                _relays = new List<PlansCameraRelay>();
        }

        public class PlansEventArgs : EventArgs
        {
            public readonly String msg;

            public PlansEventArgs(String message)
            {
                msg = message;
            }
        }
    }
}
