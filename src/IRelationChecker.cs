/// <summary>
/// Contract with one check of whether this instance is related to another of the same interface.
/// </summary>
public interface IRelationChecker
{
	bool IsRelatedTo(IRelationChecker other);
}
