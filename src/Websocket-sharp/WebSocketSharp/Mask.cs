/*
 * Byte values for the WebSocket MASK bit; 1 means the payload is masked.
 */
namespace WebSocketSharp
{
  internal enum Mask : byte
  {
    Unmask = 0x0,
    Mask   = 0x1
  }
}
