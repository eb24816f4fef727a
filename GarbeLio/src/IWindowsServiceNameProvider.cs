namespace GarbeLio
{
	/// <summary>
	/// RunServiceCommand builds the name from the product name, the entry assembly path and the
	/// domain system names.
	/// </summary>
	public interface IWindowsServiceNameProvider
	{
		/// <summary>
		/// Уникальное имя службы для данного пользователя
		/// </summary>
		string ServiceName { get; }
	}
}
