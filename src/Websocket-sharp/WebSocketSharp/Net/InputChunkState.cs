/*
 * Internal states for parsing a chunked HTTP body and its trailer section.
 */
namespace WebSocketSharp.Net
{
  internal enum InputChunkState
  {
    None,
    Body,
    BodyFinished,
    Trailer
  }
}
