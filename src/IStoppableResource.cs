/// <summary>
/// Disposable resource that also exposes Flush alongside its other base interface.
/// </summary>
public interface IStoppableResource : System.IDisposable, _WJCQmPdAsAAtre9DY1iO0IttsEC {
	void Flush();
}
