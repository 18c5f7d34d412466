/*
 * Holds caption placement and font size, defaulting to left, top and 12. CaptionFontSize stores
 * the raw size, FontSize reads it clamped to the 5 to 40 range, and a deserialization hook fills
 * in a missing size so neither property reads 0.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
	[GardalorSerializable]
	[Serializable]
	public class CaptionParameters
	{
		private ViewerHorizontalAlignment _viewerHorizontalAlignment;
		private ViewerVerticalAlignment _viewerVerticalAlignment;
		/// <summary>
		/// Nullable so the deserialization hook can tell a size that was never stored from one that
		/// was.
		/// </summary>
		private double? _captionFontSize;

		public const double DefaultFontSize = 12d;
		public const double MinimumFontSize = 5d;
		public const double MaximumFontSize = 40d;

		public const ViewerHorizontalAlignment DefaultHorizontalAlignment = ViewerHorizontalAlignment.Left;
		public const ViewerVerticalAlignment DefaultVerticalAlignment = ViewerVerticalAlignment.Top;

		public CaptionParameters()
		{
			ViewerHorizontalAlignment = DefaultHorizontalAlignment;
			ViewerVerticalAlignment = DefaultVerticalAlignment;
			CaptionFontSize = DefaultFontSize;
		}

		public ViewerHorizontalAlignment ViewerHorizontalAlignment
		{
			get => _viewerHorizontalAlignment;
			set => _viewerHorizontalAlignment = value;
		}

		public ViewerVerticalAlignment ViewerVerticalAlignment
		{
			get => _viewerVerticalAlignment;
			set => _viewerVerticalAlignment = value;
		}

		public double CaptionFontSize
		{
			get => _captionFontSize.GetValueOrDefault();
			set => _captionFontSize = value;
		}

		/// <summary>
		/// Clamps the stored size without changing it: 3 reads as 5, 50 as 40, and 20 stays 20. NaN
		/// fails every comparison, so it reads as 12.
		/// </summary>
		public double FontSize
		{
			get
			{
				double fontSize = _captionFontSize.GetValueOrDefault();

				if (fontSize >= MinimumFontSize && fontSize <= MaximumFontSize)
					return fontSize;

				if (fontSize < MinimumFontSize)
					return MinimumFontSize;

				return fontSize > MaximumFontSize ? MaximumFontSize : DefaultFontSize;
			}
		}

		/// <summary>
		/// Builds a fresh instance on every access, so a caller can change it without affecting
		/// other callers.
		/// </summary>
		public static CaptionParameters Default => new CaptionParameters();

		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{
			if (!_captionFontSize.HasValue)
				_captionFontSize = DefaultFontSize;
		}
	}
}
