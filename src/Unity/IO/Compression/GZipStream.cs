// Stand-in for the GZipStream of the Unity.IO.Compression port: hands on to the .NET GZipStream.
using System.IO;

namespace Unity.IO.Compression {
  public class GZipStream : System.IO.Compression.GZipStream {
    public GZipStream(Stream stream, CompressionMode mode)
      : base(stream, mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress) {
    }
  }
}
