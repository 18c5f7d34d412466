using System;

/// <summary>
/// Named one-time marker for the smoke log. Each is written as "code:message", and the code is what
/// tells markers apart when checking for duplicates.
/// </summary>
public class LogMarker {
   private readonly string _code;
   private readonly string _message;

   public string Code {
      get { return _code; }
   }

   public string Message {
      get { return _message; }
   }

   /// <summary>
   /// Private, so the only markers are the static instances below. Code and message must be
   /// non-blank, and the code must be exactly 8 characters.
   /// </summary>
   private LogMarker(string code, string message) {
      if(string.IsNullOrWhiteSpace(code)) {
         throw new ArgumentException("code");
      }
      if(string.IsNullOrWhiteSpace(message)) {
         throw new ArgumentException("message");
      }
      if(code.Length != 8) {
         throw new ArgumentException("code length != 8");
      }
      _code = code;
      _message = message;
   }

   public static LogMarker AppStarted {
      get { return _applicationStarted; }
   }

   private static readonly LogMarker _applicationStarted = new LogMarker("Nz2isoBr", "app started");

   public static LogMarker ApplicationFinished {
      get { return _applicationFinished; }
   }

   private static readonly LogMarker _applicationFinished = new LogMarker("ArGNz36y", "app finished");

   public static class AuthMarkers {
      public static LogMarker AuthorizationEnd {
         get { return _authorizationEnd; }
      }

      private static readonly LogMarker _authorizationEnd = new LogMarker("eHJXPe4K", "authorization end");

      public static LogMarker ConnectedToDemoServer {
         get { return _connectedToDemoServer; }
      }

      private static readonly LogMarker _connectedToDemoServer = new LogMarker("4Kdka2Zp", "connected to demo server");
   }

   public static class PortMarkers {
      public static LogMarker PortOpened {
         get { return _portSuccessfullyOpened; }
      }

      private static readonly LogMarker _portSuccessfullyOpened = new LogMarker("feRPxUMb", "port successfully opened");

      public static LogMarker CommonConfigSent {
         get { return _commonConfigSendedByRequest; }
      }

      private static readonly LogMarker _commonConfigSendedByRequest = new LogMarker("2BfUFCQK", "CommonConfig sended by request");
   }

   public static class Configurator {
      public static LogMarker ConfigNotNull { get; } = new LogMarker("yUVwCRJF", "recived config not null");

      public static LogMarker Connected { get; } = new LogMarker("tafrgkwt", "connected to demo server");
   }

   public static class McmVideo {
      public static LogMarker McmVideoLoaded {
         get { return _videoLoaded; }
      }

      private static readonly LogMarker _videoLoaded = new LogMarker("hdPz9xSq", "mcm video loaded");
   }

   public static class RenderMarkers {
      public static LogMarker FirstFrameRendered {
         get { return _fisrtFrameRendered; }
      }

      private static readonly LogMarker _fisrtFrameRendered = new LogMarker("Vo8a4UvD", "first frame rendered");
   }
}
