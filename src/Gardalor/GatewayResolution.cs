/*
 * Describes one Gateway video resolution: width and height plus an enable flag, a frame-rate
 * limit, P-frame use and a type, mapped to XML attributes of a ResolutionInfo element. It can be
 * copied, built from a width and height, parsed from text such as "1280x720", and printed as "1280
 * x 720".
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Gardalor
{
	[GardalorSerializable]
	[Serializable]
	[XmlType(TypeName = "ResolutionInfo")]
	public class GatewayResolution
	{
		[XmlAttribute("Width")]
		public int Width
		{
			get;
			set;
		}

		[XmlAttribute("Height")]
		public int Height
		{
			get;
			set;
		}

		[XmlAttribute("IsEnabled")]
		public bool IsEnabled
		{
			get;
			set;
		}

		[XmlAttribute("FpsLimit")]
		public int FpsLimit
		{
			get;
			set;
		}

		[XmlAttribute("UsePFrames")]
		public bool UsePFrames
		{
			get;
			set;
		}

		[XmlAttribute("Type")]
		public ResolutionTypes Type
		{
			get;
			set;
		}

		public GatewayResolution(GatewayResolution gatewayResolution)
		{
			Width = gatewayResolution.Width;
			Height = gatewayResolution.Height;
			IsEnabled = gatewayResolution.IsEnabled;
			FpsLimit = gatewayResolution.FpsLimit;
			UsePFrames = gatewayResolution.UsePFrames;
			Type = gatewayResolution.Type;
		}

		public GatewayResolution()
		{
		}

		public GatewayResolution(int w, int h)
		{
			Width = w;
			Height = h;
			IsEnabled = true;
		}

		/// <summary>
		/// Lower-cases the input, splits it at the first 'x', trims both halves and parses each as
		/// an int. For example, " 1920 X 1080" gives 1920 by 1080 and enabled, while "x720",
		/// "1280x" and "1280x7a" return false with resolution left null.
		/// </summary>
		public static bool TryParse(string input, out GatewayResolution resolution)
		{
			resolution = null;
			if (string.IsNullOrEmpty(input))
			{
				return false;
			}
			string text = input.ToLower().Replace('x', 'x');
			int separatorIndex = text.IndexOf('x');
			if (separatorIndex < 1 || separatorIndex == input.Length - 1)
			{
				return false;
			}
			string widthText = text.Substring(0, separatorIndex).Trim();
			string heightText = text.Substring(++separatorIndex, text.Length - separatorIndex).Trim();
			if (!int.TryParse(widthText, out int width))
			{
				return false;
			}
			if (!int.TryParse(heightText, out int height))
			{
				return false;
			}
			resolution = new GatewayResolution(width, height);
			return true;
		}

		public override string ToString()
		{
			return string.Format("{0} x {1}", Width, Height);
		}
	}

}
