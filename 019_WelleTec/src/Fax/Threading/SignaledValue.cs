/*
 * GetValue blocks until a SetValue; several sets before one read yield a single wake-up carrying
 * the latest value.
 */
using System.Threading;

namespace Fax.Threading
{
	public class SignaledValue<T>
	{
		private readonly AutoResetEvent changedEvent = new AutoResetEvent(false);
		private T payload;

		public void SetValue(T value)
		{
			payload = value;
			changedEvent.Set();
		}

		public T GetValue()
		{
			changedEvent.WaitOne();

			return payload;
		}
	}
}
