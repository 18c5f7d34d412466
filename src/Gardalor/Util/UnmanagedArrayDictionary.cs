/*
 * Maps keys to arrays of structs held outside the managed heap: each array is marshalled into one
 * unmanaged block and the map keeps only its pointer. Writes copy the array in and reads build a
 * fresh managed copy, so callers never touch the stored block. One lock guards both the map and
 * the disposed flag. Blocks are freed on Remove, replacement, Clear, Dispose and failed inserts,
 * so the map owns each block it holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gardalor.Util
{
    /// <summary>
    /// Словарь, который предназначен для хранения массива неуправляемых структур nint. Хранение в неуправляемой памяти.
    /// Потокабезопасный.
    /// </summary>
    public class UnmanagedArrayDictionary<TKey, TArrayItem> : IDisposable where TArrayItem : struct 
    {
        private static readonly Type StructureType = typeof (TArrayItem);
        private static readonly int IntMarshalLength = Marshal.SizeOf(typeof(int));
        /// <summary>
        /// Sizes come from the marshalled layout, not the managed size, and are fixed per closed
        /// generic type.
        /// </summary>
        private static readonly int StructureMarshalLength = Marshal.SizeOf(StructureType);

        private readonly object _objLocker = new object();
        private readonly Dictionary<TKey, nint> _map = new Dictionary<TKey, nint>();
        private bool _disposed;

        /// <summary>
        /// Fallback so blocks are released even when Dispose is never called; Dispose suppresses it
        /// after the first successful run.
        /// </summary>
        ~UnmanagedArrayDictionary()
        {
            Dispose();
        }

        public void Add(TKey key, TArrayItem[] arrayOfStructures)
        {
            if (arrayOfStructures == null)
                throw new ArgumentNullException("arrayOfStructures");

            // Marshalling happens before locking so the copy does not hold other threads up; until
            // the block is in the map, this method owns it.
            var intPtr = ConvertArrayOfStructuresToIntPtr(arrayOfStructures);

            lock (_objLocker)
            {
                try
                {
                    CheckDisposedFlag();

                    // Dictionary.Add throws ArgumentException on a duplicate key; that and a
                    // disposed dictionary both land in the catch, which frees the new block.
                    _map.Add(key, intPtr);
                }
                catch (Exception)
                {
                    // Если случилась ошибка в самой Add - освобождаем неуправляемую память
                    Marshal.FreeHGlobal(intPtr);
                    throw;
                }
            }
        }

        public bool TryGetValue(TKey key, out TArrayItem[] arrayOfStructures)
        {
            lock (_objLocker)
            {
                // Each successful lookup returns a new managed array, so changing it leaves the
                // stored data as it was.
                CheckDisposedFlag();

                nint intPtr;
                // ReSharper disable once InvertIf
                if (!_map.TryGetValue(key, out intPtr))
                {
                    arrayOfStructures = null;
                    return false;
                }

                // Чтение из неуправляемой памяти
                ConvertIntPtrToArrayOfStructures(intPtr, out arrayOfStructures);
                return true;
            }
        }

        public bool Contains(TKey key)
        {
            lock (_objLocker)
            {
                CheckDisposedFlag();
                return _map.ContainsKey(key);
            }
        }

        public bool Remove(TKey key)
        {
            lock (_objLocker)
            {
                CheckDisposedFlag();

                nint intPtr;
                if (!_map.TryGetValue(key, out intPtr))
                    return false;

                // The block is freed before the entry is dropped; the key is known to exist, so
                // Remove returns true.
                Marshal.FreeHGlobal(intPtr);

                return _map.Remove(key);
            }
        }

        public TArrayItem[] this[TKey key]
        {
            get
            {
                lock (_objLocker)
                {
                    CheckDisposedFlag();

                    // Наличие доступа по индексу проверяем
                    nint intPtr;
                    if (!_map.TryGetValue(key, out intPtr))
                        throw new KeyNotFoundException("UnmanagedArrayDictionary");

                    // Чтение из неуправляемой памяти
                    TArrayItem[] arrayOfStructures;
                    ConvertIntPtrToArrayOfStructures(intPtr, out arrayOfStructures);
                    return arrayOfStructures;
                }
            }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // As in Add, the array is copied before locking; every failure path below frees
                // this new block before rethrowing.
                var intPtr = ConvertArrayOfStructuresToIntPtr(value);

                lock (_objLocker)
                {
                    try
                    {
                        CheckDisposedFlag();
                    }
                    catch (ObjectDisposedException)
                    {
                        // Если словарь уже освобождён - освобождаем неуправляемую память
                        Marshal.FreeHGlobal(intPtr);
                        throw;
                    }

                    // Если был элемент под таким ключом — освобождаем память
                    nint oldIntPtr;
                    // ReSharper disable once InvertIf
                    if (_map.TryGetValue(key, out oldIntPtr))
                    {
                        Marshal.FreeHGlobal(oldIntPtr);
                        // Dropping the old entry first means the Add below cannot fail on a
                        // duplicate key.
                        _map.Remove(key);
                    }

                    try
                    {
                        _map.Add(key, intPtr);
                    }
                    catch (Exception)
                    {
                        // Если случилась ошибка в самой Add - освобождаем неуправляемую память
                        Marshal.FreeHGlobal(intPtr);
                        throw;
                    }
                }
            }
        }

        public void Clear()
        {
            lock (_objLocker)
            {
                CheckDisposedFlag();

                foreach (var intPtr in _map.Values)
                    Marshal.FreeHGlobal(intPtr);

                // Blocks are freed before the map is emptied; afterwards the dictionary stays
                // usable.
                _map.Clear();
            }
        }

        public void Dispose()
        {
            lock (_objLocker)
            {
                if (_disposed) 
                    return;

                // Чистим неуправляемую память
                Clear();
                // Set only after Clear, which checks this flag and would throw if it were already
                // set; the lock is reentrant, so Clear can take it again.
                _disposed = true;

                GC.SuppressFinalize(this);
            }
        }

        private void CheckDisposedFlag()
        {
            if (_disposed)
                throw new ObjectDisposedException("UnmanagedArrayDictionary");
        }

        private static IntPtr ConvertArrayOfStructuresToIntPtr(TArrayItem[] arrayOfStructures)
        {
            // Выделяем память: рамер int (длинна массива) + размер одной структуры * размер массива.
            var intPtr = Marshal.AllocHGlobal(IntMarshalLength + StructureMarshalLength * arrayOfStructures.Length);
            // Example: three 8-byte structs need 4 + 24 = 28 bytes, with the count at offset 0 and
            // item i at offset 4 + 8i, so item 2 starts at offset 20.
            Marshal.WriteInt32(intPtr, arrayOfStructures.Length);

            for (var i = 0; i < arrayOfStructures.Length; i++)
            {
                // fDeleteOld is false because the target memory is freshly allocated and holds no
                // earlier structure to release.
                Marshal.StructureToPtr(arrayOfStructures[i], intPtr + IntMarshalLength + StructureMarshalLength * i, false);
            }

            return intPtr;
        }

        private static void ConvertIntPtrToArrayOfStructures(IntPtr intPtr, out TArrayItem[] arrayOfStructures)
        {
            // Размер массива из первого 4х байт int
            var length = Marshal.ReadInt32(intPtr);

            // The stored count sets the array length; a count of zero yields an empty array.
            arrayOfStructures = new TArrayItem[length];
            for (var i = 0; i < length; i++)
            {
                // Each item is copied out of the block, which is left untouched for later reads.
                arrayOfStructures[i] = (TArrayItem)Marshal.PtrToStructure(intPtr + IntMarshalLength + StructureMarshalLength * i, StructureType);
            }
        }
    }
}
