/*
 * GridSize is an immutable columns-by-rows pair, and VideowallGridSizes maps each videowall grid
 * type to one. The first number in a grid type name becomes the column count, so GridType3X6 gives
 * 3 columns and 6 rows.
 */
using Gardalor.ClientServer.Videowall;

public class GridSize
{
    private int _columns;
    private int _rows;
    public int Columns { get { return _columns; } private set { _columns = value; } }
    public int Rows { get { return _rows; } private set { _rows = value; } }

    public GridSize(int columns, int rows)
    {
        Rows = rows;
        Columns = columns;
    }
}

	public class VideowallGridSizes
	{
		public static GridSize GetGridSize(VideowallGridTypes gridType)
		{
			switch (gridType)
			{
				case VideowallGridTypes.GridType2X4:
					return new GridSize(2, 4);
				case VideowallGridTypes.GridType2X6:
					return new GridSize(2, 6);
				case VideowallGridTypes.GridType3X6:
					return new GridSize(3, 6);
				case VideowallGridTypes.GridType4X8:
					return new GridSize(4, 8);
				default:
					// Any grid type not listed above throws a GardalorException.
					throw new GardalorException("Unknown mesh type video wall");
			}
		}
	}
