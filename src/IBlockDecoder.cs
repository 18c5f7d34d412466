/// <summary>
/// Decodes a width-by-height block at an offset inside a strided byte buffer, given x and y
/// coordinate lists.
/// </summary>
public interface IBlockDecoder {
    void Decode(int width, int height, int offsetX, int offsetY, int stride, byte[] data, System.Collections.Generic.List<int> xs, System.Collections.Generic.List<int> ys);
}
