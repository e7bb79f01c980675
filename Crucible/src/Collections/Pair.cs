namespace Crucible.Collections
{
	/// <summary>
	/// Two values held together, such as an item of one sequence with its partner in another.
	/// </summary>
	public class Pair<T0, T1>
	{
		public T0 First { get; set; }
		public T1 Second { get; set; }

		public Pair(T0 first, T1 second)
		{
			First = first;
			Second = second;
		}
	}

	/// <summary>
	/// Two values of the same type held together.
	/// </summary>
	public class Pair<T> : Pair<T, T>
	{
		public Pair(T first, T second) : base(first, second)
		{
		}
	}
}
