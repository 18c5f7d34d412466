/*
 * Callback that receives a raw data pointer and a size when a buffer is filled.
 */
using System;

namespace Gardalor.Sound
{
	public delegate void BufferFillEventHandler(IntPtr data, int size);
}
