/// <summary>
/// Truncator.Truncator: http://www.dofactory.com/Patterns/PatternFlyweight.aspx?product=visualstudio
/// </summary>
internal abstract class ObjectRule
{
    /// <summary>
    /// True means drop the model; implementations may also modify it.
    /// </summary>
    public abstract bool ShouldExclude(ObjectModel2 model);
}
