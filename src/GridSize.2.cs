/*
 * Holds row and column counts that only the constructor sets, through private setters; there is no
 * range check, so zero or negative values are kept as given.
 */
using System;

public class GridSize
{
    private Int32 rows;

    public Int32 Rows
    {
        get
        { return rows; }
        private set
        { rows = value; }
    }

    private Int32 columns;

    public Int32 Columns
    {
        get
        { return columns; }
        private set
        { columns = value; }
    }

    public GridSize(Int32 rows, Int32 columns)
    {
        Columns = columns;
        Rows = rows;
    }
}
