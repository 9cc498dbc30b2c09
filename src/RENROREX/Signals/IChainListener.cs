namespace RENROREX.Signals
{
	/// <summary>
	/// Receives every event a chain broadcasts; implementors test the message type themselves.
	/// </summary>
	public interface IChainListener
	{
		void Listen<T>(T message);
	}
}
