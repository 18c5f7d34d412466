public interface IDataSourceProvider2 {
    IDispatchContext GetDataSource();
}
