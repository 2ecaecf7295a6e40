namespace WebSocketSharp
{
  /// <summary>
  /// Specifies the compression method used to compress a message.
  /// </summary>
  public enum CompressionMethod : byte
  {
    /// <summary>
    /// Specifies non compression.
    /// </summary>
    None,
    /// <summary>
    /// Specifies DEFLATE.
    /// </summary>
    Deflate
  }
}
