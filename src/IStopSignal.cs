/// <returns>Изменилось ли что-то</returns>
public delegate bool IStopSignal();
