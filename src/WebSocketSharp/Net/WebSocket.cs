/*
 * Enums for the WebSocket layer: authentication schemes, byte order, compression and frame header
 * fields. Opcode values follow the RFC 6455 frame opcodes, and Fin, Mask and Rsv are single bits
 * stored as 0 or 1.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace WebSocketSharp.Net {
  /// <summary>
  /// Powers of two, so schemes combine with bitwise OR, e.g. Digest | Basic is 9.
  /// </summary>
  [Flags]
  public enum AuthenticationSchemes {
    None = 0,
    Digest = 1,
    Basic = 8,
    Anonymous = 32768,
  }
}

namespace WebSocketSharp
{
  public enum ByteOrder : byte {
    Little,
    Big
  }
  public enum CompressionMethod : byte {
    None,
    Deflate
  }
  internal enum Fin : byte {
    More,
    Final
  }
  internal enum Mask : byte {
    Unmask,
    Mask
  }
  public enum Opcode : byte {
    Cont = 0,
    Text = 1,
    Binary = 2,
    Close = 8,
    Ping = 9,
    Pong = 10
  }
  internal enum Rsv : byte {
    Off,
    On
  }
  public enum WebSocketState : ushort {
    Connecting,
    Open,
    Closing,
    Closed
  }
}
