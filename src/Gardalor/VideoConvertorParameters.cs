using System;

namespace Gardalor
{
	/// <summary>
	/// The conversions (scaling, cropping) that a decoding subscriber asks to have done on its
	/// frames right in the decoder's pipe (DecodingSubscriberParams.PostDecodingParameters); none is
	/// asked for while it is null. No caller sets one yet.
	/// </summary>
	[Serializable, GardalorSerializable]
	public class VideoConvertorParameters
	{
	}
}
