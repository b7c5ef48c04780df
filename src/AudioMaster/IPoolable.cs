using UnityEngine.Events;

namespace AudioMaster
{
	/// <summary>
	/// An object Pool&lt;T&gt; can reuse; it raises Expired to give itself back to the pool.
	/// </summary>
	public interface IPoolable<T>
	{
		event UnityAction<T> Expired;

		void OnPooledInstanceCreated();

		void OnPooledInstanceRestored();

		void OnPooledInstanceFreed();
	}
}
