/// <summary>
/// Plain value that holds a viewport width and height as doubles.
/// </summary>
public struct ViewportSize {
	public double Width;
	public double Height;
}
