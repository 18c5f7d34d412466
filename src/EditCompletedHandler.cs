/// <summary>
/// Delegate вызова после завершения редактирования.
/// </summary>
/// <param name="result">Результат редактирования.</param>
public delegate void EditCompletedHandler(EditResult result);
