internal interface IWindowState {
    System.String Title { get; }
    System.Boolean IsVisible { get; set; }
    System.Boolean IsReadOnly { get; }
    System.Boolean IsSelected { get; }
    System.Boolean IsExpanded { get; }
    System.Boolean IsLoaded { get; }
    System.Boolean IsDirty { get; }
}
