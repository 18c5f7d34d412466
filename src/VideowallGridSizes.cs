/*
 * Maps each videowall grid type to a new GridSize of rows by columns, a fresh instance on every
 * call.
 */
using Gardalor;
using Gardalor.ClientServer.Videowall;

public class VideowallGridSizes
{

    public static GridSize GetGridSize(VideowallGridTypes gridType)
    {
        switch (gridType)
        {
            case VideowallGridTypes.GridType2X4:
                // Rows come first, so GridType2X4 gives 2 rows and 4 columns, 8 cells in all.
                return new GridSize(2, 4);
            case VideowallGridTypes.GridType2X6:
                return new GridSize(2, 6);
            case VideowallGridTypes.GridType3X6:
                return new GridSize(3, 6);
            case VideowallGridTypes.GridType4X8:
                return new GridSize(4, 8);
            // Any other value, including an integer cast to the enum, throws instead of returning
            // a default size.
            default:
                throw new GardalorException("Неизвестный тип сетки видеостены");
        }
    }
}
