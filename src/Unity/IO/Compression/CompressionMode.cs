/*
 * Internal block type enum and public compression direction enum, both with explicit values.
 */
namespace Unity.IO.Compression {
  internal enum BlockType {
    Uncompressed = 0,
    Static = 1,
    Dynamic = 2
  }

  public enum CompressionMode {
    Decompress = 0,
    Compress = 1
  }
}
