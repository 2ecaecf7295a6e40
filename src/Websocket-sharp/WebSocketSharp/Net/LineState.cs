/*
 * Internal states for the CR and LF characters that end an HTTP line.
 */
namespace WebSocketSharp.Net
{
  internal enum LineState
  {
    None,
    CR,
    LF
  }
}
