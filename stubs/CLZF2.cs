// Stands in for CLZF2, the outside byte compressor the save code calls (Save_Load_Handler).
// It hands the work on to System.IO.Compression's DeflateStream; Decompress(Compress(x)) gives x back.
using System.IO;
using System.IO.Compression;

public static class CLZF2 {

    public static byte[] Compress(byte[] input) {
        using (MemoryStream output = new MemoryStream()) {
            using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal)) {
                deflate.Write(input, 0, input.Length);
            }
            return output.ToArray();
        }
    }

    public static byte[] Decompress(byte[] input) {
        using (DeflateStream inflate = new DeflateStream(new MemoryStream(input), CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream()) {
            inflate.CopyTo(output);
            return output.ToArray();
        }
    }
}
