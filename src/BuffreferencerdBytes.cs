/*
 * Wraps a ReusableArray<byte> that several wrappers can share and exposes its window (Offset,
 * Length, Buffer) as IReferencedBytes. Each wrapper holds one consumer on the shared array.
 * CreateReferencedCopy adds a consumer before it builds a new wrapper over the same array, and
 * Dispose removes that one consumer and drops the reference. After that, the property getters, the
 * indexer, CreateReferencedCopy and GetReusableArray throw ObjectDisposedException.
 * ReferencedBytesExtensions turns plain arrays into such wrappers and copies or compares any
 * IReferencedBytes by content.
 */
using System;
using Gardalor;

    public class ReusableReferencedBytes : IDisposable, IReferencedData, IReferencedBytes
    {
        /// <summary>
        /// Dispose sets this to null, and every guarded member treats null as the disposed state.
        /// </summary>
        private ReusableArray<byte> _bytesReusable; //the only one is the valid reference, but _bytesReusable shared between many referenced bytes objects

        public int Offset
        {
            get
            {
                if (this._bytesReusable == null)
                {
                    throw new ObjectDisposedException("_bytesReusable == null");
                }

                return this._bytesReusable.Offset;
            }
        }

        public int Length
        {
            get
            {
                if (this._bytesReusable == null)
                {
                    throw new ObjectDisposedException("_bytesReusable == null");
                }

                return this._bytesReusable.Length;
            }
        }

        public byte[] Buffer
        {
            get
            {
                if (this._bytesReusable == null)
                {
                    throw new ObjectDisposedException("_bytesReusable == null");
                }

                return this._bytesReusable.Data;
            }
        }

        public byte this[int relativeIndex]
        {
            get
            {
                if (this._bytesReusable == null)
                {
                    throw new ObjectDisposedException("_bytesReusable == null");
                }

                // Indexes are relative to Offset: with Offset 4, index 2 reads Buffer[6]. The
                // index meets only the array's own bounds, not Length.
                return this.Buffer[this.Offset + relativeIndex];
            }
            set
            {
                if (this._bytesReusable == null)
                {
                    throw new ObjectDisposedException("_bytesReusable == null");
                }

                this.Buffer[this.Offset + relativeIndex] = value;
            }
        }

        public ReusableReferencedBytes(ReusableArray<byte> bytesReusable)
        {
            if (bytesReusable == null)
            {
                throw new ArgumentNullException("bytesReusable");
            }

            this._bytesReusable = bytesReusable;
        }

        public IReferencedBytes CreateReferencedBytesCopy()
        {
            // This goes through CreateReferencedCopy, so the copy counts as a new consumer and
            // must be disposed on its own.
            return this.CreateReferencedCopy() as IReferencedBytes;
        }

        public IReferencedBytes CreateSubReferencedBytes(int startIndex, int length)
        {
            // The window takes its own referenced copy of this object, so disposing this wrapper
            // does not end the window's use of the array.
            return SubReferencedBytes.Create(this, startIndex, length);
        }

        public void Dispose()
        {
            // The null check makes a second Dispose a no-op, so the shared array loses exactly one
            // consumer per wrapper.
            if (this._bytesReusable != null)
            {
                this._bytesReusable.DelConsumers(1);
                this._bytesReusable = null;
            }
        }

        public byte[] ToByteArray()
        {
            return ReusableArrayExtensions.ToByteArray(this._bytesReusable);
        }

        public void AddConsumers(int count)
        {
            this._bytesReusable.AddConsumers(count);
        }

        public void DelConsumers(int delCount)
        {
            // After disposal this does nothing instead of throwing.
            if (this._bytesReusable != null)
            {
                this._bytesReusable.DelConsumers(delCount);
            }
        }

        public IReferencedData CreateReferencedCopy()
        {
            if (this._bytesReusable == null)
            {
                throw new ObjectDisposedException("_bytesReusable == null");
            }

            // The consumer is added before the new wrapper exists, so the count already covers it
            // when the caller receives it. The new wrapper's Dispose later takes it back.
            this._bytesReusable.AddConsumers(1);
            return new ReusableReferencedBytes(this._bytesReusable);
        }

        public ReusableArray<byte> GetReusableArray()
        {
            if (this._bytesReusable == null)
            {
                throw new ObjectDisposedException("_bytesReusable == null");
            }

            return this._bytesReusable;
        }
    }

    public static class ReferencedBytesExtensions
    {
        public static IReferencedBytes ToReferencedBytes(this byte[] bytes)
        {
            // ReusableArray decides the consumer count the new array starts with; nothing here
            // adds to it.
            return new ReusableReferencedBytes(new ReusableArray<byte>(bytes));
        }

        public static IReferencedBytes ToReferencedBytes(this byte[] bytes, int offset, int length)
        {
            return new ReusableReferencedBytes(new ReusableArray<byte>(bytes, offset, length));
        }

        public static byte[] ToByteArray(this IReferencedBytes referencedBytes)
        {
            // Only the window is copied: with Offset 4 and Length 3, Buffer[4..6] become
            // arr[0..2].
            byte[] arr = new byte[referencedBytes.Length];
            Buffer.BlockCopy(referencedBytes.Buffer, referencedBytes.Offset, arr, 0, referencedBytes.Length);
            return arr;
        }

        public static bool ContentEquals(this IReferencedBytes left, IReferencedBytes right)
        {
            // A null right side is unequal. Two empty windows compare equal, because the loop
            // never runs.
            if (right == null)
            {
                return false;
            }

            if (left.Length != right.Length)
            {
                return false;
            }

            // Bytes are compared by relative index, so windows at different offsets, even in
            // different arrays, are equal when their bytes match.
            for (int i = 0; i < left.Length; i++)
            {
                if (left[i] != right[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
