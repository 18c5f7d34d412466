/// <summary>
/// Product type whose Name, "Ultra", is put into product titles.
/// </summary>
class UltraProductType : ArchiveRequestSource
{
    public string Name
    { get { return "Ultra"; } }
}
