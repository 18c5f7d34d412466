/*
 * Builds an XML-serializable catalog of camera manufacturers and their models from
 * ServiceLocator.CameraDevices. GetCamerasDevices adds one XmlManufacturer for each manufacturer
 * key. Each of its model ids becomes an XmlCameraModel whose name is looked up in DevicesNames. It
 * then sorts the models and the manufacturers by name. The three data classes map to Cameras,
 * Manufacturer and Model elements, with Name and Id attributes, for XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Gardalor.Config
{
    public static class XmlCamerasDevicesPreparer
    {
        public static XmlCameras GetCamerasDevices()
        {
            var container = new XmlCameras();
            var manufacturers = container.Manufacturers;
            foreach (var pair in ServiceLocator.CameraDevices.ManufacturersDevices)
            {
                var manufacturer = new XmlManufacturer {Name = pair.Key};
                foreach (var model in pair.Value)
                {
                    var cameraModel = new XmlCameraModel
                    {
                        Id = model,
                        Name = ServiceLocator.CameraDevices.DevicesNames[model]
                    };
                    manufacturer.Models.Add(cameraModel);
                }
                // Ordinal comparison orders by character code, so uppercase sorts first: "Zeta"
                // comes before "alpha".
                manufacturer.Models.Sort((model1, model2) => string.CompareOrdinal(model1.Name, model2.Name));
                manufacturers.Add(manufacturer);
            }
            // Manufacturers are sorted only after all of them are added, with the same ordinal
            // rule as models.
            manufacturers.Sort((manufacturer1, manufacturer2) => string.CompareOrdinal(manufacturer1.Name,
                manufacturer2.Name));
            return container;
        }
    }

    [Serializable]
    [XmlType("Cameras")]
    public class XmlCameras
    {
        /// <summary>
        /// The list starts non-null, so a new container or a deserialized one can be added to at
        /// once.
        /// </summary>
        private List<XmlManufacturer> manufacturers = new List<XmlManufacturer>();

        [XmlArray("Manufacturers")]
        public List<XmlManufacturer> Manufacturers
        {
            get { return manufacturers; }
            set { manufacturers = value; }
        }
    }

    [Serializable]
    [XmlType("Manufacturer")]
    public class XmlManufacturer
    {
        private string name;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Initialized here so that a manufacturer created without models still serializes an empty
        /// Models element.
        /// </summary>
        private List<XmlCameraModel> models = new List<XmlCameraModel>();

        [XmlArray("Models")]
        public List<XmlCameraModel> Models
        {
            get { return models; }
            set { models = value; }
        }
    }

    [Serializable]
    [XmlType("Model")]
    public class XmlCameraModel
    {
        private Guid id;

        [XmlAttribute("Id")]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        private string name;

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
