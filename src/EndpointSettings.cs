/// <summary>
/// The product edition's name as callers read it (Name, e.g. for the product type header); each
/// edition class gives it through EditionName.
/// </summary>
public abstract class EndpointSettings
{
    public string Name
    {
        get { return EditionName(); }
    }

    public abstract string EditionName();
}
