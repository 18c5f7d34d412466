/// <summary>
/// Reports whether a name is supported and maps an array of doubles to a new array.
/// </summary>
public interface IDataTransformer {
	bool IsSupported(string name);
	double[] Transform(double[] values);
}
