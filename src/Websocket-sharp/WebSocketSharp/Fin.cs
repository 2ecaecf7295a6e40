/*
 * Byte values for the WebSocket FIN bit; 1 marks a message's final frame.
 */
namespace WebSocketSharp
{
  internal enum Fin : byte
  {
    More  = 0x0,
    Final = 0x1
  }
}
