/*
 * Reuses instances of a prefab that carries a poolable component. GetObject returns a free
 * instance or creates a new one. An instance goes back to the free queue when it raises its
 * Expired event. Dispose destroys both active and free instances, and blocks further use.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace AudioMaster
{
	public class Pool<T> : IDisposable where T : MonoBehaviour, IPoolable<T>
	{
		private GameObject m_prefab = null;

		private Queue<T> m_inactiveObjects = null;
		private List<T> m_activeObjects = null;

		private bool m_isDisposed = false;

		public Pool(GameObject prefab)
		{
			if (prefab == null)
			{
				throw new ArgumentNullException("prefab");
			}

			if (prefab.GetComponent<T>() == null)
			{
				throw new ArgumentException(string.Format("Prefab does not have a {0} component.", typeof(T).Name));
			}

			m_prefab = prefab;

			m_inactiveObjects = new Queue<T>();
			m_activeObjects = new List<T>();

			m_isDisposed = false;
		}

		public int ActiveObjectCount => m_activeObjects.Count;
		public bool AnyActiveObjects => m_activeObjects.Count > 0;

		public T GetObject()
		{
			if (m_isDisposed)
			{
				throw new ObjectDisposedException(string.Empty, "Pool is disposed");
			}

			T obj = null;

			// Unity treats destroyed objects as null, so queued entries destroyed elsewhere are
			// skipped until a live one is found.
			while (m_inactiveObjects.Count > 0 && obj == null)
			{
				obj = m_inactiveObjects.Dequeue();
			}

			if (obj == null)
			{
				var instance = UnityEngine.Object.Instantiate(m_prefab);
				obj = instance.GetComponent<T>();

				obj.OnPooledInstanceCreated();
				// The expiry handler is attached once, at creation, so reused instances are never
				// subscribed twice.
				obj.Expired += HandleInstanceExpired;
			}

			if (obj != null)
			{
				m_activeObjects.Add(obj);
				obj.OnPooledInstanceRestored();
			}

			return obj;
		}

		public void Dispose()
		{
			if (!m_isDisposed)
			{
				while (m_inactiveObjects.Count > 0)
				{
					T obj = m_inactiveObjects.Dequeue();

					if (obj != null)
					{
						obj.Expired -= HandleInstanceExpired;
						UnityEngine.Object.Destroy(obj.gameObject);
					}
				}

				for (int i = 0; i < m_activeObjects.Count; ++i)
				{
					// Each object is unsubscribed before it is destroyed, so no later Expired
					// event reaches this pool.
					m_activeObjects[i].Expired -= HandleInstanceExpired;
					UnityEngine.Object.Destroy(m_activeObjects[i].gameObject);
				}

				m_activeObjects.Clear();

				m_isDisposed = true;
			}
		}

		public void ForEachActiveObject(UnityAction<T> action)
		{
			if (action != null)
			{
				for (int i = 0; i < m_activeObjects.Count; i++)
				{
					action.Invoke(m_activeObjects[i]);
				}
			}
		}

		/// <summary>
		/// The queue is first-in first-out, so the instance that has been idle longest is reused
		/// first.
		/// </summary>
		private void HandleInstanceExpired(T obj)
		{
			obj.OnPooledInstanceFreed();
			m_activeObjects.Remove(obj);
			m_inactiveObjects.Enqueue(obj);
		}
	}
}
