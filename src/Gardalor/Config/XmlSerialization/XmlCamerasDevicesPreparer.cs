/*
 * Builds the camera device catalogue from the plugin host: one XmlManufacturer per brand key, each
 * holding one XmlCameraModel per device type id with its model name.
 */
using System;
using System.Collections.Generic;


namespace Gardalor.Config.XmlSerialization
{
	public static class XmlCamerasDevicesPreparer
	{
		public static XmlCameras GetCamerasDevices()
		{
			XmlCameras result = new XmlCameras();
			List<XmlManufacturer> xmlManufacturers = result.Manufacturers;
			foreach (KeyValuePair<string, List<Guid>> pair in ApplicationHost.PluginHost.DeviceTypesByBrand)
			{

				XmlManufacturer xmlManufacturer = new XmlManufacturer() 
				{ 
					Name = pair.Key
				};

				foreach (Guid cameraId in pair.Value)
				{
					XmlCameraModel xmlCameraModel = new XmlCameraModel() 
					{ 
						Id = cameraId,
						Name = ApplicationHost.PluginHost.DeviceModelNames[cameraId]
					};
					xmlManufacturer.Models.Add(xmlCameraModel);
				}
				// Ordinal comparison orders by code points, so uppercase names sort before
				// lowercase ones, e.g. "Zeta" before "alpha".
				xmlManufacturer.Models.Sort(
					(model1, model2) => string.CompareOrdinal(model1.Name, model2.Name));
				xmlManufacturers.Add(xmlManufacturer);
			}
			// Manufacturers are sorted once after all are added, while models were sorted per
			// manufacturer inside the loop.
			xmlManufacturers.Sort((manufacturer1, manufacturer2) =>
				string.CompareOrdinal(manufacturer1.Name, manufacturer2.Name));
			return result;
		}
	}
}
