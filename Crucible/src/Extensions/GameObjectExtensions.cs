namespace Crucible.Extensions
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// The first live object of type T, or null when there is none.
		/// </summary>
		public static T FindObjectOfType<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
		}
	}
}
