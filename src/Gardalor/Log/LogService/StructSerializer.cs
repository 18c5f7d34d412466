/*
 * Copies a value-type struct to and from a byte array using its marshalled layout, whose size
 * Marshal.SizeOf computes once in the constructor. Serialize pins the array at the offset and lets
 * Marshal.StructureToPtr write exactly UnmanagedSize bytes there. Deserialize pins the array the
 * same way and reads a struct back with PtrToStructure. Both check that the offset and count leave
 * room for a whole struct before touching memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.Log.LogService
{
    public class StructSerializer<T> where T : struct
    {
        private readonly Type _structureType;
        private readonly int _unmanagedSize;

        public StructSerializer()
        {
            _structureType = typeof(T);
            _unmanagedSize = Marshal.SizeOf(typeof(T));
        }

        public int UnmanagedSize => _unmanagedSize;

        public unsafe int Serialize(byte[] buffer, int offset, int count, T structure)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            // The struct must fit between offset and the end of the array. With a size of 22 and a
            // 30-byte buffer, offset 8 passes and offset 9 throws.
            if (offset < 0 || offset + _unmanagedSize > buffer.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            // A count larger than the struct is allowed; only UnmanagedSize bytes are written and
            // the rest are left as they were.
            if (count < _unmanagedSize)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            fixed (byte* pBuffer = &buffer[offset])
            {
                // fDeleteOld is false, so any old contents at the target are overwritten without
                // being treated as a marshalled structure.
                Marshal.StructureToPtr(structure, (IntPtr)pBuffer, false);
            }

            // Returns the number of bytes written, not count.
            return _unmanagedSize;
        }

        /// <summary>
        /// Writes at the start of the buffer; any bytes past the struct size stay untouched.
        /// </summary>
        public int Serialize(byte[] buffer, T structure)
        {
            return Serialize(buffer, 0, buffer.Length, structure);
        }

        public T Deserialize(byte[] buffer) => Deserialize(buffer, 0, buffer.Length);

        public unsafe T Deserialize(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            if (offset < 0 || offset + _unmanagedSize > buffer.Length)
            {
                throw new ArgumentNullException(nameof(offset));
            }

            if (count < _unmanagedSize)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            // fixed pins the array so the garbage collector cannot move it while the raw pointer
            // is in use.
            fixed (byte* pBuffer = &buffer[offset])
            {
                return (T)Marshal.PtrToStructure((IntPtr)pBuffer, _structureType);
            }
        }
    }
}
