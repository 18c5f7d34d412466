using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gardalor;

/// <summary>
/// Упаковывает фреймы в UDP пакеты заданного размера
/// </summary>
public class UdpFramePacker
{
    /// <summary>
    /// Five Int32 fields in BitConverter byte order: mark, total packets, packet index, frame index
    /// and frame length.
    /// </summary>
    private const Int32 HeaderSize = 20;

    private readonly Random random;

    private readonly IBytesMemoryManager memoryManager;

    private Int32 granularity;
    public const Int32 DefaultGranularity = 1400;
    /// <summary>
    /// The default 1400 gives 1380 payload bytes. Granularity must exceed 20, otherwise SplitFrame
    /// divides by zero or gets negative sizes.
    /// </summary>
    private Int32 PayloadSize { get { return Granularity - HeaderSize; } }
    public Int32 Granularity { get { return granularity; } private set { this.granularity = value; } }

    public UdpFramePacker(IBytesMemoryManager memoryManager, Int32 granuality = DefaultGranularity)
    {
        this.Granularity = granuality;
        this.random = new Random();
        this.memoryManager = memoryManager;
    }

    /// <summary>
    /// Разбивает массив фреймов или их частей (ReusableArray) на IReferencedBytes с заголовком
    /// </summary>
    public List<IReferencedBytes> BuildPackets(List<ReusableArray<Byte>> uncompounded)
    {
        List<IReferencedBytes> compounded = new List<IReferencedBytes>();

        //идентификатор упакованной группы
        Int32 mark = this.random.Next();
        //количество пакетов в группе
        Int32 totalPackets = uncompounded.Sum(GetPacketCount);
        // Packet indexes run across every frame in the group. Example: frames of 3000 and 500
        // bytes give packets 0–2 and 3, with totalPackets 4.
        Int32 iPacket = 0;

        //для каждого фрейма или части фрейма в очереди
        for (Int32 iFrame = 0; iFrame < uncompounded.Count; iFrame++)
        {
            //разбиваем фрейм или его часть на пакеты
            IReferencedBytes[] splittedFrame = this.SplitFrame( uncompounded[iFrame].Data, uncompounded[iFrame].Length );

            //для каждого пакета фрейма
            for (Int32 iSplitted = 0; iSplitted < splittedFrame.Length; iSplitted++)
            {
                //создаем пакет с заголовком
                compounded.Add(this.CreatePacket(splittedFrame[iSplitted], mark, totalPackets, iPacket++, iFrame, uncompounded[iFrame].Length));

                // The slice is no longer needed once copied into the packet. The returned packets
                // belong to the caller.
                splittedFrame[iSplitted].Dispose();
            }
        }

        //отдаем
        return compounded;
    }

    /// <summary>
    /// Собирает обратно фреймы или части фреймов (ReusableArray) из IReferencedBytes с заголовком
    /// </summary>
    public List<ReusableArray<Byte>> ReassemblePackets(IReferencedBytes[] compounded)
    {
        //словарь собранных фреймов или частей: номер фрейма - ReusableArray
        Dictionary<Int32, ReusableArray<Byte>> rebuilt = new Dictionary<Int32, ReusableArray<byte>>();

        //словарь количества записанных байт в ReusableArray для каждого фрейма
        Dictionary<Int32, Int32> rebuiltBytes = new Dictionary<Int32, Int32>();

        if (compounded.Length == 0)
        {
            return new List<ReusableArray<Byte>>();
        }

        //номер первого пакета каждого фрейма: от него пакет отсчитывает свою позицию во фрейме
        Dictionary<Int32, Int32> firstPackets = new Dictionary<Int32, Int32>();
        // Because indexes are global to the group, a packet's offset in its frame is (iPacket −
        // first packet of that frame) × PayloadSize. Packets are expected to come from one
        // BuildPackets call.
        foreach (IReferencedBytes currentPacket in compounded)
        {
            ReadHeader(currentPacket, out Int32 mark, out Int32 totalPackets, out Int32 iPacket, out Int32 iFrame, out Int32 rebuiltLength);
            // Packets may arrive in any order, so the lowest index is kept rather than the first
            // one seen.
            if (!firstPackets.TryGetValue(iFrame, out Int32 first) || iPacket < first)
            {
                firstPackets[iFrame] = iPacket;
            }
        }

        //для каждого пакета
        foreach (IReferencedBytes currentPacket in compounded)
        {
            //получаем все параметры и данные начиная с 20го байта
            ReadHeader(currentPacket, out Int32 mark, out Int32 totalPackets, out Int32 iPacket, out Int32 iFrame, out Int32 rebuiltLength);
            var currentData = this.ExtractPayload(currentPacket);

            //если фрейма или части фрейма с таким номером еще не существует в массиве, выделить память под него
            if (!rebuilt.ContainsKey(iFrame))
            {
                // Int64 keeps totalPackets × payload from overflowing. Negative or oversized
                // header lengths are rejected before the array is allocated.
                Int64 maxFrameLength = (Int64)totalPackets * Math.Max(this.PayloadSize, currentData.Length);
                if (rebuiltLength < 0 || rebuiltLength > maxFrameLength)
                {
                    throw new ArgumentException("Frame length in packet header is out of range.", "compounded");
                }
                rebuilt.Add(iFrame, new ReusableArray<Byte>(new Byte[rebuiltLength]));
                rebuiltBytes.Add(iFrame, 0);
            }

            // Example: packet 2 of a frame that starts at packet 1 writes at offset 1380.
            Int64 position = (Int64)(iPacket - firstPackets[iFrame]) * this.PayloadSize;
            // This stops a packet from writing past the length given in its header.
            if (currentData.Length > rebuilt[iFrame].Data.Length - position)
            {
                throw new ArgumentException("Packet data exceeds frame length in packet header.", "compounded");
            }

            //записать данные пакета в свой фрейм или его часть на свои позиции
            Buffer.BlockCopy(currentData, 0, rebuilt[iFrame].Data, (Int32)position, currentData.Length);
            //увеличить количество записанных байт фрейма на размер записанных данных
            rebuiltBytes[iFrame] += currentData.Length;
        }

        // Frames come back ordered by frame index. Bytes of packets that never arrived stay zero.
        return rebuilt.OrderBy(x => x.Key).Select(x => x.Value).ToList( );
    }

    /// <summary>
    /// Упаковывает IReferencedBytes в IReferencedBytes с 20 байтным заголовком
    /// </summary>
    private IReferencedBytes CreatePacket(IReferencedBytes rawData, Int32 mark, Int32 totalPackets, Int32 thisPacket, Int32 thisFrame, Int32 thisFrameLenght)
    {
        // This keeps every packet within Granularity bytes.
        if (rawData.Length > this.PayloadSize)
        {
            throw new ArgumentException("Length of parameter can't be more than Granuality", "rawData");
        }

        // The last packet of a frame is shorter: its data length plus the 20-byte header.
        var compound = this.memoryManager.CreateReferencedBytes(rawData.Length + HeaderSize);

        Buffer.BlockCopy(BitConverter.GetBytes(mark),         0, compound.Buffer, compound.Offset     , 4);
        Buffer.BlockCopy(BitConverter.GetBytes(totalPackets), 0, compound.Buffer, compound.Offset +  4, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(thisPacket),   0, compound.Buffer, compound.Offset +  8, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(thisFrame),    0, compound.Buffer, compound.Offset + 12, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(thisFrameLenght), 0, compound.Buffer, compound.Offset + 16, 4);
        Buffer.BlockCopy(rawData.Buffer, rawData.Offset, compound.Buffer, compound.Offset + HeaderSize, rawData.Length);

        return compound;
    }

    /// <summary>
    /// Из IReferencedBytes с 20 байтным заголовком получает byte[]
    /// </summary>
    private Byte[] ExtractPayload(IReferencedBytes compound)
    {
        // At least one payload byte is required. SplitFrame never makes empty slices, so a
        // zero-length frame sends no packets and is absent after reassembly.
        if (compound.Length <= HeaderSize)
        {
            throw new ArgumentException("Compound data too short for current udppacker settings.", "compound");
        }

        var rawData = new Byte[compound.Length - HeaderSize]; 
        Buffer.BlockCopy(compound.Buffer, compound.Offset + HeaderSize, rawData, 0, rawData.Length);
        return rawData;
    }

    /// <summary>
    /// Разбирает 20 байтный заголовок пакета
    /// </summary>
    public static void ReadHeader(IReferencedBytes compound, out Int32 mark, out Int32 totalPackets, out Int32 thisPacket, out Int32 thisFrame, out Int32 thisFrameLenght)
    {
        if (compound.Length < HeaderSize)
        {
            throw new ArgumentException("Compound data too short for current udppacker settings.", "compound");
        }

        mark          = BitConverter.ToInt32(compound.Buffer, compound.Offset);
        totalPackets  = BitConverter.ToInt32(compound.Buffer, compound.Offset + 4);
        thisPacket    = BitConverter.ToInt32(compound.Buffer, compound.Offset + 8);
        thisFrame     = BitConverter.ToInt32(compound.Buffer, compound.Offset + 12);
        thisFrameLenght = BitConverter.ToInt32(compound.Buffer, compound.Offset + 16);
    }

    /// <summary>
    /// Разбивает фрейм или его часть (byte[]) на IRefBytes по размеру granuality за вычетом заголовка
    /// </summary>
    private IReferencedBytes[] SplitFrame(Byte[] rawFrame, Int32 length)
    {
        // Example with 1380 payload bytes: a length of 3000 gives 2 full slices plus 240 bytes, so
        // 3 slices in total.
        Int32 packetsFull = length / this.PayloadSize;
        Int32 lastPacketBytes = length % this.PayloadSize;
        var splittedFrame = new IReferencedBytes[packetsFull + (lastPacketBytes > 0 ? 1 : 0)];

        for (Int32 i = 0; i < packetsFull; i++)
        {                
            splittedFrame[i] = this.memoryManager.CreateReferencedBytesFrom(rawFrame, this.PayloadSize * i, this.PayloadSize);
        }
        if (lastPacketBytes > 0)
        {
            splittedFrame[packetsFull] = this.memoryManager.CreateReferencedBytesFrom(rawFrame, packetsFull * this.PayloadSize, lastPacketBytes);
        }

        return splittedFrame;
    }

    private Int32 GetPacketCount(ReusableArray<Byte> rawFrame)
    {
        // This must match SplitFrame's count, because totalPackets is written into every header
        // before any frame is split.
        return rawFrame.Length / this.PayloadSize + (rawFrame.Length % this.PayloadSize > 0 ? 1 : 0);
    }
}
