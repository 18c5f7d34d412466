/*
 * Gives request handlers a fixed pipeline: a derived class prepares in Initialize and computes one
 * result object in ProcessAndGetResult, and the base class serializes it, encodes each packet with
 * Cipher and streams it to OutputStream. Failures in either derived step are rethrown as
 * GardalorException with the original as inner exception. A null result sends nothing. Big results
 * go out as a leading chunk-count packet followed by fixed-size chunks; otherwise Serializer.Split
 * decides the packets. ClosingDelegate is polled before sending and before each packet, so a
 * closing connection stops output midway.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Gardalor.Logger;
using Gardalor.Util;
 using CommonTools.SocketsRW;

namespace Gardalor.ClientServer
{
  public abstract class SingleObjectRequestProcessor<TRequestType, TData> : RequestProcessor<TRequestType>
    where TRequestType : ServerRequest
      where TData : class
  {        
    /// <summary>
    /// Chunk size for big results: 8388608 bytes, which is 8 MiB.
    /// </summary>
    private const int BigDataPartSize = 8388608;

    private readonly IStreamWriterFactory _networkUtilsService;

    protected abstract TData ProcessAndGetResult(TRequestType request);

    /// <summary>
    /// False unless a derived class overrides it; true routes the result through
    /// PrepareBigDataForSending instead of Serializer.Split.
    /// </summary>
    protected virtual bool IsBigResult { get; }

    protected SingleObjectRequestProcessor()
      : base()
    {
      _networkUtilsService = ApplicationHost.CoreServices.GetStreamWriterFactory();
    }

    protected virtual void Initialize(TRequestType request)
    {
    }

    /// <summary>
    /// Sealed, so derived classes plug in only through Initialize and ProcessAndGetResult and
    /// cannot bypass the exception wrapping below.
    /// </summary>
    protected sealed override void ProcessRequestInternal(TRequestType request)
    {
      try
      {
        Initialize(request);
      }
      catch (Exception ex)
      {
        throw new GardalorException(string.Format("Error while initialize ${0}", this), ex);
      }

      TData result;
      try
      {
        result = ProcessAndGetResult(request);
      }
      catch (Exception ex)
      {
        throw new GardalorException(string.Format("Error while getting result ${0}", this), ex);
      }

      if (result != null)
      {
        // Checked again after the work is done, so a request whose connection is closing produces
        // no output at all.
        if (ClosingDelegate())
          return;
        SendData(result, IsBigResult);
      }
    }

    private void SendData(TData data, bool bigData)
    {
      var packets = bigData ? PrepareBigDataForSending(data) : Serializer.Split(data);
      // Every packet, including the count packet of a big result, passes through Cipher.Encode
      // before it is written.
      packets = packets.Select(t => Cipher.Encode(t)).ToList();

      // The writer is disposed even when ClosingDelegate ends the loop early.
      using (var writer = _networkUtilsService.CreateWriter(OutputStream, 5, 0))
      {
        foreach (var packet in packets)
        {
          if (ClosingDelegate())
            return;

          WriteRawData(writer, packet.Data, packet.Offset, packet.Length);
        }
      }
    }

    private IList<ReusableArray<byte>> PrepareBigDataForSending(TData data)
    {
      var packets = new List<ReusableArray<byte>>();

      //если мы вайтимся, то перед вайтом можем передать объем большого трафика
      //в этом случае его не будет нужно высчитывать тому, кто его получит
      var serializedData = SerializationHelper.TrySerialize(data);
      // Ceiling division: 20000000 bytes gives (20000000 + 8388607) / 8388608 = 3 chunks, while
      // empty data gives 0 and only the count packet is sent.
      var countOfLargePayloadPackets = (serializedData.Length + BigDataPartSize - 1) / BigDataPartSize;
      var serializedLargePayloadWrapper = SerializationHelper.TrySerialize(new LargePayloadWrapper(countOfLargePayloadPackets));
      var wrapper = new ReusableArray<byte>(serializedLargePayloadWrapper);
      packets.Add(wrapper);

      for (int i = 0; i < serializedData.Length; i += BigDataPartSize)
      {
        // The last chunk takes the remainder: for 20000000 bytes the chunks start at 0, 8388608
        // and 16777216, the last being 3222784 bytes.
        int sizeOfUnit = (i + BigDataPartSize <= serializedData.Length) ? BigDataPartSize : serializedData.Length - i;
        var unit = new ReusableArray<byte>(serializedData, i, sizeOfUnit);
        packets.Add(unit);
      }
      return packets;
    }

    private void WriteRawData(IStreamWriter windowedStreamWriter, byte[] outputBytes, int offset, int count)
    {
      // Each packet is framed by a length header from HttpHelper.GetPartHeader, and header and
      // payload are joined into one buffer so they go out in a single Write call.
      var countBytes = HttpHelper.GetPartHeader(count);

      var resultBytes = new byte[countBytes.Length + count];
      Buffer.BlockCopy(countBytes, 0, resultBytes, 0, countBytes.Length);
      Buffer.BlockCopy(outputBytes, offset, resultBytes, countBytes.Length, count);

      windowedStreamWriter.Write(resultBytes, 0, resultBytes.Length, false);
    }
  }
}
