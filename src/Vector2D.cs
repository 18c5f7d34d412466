/// <summary>
/// This is a mutable struct with public fields. Assigning to X or Y through a property getter or a
/// list indexer changes a copy, not the stored value.
/// </summary>
public struct Vector2D
{
    public double X;
    public double Y;
}
