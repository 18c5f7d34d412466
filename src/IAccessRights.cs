internal interface IAccessRights
{
    string UserName { get; }

    bool IsEnabled { get; set; }

    bool CanView { get; }

    bool CanControl { get; }

    bool CanConfigure { get; }

    bool CanViewArchive { get; }

    bool IsAdministrator { get; }

}
