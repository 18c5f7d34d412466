using System;
using System.Security;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Gardalor.PlatformInvoke
{
	///<summary>
	/// [en] The exception that is thrown when the ScaleBitmap method got an exception from native code.
	/// [ru] Исключение, которое кидается, когда метод ScaleBitmap получил исключение из неуправляемого кода.
	///</summary>
	[Serializable]

	public class ScaleBitmapException : Exception
	{
		public ScaleBitmapException()
			: base()
		{
		}

		public ScaleBitmapException(String message)
			: base(message)
		{
		}

		public ScaleBitmapException(String message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// The serialization constructor lets the exception be rebuilt after crossing a
		/// serialization boundary.
		/// </summary>
		protected ScaleBitmapException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{
		}
	}
}
