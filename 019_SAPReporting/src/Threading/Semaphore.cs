using System;
using System.Threading;

namespace SAP.Reporting.Threading
{
	/// <summary>
	/// Semaphore
	/// 
	/// A counting semaphore. 
	/// It is thread-safe and self-contained. Uses Monitor based locking.
	/// </summary>
	public class Semaphore
	{
		int m_capacity;
		int m_count = 0;

		/// <summary>
		/// Creates an un-bounded semaphore
		/// </summary>
		public Semaphore () : this (-1)
		{
		}

		/// <summary>Synchronizes the internal state at access. </summary>
		private readonly object m_lock = new object ();

		/// <summary>Creates a semaphore with the given capacity, the number of "permissions" you can have. Can't go out-of-range.</summary>
		public Semaphore (int capacity)
		{
			// convert to max int
			if (capacity == -1)
				capacity = int.MaxValue;
			else if (capacity < -1)
				throw new ArgumentOutOfRangeException ("capacity");

			m_capacity = capacity;
			m_count = 0;
		}

		/// <summary>Observer property for the number of used resources.</summary>
		public int Count
		{
			get
			{
				int result;
				lock (m_lock)
				{
					result = m_count;
				}
				return result;
			}
		}

		/// <summary>Ups the semaphore count.</summary>
		/// <returns>True when the count could be incremented before the optional 
		/// time-out; otherwise false.</returns>
		public bool Up ()
		{
			return Up (1, -1);
		}

		/// <summary>Ups the semaphore count.</summary>
		/// <param name="count">The freed resource count.</param>
		/// <returns>True when the count could be incremented before the optional 
		/// time-out; otherwise false.</returns>
		public bool Up (int count)
		{
			return Up (count, -1);
		}

		/// <summary>Ups the semaphore count.</summary>
		/// <param name="count">The released resource count.</param>
		/// <param name="msTimeout">The time-out in milliseconds. Use zero to 
		/// specify no waiting. Use -1 to specify unlimited waiting.</param>
		/// <returns>True when the count could be incremented before the optional 
		/// time-out; otherwise false.</returns>
		public bool Up (int count, int msTimeout)
		{
			lock (m_lock)
			{
				// Can't allocate beyond capacity
				while (m_count + count > m_capacity)
					if (!Monitor.Wait (m_lock, msTimeout))
						return false;

				m_count = m_count + count;
				// All waiters are woken so a blocked Down can recheck the count.
				Monitor.PulseAll (m_lock);
			}
			return true;
		}

		/// <summary>Downs the semaphore count.</summary>
		/// <returns>True when the count could be decremented before the optional 
		/// time-out; otherwise false.</returns>
		public bool Down ()
		{
			return Down (1);
		}

		/// <summary>Downs the semaphore count.</summary>
		/// <param name="count">The allocated resource count.</param>
		/// <returns>True when the count could be decremented before the optional 
		/// time-out; otherwise false.</returns>
		public bool Down (int count)
		{
			return Down (count, -1);
		}

		/// <summary>Downs the semaphore count.</summary>
		/// <param name="count">The allocated resource count.</param>
		/// <param name="msTimeout">The time-out in milliseconds. Use zero to 
		/// specify no waiting. Use -1 to specify unlimited waiting.</param>
		/// <returns>True when the count could be decremented before the optional 
		/// time-out; otherwise false.</returns>
		public bool Down (int count, int msTimeout)
		{
			lock (m_lock)
			{
				// Can't release if we don't have it to release
				while (m_count < count)
					if (!Monitor.Wait (m_lock, msTimeout))
						return false;

				m_count = m_count - count;
				// Wakes all waiters, which may include an Up blocked on capacity.
				Monitor.PulseAll (m_lock);
			}
			return true;
		}
	}
}
