public static class StateAccessor
{
	internal static IGridIndexes State { get; set; }


	//Base that contains the index values
	public static int[] PrimaryIndices
	{
		get
		{
			// Returns null while State is unset.
			return State?.Columns;
		}
	}

	//Base that contains all shifted vectors of average coefficient
	public static int[] SecondaryIndices
	{
		get
		{
			// Returns null while State is unset.
			return State?.Rows;
		}
	}
}
