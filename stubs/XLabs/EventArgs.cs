// Stand-in for XLabs' EventArgs<T> (XLabs): event data that carries one value.
namespace XLabs
{
	public class EventArgs<T> : System.EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
