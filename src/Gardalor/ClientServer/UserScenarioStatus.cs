namespace Gardalor.ClientServer
{
	/// <summary> Знчения состояния выполнения действия пользоватьского сценария. </summary>
	public enum UserScenarioStatus
	{
		/// <summary> Ошибка. </summary>
		Failed,

		/// <summary> Успешное выполнение. </summary>
		Activated
	}
}
