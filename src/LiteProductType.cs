/// <summary>
/// Product type whose Name is empty, so titles omit any edition name.
/// </summary>
class LiteProductType : ArchiveRequestSource
{
    public string Name
    { get { return ""; } }
}
