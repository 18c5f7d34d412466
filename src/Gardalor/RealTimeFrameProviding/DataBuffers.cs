/*
 * A ring of T slots, each with an acquired flag and a Guid handle, with every operation locked on
 * the instance. A caller takes a slot with AcquireBuffer, which returns the stored value and a
 * fresh Guid. It then writes through UpdateBuffer and frees the slot with ReleaseBuffer, both
 * matched by that Guid. Acquisition scans the ring from lastUsedBufferIndex. When every slot is
 * taken, it reuses one anyway and clears its value. The count never drops below two.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Класс, в котором организуется очередь из набора буферов для одновременного доступа
    /// из нескольких потоков.
    /// </summary>
    public class DataBuffers<T>
    {
        /// <summary>
        /// Lower bound applied by the constructor and ChangeBuffersCount; a request for 0 or 1
        /// buffers gives 2.
        /// </summary>
        private const int MinAvailableBuffersCount = 2;

        private int buffersCount;

        private Guid[] buffersGuids;
        private T[] buffersStorages;
        private bool[] buffersAcquireStatuses;
        /// <summary>
        /// Ring cursor: the slot AcquireBuffer checks first. It wraps to 0 at buffersCount.
        /// </summary>
        private int lastUsedBufferIndex;

        /// <summary>
        /// Static in a generic class, so it is read once per closed type such as
        /// DataBuffers&lt;byte[]&gt;.
        /// </summary>
        protected static readonly bool EnableDebugLogging = Gardalor.DebugParams.Instance.DebugVisualizationParams.EnableDebugLogging;


        public DataBuffers(int buffersCount)
        {
            lock (this)
            {
                if (buffersCount < MinAvailableBuffersCount)
                    buffersCount = MinAvailableBuffersCount;

                this.buffersCount = buffersCount;

                this.buffersStorages = new T[this.buffersCount];
                this.buffersGuids = new Guid[this.buffersCount];
                this.buffersAcquireStatuses = new bool[this.buffersCount];

                // Nested lock on the same object is allowed because Monitor locks are reentrant.
                ClearBuffers();
            }
        }

        /// <summary>
        /// Возвращает количество буферов.
        /// </summary>
        public int GetBuffersCount()
        {
            lock (this)
            {
                return this.buffersCount;
            }
        }

        /// <summary>
        /// Очищает буфера, делая их свободными.
        /// </summary>
        public void ClearBuffers()
        {
            lock (this)
            {
                for (int index = 0; index < this.buffersCount; ++index)
                {
                    // For reference types this is null, so the next acquirer of the slot receives
                    // null and must supply a value via UpdateBuffer.
                    this.buffersStorages[index] = default(T);
                    this.buffersGuids[index] = Guid.Empty;
                    this.buffersAcquireStatuses[index] = false;
                }

                this.lastUsedBufferIndex = 0;
            }
        }

        /// <summary>
        /// Изменяет произвольным образом количество буферов. При изменении количества буферов,
        /// текущие буфера не пересоздаются.
        /// </summary>
        /// <param name="wantCapacity">Желаемое количество буферов.</param>
        public void ChangeBuffersCount(int wantCapacity)
        {
            lock (this)
            {
                if (wantCapacity < MinAvailableBuffersCount)
                    wantCapacity = MinAvailableBuffersCount;

                // Array.Resize keeps existing slots, including acquired ones, and the cursor is
                // unchanged; only the appended slots are reset.
                if (wantCapacity > this.buffersCount)
                {
                    Array.Resize(ref this.buffersAcquireStatuses, wantCapacity);
                    Array.Resize(ref this.buffersStorages, wantCapacity);
                    Array.Resize(ref this.buffersGuids, wantCapacity);

                    for (int index = this.buffersCount; index < wantCapacity; index++)
                    {
                        this.buffersStorages[index] = default(T);
                        this.buffersGuids[index] = Guid.Empty;
                        this.buffersAcquireStatuses[index] = false;
                    }
                }
                else
                {
                    if (wantCapacity < this.buffersCount)
                    {
                        // Copies wantCapacity slots starting at the cursor and wrapping, so the
                        // cursor slot becomes index 0. For example, 5 slots with cursor 3 shrunk
                        // to 3 keep old slots 3, 4 and 0. Old slots 1 and 2 vanish, and their
                        // Guids then match nothing.
                        bool[] tempBoolArray = new bool[wantCapacity];
                        Guid[] tempGuidArray = new Guid[wantCapacity];
                        T[] tempTArray = new T[wantCapacity];

                        int currentUsedBufferIndex = this.lastUsedBufferIndex;
                        for (int index = 0; index < wantCapacity; index++)
                        {
                            tempBoolArray[index] = this.buffersAcquireStatuses[currentUsedBufferIndex];
                            tempTArray[index] = this.buffersStorages[currentUsedBufferIndex];
                            tempGuidArray[index] = this.buffersGuids[currentUsedBufferIndex];

                            currentUsedBufferIndex++;
                            if (currentUsedBufferIndex >= this.buffersCount)
                                currentUsedBufferIndex = 0;
                        }

                        this.buffersAcquireStatuses = tempBoolArray;
                        this.buffersStorages = tempTArray;
                        this.buffersGuids = tempGuidArray;
                        this.lastUsedBufferIndex = 0;
                    }
                }
                // Set in every case; an unchanged count touches nothing else.
                this.buffersCount = wantCapacity;
            }
        }

        /// <summary>
        /// Выделяет один свободный буфер из набора.
        /// </summary>
        /// <param name="buffId">Идентификатор выделеного буфера.</param>
        /// <returns>Выделенный буфер. Если свободных буферов больше нет, то возвращает null.</returns>
        public T AcquireBuffer(out Guid buffId)
        {
            lock (this)
            {
                // If the cursor slot is free it is taken as is, without moving the cursor.
                if (this.buffersAcquireStatuses[this.lastUsedBufferIndex] == true)
                {
                    // смотрим все наше кол-во буферов
                    int preIndex = this.lastUsedBufferIndex;
                    this.MoveUsedBufferIndex();
                    // Walks at most one full lap and stops at the first free slot; ending back on
                    // preIndex means every slot is acquired.
                    while (preIndex != this.lastUsedBufferIndex)
                    {
                        if (this.buffersAcquireStatuses[this.lastUsedBufferIndex] == false)
                        {
                            break;
                        }
                        this.MoveUsedBufferIndex();
                    }
                    // если занятых буферов, то мы смотрим один, перезаписываем и в работу
                    if (preIndex == this.lastUsedBufferIndex)
                    {
                        this.MoveUsedBufferIndex();
                        if (this.buffersAcquireStatuses[this.lastUsedBufferIndex] == true)
                        {
                            this.buffersStorages[this.lastUsedBufferIndex] = default(T);
                            if (EnableDebugLogging)
                                LogHost.GetLogger2("DebugVisualization_DataBufferRealloc").LogInfo("Realloc BytesBuffers: " + (this is BytesBuffers));
                        }
                    }
                }

                this.buffersAcquireStatuses[this.lastUsedBufferIndex] = true;
                // A new Guid per acquisition means a previous holder of a reused slot no longer
                // matches. Its later UpdateBuffer and ReleaseBuffer calls then do nothing.
                this.buffersGuids[this.lastUsedBufferIndex] = Guid.NewGuid();
                buffId = this.buffersGuids[this.lastUsedBufferIndex];

                // May be default(T) for a fresh, cleared or forcibly reused slot.
                return this.buffersStorages[this.lastUsedBufferIndex];
            }
        }

        private void MoveUsedBufferIndex()
        {
            this.lastUsedBufferIndex++;
            if (this.lastUsedBufferIndex == this.buffersCount)
                this.lastUsedBufferIndex = 0;
        }

        /// <summary>
        /// Обновляет информацию в буфере.
        /// </summary>
        /// <param name="buffId">Идентификатор буфера, который нужно обновить.</param>
        /// <param name="buffer">Обновленная информация о буфере.</param>
        public void UpdateBuffer(Guid buffId, T buffer)
        {
            lock (this)
            {
                // All slots are scanned; an unknown Guid changes nothing.
                for (int index = 0; index < this.buffersCount; index++)
                {
                    if (this.buffersGuids[index] == buffId)
                    {
                        this.buffersStorages[index] = buffer;
                    }
                }
            }
        }

        /// <summary>
        /// Освобождает буфер.
        /// </summary>
        /// <param name="buffId">Идентификатор буфера, который надо освободить.</param>
        public void ReleaseBuffer(Guid buffId)
        {
            lock (this)
            {
                for (int index = 0; index < this.buffersCount; index++)
                {
                    if (this.buffersGuids[index] == buffId)
                    {
                        // Only the flag is cleared; the value and Guid stay. The next acquirer of
                        // this slot therefore gets the old value back.
                        this.buffersAcquireStatuses[index] = false;
                    }
                }
            }
        }
    }
}
