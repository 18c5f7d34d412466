using System.Collections.Generic;

public interface IRegionMaskProcessor {
	/// <summary>
	/// Stride is the row length in bytes and may exceed width; offsets place the mask inside the
	/// image.
	/// </summary>
	void ApplyRegionMask(int width, int height, int stride, int offsetX, int offsetY, byte[] mask, List<int> columns, List<int> rows);
}
