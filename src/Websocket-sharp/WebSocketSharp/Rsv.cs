/*
 * Byte values for a WebSocket frame's reserved (RSV) header bit: 0 is off, 1 is on.
 */
namespace WebSocketSharp
{
  internal enum Rsv : byte
  {
    Off = 0x0,
    On  = 0x1
  }
}
