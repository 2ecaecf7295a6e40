using System;

namespace WebSocketSharp.Net
{
  /// <summary>
  /// Contains the values of the HTTP authentication schemes.
  /// </summary>
  [Flags]
  public enum AuthenticationSchemes
  {
    /// <summary>
    /// Specifies no authentication.
    /// </summary>
    None      = 0,
    /// <summary>
    /// Specifies digest authentication.
    /// </summary>
    Digest    = 1,
    /// <summary>
    /// Specifies basic authentication.
    /// </summary>
    Basic     = 8,
    /// <summary>
    /// Specifies anonymous authentication.
    /// </summary>
    Anonymous = 0x8000
  }
}
