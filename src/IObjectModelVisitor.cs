/// <summary>
/// Visits plan object models; a model calls the overload for its own type from Accept.
/// </summary>
public interface IObjectModelVisitor
{
    void Visit(ObjectModel2 objectModel);

    void Visit(CameraModel camera);

    void Visit(GroupModel group);
}
