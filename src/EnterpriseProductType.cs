/// <summary>
/// Product type whose Name, "Enterprise", is put into product titles.
/// </summary>
public class EnterpriseProductType : ArchiveRequestSource
{
    public string Name
    { get { return "Enterprise"; } }
}
