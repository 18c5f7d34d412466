using System;
using System.Collections.Generic;
using System.IO;
using Gardalor.ClientServer.Push;

/// <summary>
/// Малый обработчик потока сообщений от сервера к клиенту, формируемых в асинхронном режиме
/// </summary>
public class PushClient
{
    /// <summary>
    /// Written after the header in SendClientId.
    /// </summary>
    private const byte PacketType = 2;
    private const byte PacketVersion = 1;

    private Stream stream;                       // поток с сообщения с запросом
    private PayloadReader receiver;              // Объект, отвечающий за прием сообщений от сервера в данном потоке
    private PayloadWriter processor;             // Объект, отвечающий за формирование сообщений к серверу в данном потоке

    
    /// <summary>
    /// Подключиться в этом потоке к серверу через сокет
    /// </summary>
    /// <param name="serverAddress">адрес сервера</param>
    /// <param name="port">порт соединения</param>
    public bool Connect(string serverAddress, int port)
    {
        try
        {
            var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            socket.Connect(serverAddress, port);
            return Connect(new System.Net.Sockets.NetworkStream(socket));
        }
        catch (System.Net.Sockets.SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// Подключиться в этом потоке к серверу через поток
    /// </summary>
    /// <param name="newStream">поток сокета</param>
    public bool Connect(Stream newStream)
    {
        // Must run before any Send or Read call, because those use the reader and writer created
        // here.
        this.stream = newStream;

        // The reader and the writer share one codec and one transformer over the same stream.
        var codec = new FramePayloadCodec();
        var transformer = new PassThroughTransformer();

        receiver = new PayloadReader(this.stream, codec, transformer);
        processor = new PayloadWriter(this.stream, codec, transformer);

        return true;
    }

    /// <summary>
    /// Отправить серверу идентификатор клиента
    /// </summary>
    /// <param name="authGuid">идентификатор клиента</param>
    public void SendClientId(System.Guid authGuid)
    {
        // Пакет для отправки серверу
        // размер в байтах, тип пакета и кодировка
        var message = new byte[] { 0x04, 0x00, 0x00, 0x00, 0x70, 0x67, 0x6E, 0x74, PacketType, PacketVersion };
        var xparamsGuidConst = new System.Guid("202E3474-4DFE-484D-8EE8-FA1EEB545721");
        // The buffer is the 10-byte header plus two 16-byte Guids, 42 bytes in all.
        var buffer = new byte[message.Length + 32];
        message.CopyTo(buffer, 0);
        // Guid.ToByteArray uses the Guid's own byte order, not the byte order of its string form.
        xparamsGuidConst.ToByteArray().CopyTo(buffer, message.Length);
        authGuid.ToByteArray().CopyTo(buffer, message.Length + 16);
        // This is written straight to the stream and bypasses the PayloadWriter framing.
        this.stream.Write(buffer, 0, message.Length + 32);
    }

    /// <summary>
    /// Проверить ответ сервера при установлении соединения
    /// </summary>
    /// <returns>true, если получен ожидаемый код</returns>
    public bool VerifyHandshake()
    {
        // Throws InvalidCastException if the payload is not a byte array.
        var msgData = (byte[])ReadResponse();
        byte[] message = new byte
            [] { 0x04, 0x03, 0x02, 0x01 };
        // The check passes only for exactly these four bytes, compared in order.
        if (msgData.Length != message.Length)
        {
            return false;
        }
        for (int i = 0; i < message.Length; i++)
        {
            if (msgData[i] != message[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Отправить сообщение о состоянии соединения для клиента
    /// </summary>
    /// <param name="state">состояние соединения</param>
    public void SendConnectionState(ConnectionState state)
    {
        switch (state)
        {
            case ConnectionState.Init:
                this.Send("init");     // запросить инициализацию соединения с push-сервером
                break;
            case ConnectionState.Push:
                this.Send("push");     // запросить доступ к push-потоку
                break;
            // Only Init and Push have a message. Any other state throws.
            default:
                throw new ArgumentException("Недопустимое значение параметра состояния соединения", "state");
        }
    }

    public void SendUser(string name, string pwd)
    {
        // Only the name and the password, applied through ApplyPassword, are set on the object
        // sent.
        var userClone = new Gardalor.Config.User() { Name = name };
        userClone.ApplyPassword(pwd);
        this.Send(userClone);
    }

    /// <summary>
    /// Закрыть соединение с push-сервером
    /// </summary>
    public void Disconnect()
    {
        // Closes the reader, then the writer, then the stream. Only SocketException is swallowed.
        try
        {
            // Закрыть прием сообщений
            if (receiver != null)
            {
                this.receiver.Close();
            }

            // Закрыть отправку сообщений
            if (processor != null)
            {
                this.processor.Close();
            }

            // Закрыть поток сообщений
            if (stream != null)
            {
                this.stream.Close();
            }
        }
        catch (System.Net.Sockets.SocketException) { }
    }

    /// <summary>
    /// Получить ответ сервера
    /// </summary>
    /// <returns>полученное сообщение</returns>
    public object ReadResponse()
    {
        // Blocks until the reader returns a payload.
        return this.receiver.Read();
    }
    
    /// <summary>
    /// Отправить объект серверу
    /// </summary>
    /// <param name="o">объект к отправке</param>
    public void Send(object o)
    {
        this.processor.Write(o);
    }
}
