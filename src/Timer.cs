using UnityEngine;

public class Timer : MonoBehaviour
{
	private int m_currentIncrementIndex;
	private System.TimeSpan[] m_incrementTimes;
	private System.TimeSpan m_timeRemaining;

	public delegate void TimerFinishedHandler();
	public event TimerFinishedHandler TimerFinished;

	public delegate void TimerReachedIncrementHandler();
	public event TimerReachedIncrementHandler TimerReachedIncrement;

	public delegate void TimerChangedHandler(string time);
	public event TimerChangedHandler TimerChanged;

	public System.TimeSpan TimeRemaining
	{
		get { return m_timeRemaining; }
		set 
		{
			// Set the time
			m_timeRemaining = value;

			// Update listeners
			if (TimerChanged != null)
			{
				TimerChanged(ToString());
			}
		}
	}

	public System.TimeSpan GetNextInterval
	{
		// Clamped, so past the last interval it keeps returning the last one.
		get { return m_incrementTimes[Mathf.Clamp(m_currentIncrementIndex, 0, m_incrementTimes.Length - 1)]; }
	}

	public bool IsCountingDown
	{
		// Checks for the scheduled method by name, so it must match the Countdown method exactly.
		get { return IsInvoking("Countdown"); }
	}

	/// <summary>
	/// Starts the timer.
	/// </summary>
	/// <param name="timeRemaining">Time remaining.</param>
	public void StartTimer(System.TimeSpan timeRemaining, System.TimeSpan[] increments = null)
	{
		// Set the timer's time
		TimeRemaining = timeRemaining;

		// Set the timer's interval times (Give event listeners an update when the timer reaches one of these times)
		m_incrementTimes = increments;

		// Update the next interval index to set the time to the closest interval
		if (increments != null)
		{
			// Expects increments in descending order. The index skips every interval at or above
			// the start time. For example, 50s with [60,30,10] moves it to 30. The index is added
			// to, not reset, so call Reset before restarting.
			foreach (System.TimeSpan increment in increments)
			{
				if (TimeRemaining <= increment)
				{
					m_currentIncrementIndex++;
				}
			}
		}

		// Start the timer counting down
		if (IsInvoking("Countdown"))
		{
			CancelInvoke("Countdown");
		}
		// The first tick comes after 0.1s, then one tick every second.
		InvokeRepeating("Countdown", 0.1f, 1.0f);
	}

	/// <summary>
	/// Reduces the timer by one second. Notifies listeners if the timer reaches inerval times.
	/// </summary>
	private void Countdown()
	{
		// Increment down the time until the timer has reached 0
		if (((int) m_timeRemaining.TotalSeconds) > 0)
		{
			// Remove a second from the timer
			TimeRemaining = TimeRemaining.Subtract(new System.TimeSpan(0, 0, 1));

			// Check if it's time to give an update that the timer has reached an interval
			if (m_incrementTimes != null && (m_currentIncrementIndex < m_incrementTimes.Length)
			    && ((int) m_timeRemaining.TotalSeconds) == ((int) m_incrementTimes[m_currentIncrementIndex].TotalSeconds))
			{
				// The index moves on only when a listener is attached; with none, the same
				// interval is checked again.
				if (TimerReachedIncrement != null)
				{
					// Update the listener(s)
					TimerReachedIncrement();

					// Increment the index to the next interval time
					m_currentIncrementIndex++;
				}
			}
		}
		else
		{
			// The tick that finds zero stops the timer. From 30s, TimerFinished fires about 30.1
			// seconds after the start.
			StopTimer();

			// Update the listener(s)
			if (TimerFinished != null)
			{
				TimerFinished();
			}
		}
	}

	/// <summary>
	/// Skips the time to the next interval.
	/// </summary>
	public void SetToNextIntervalTime()
	{
		if (m_incrementTimes != null && m_currentIncrementIndex < m_incrementTimes.Length)
		{
			// Set the time to the next interval
			TimeRemaining = GetNextInterval;

			// Increment to the next interval index
			m_currentIncrementIndex++;
		}
	}

	/// <summary>
	/// Stops the countdown.
	/// </summary>
	public void StopTimer()
	{
		CancelInvoke("Countdown");
	}

	/// <summary>
	/// Resets the timer.
	/// </summary>
	public void Reset()
	{
		StopTimer();

		// Leaves TimeRemaining unchanged.
		m_currentIncrementIndex = 0;
	}

	public override string ToString()
	{
		// Use the total hours so that times longer than a day are shown in full
		if (m_timeRemaining.TotalHours >= 1)
		{
			// For example, 25h 5m shows "25h 5m", 90 seconds shows "1m 30s", and 45 seconds shows
			// "45s".
			return (int) m_timeRemaining.TotalHours + "h " + m_timeRemaining.Minutes + "m";
		}
		else if (m_timeRemaining.Minutes >= 1)
		{
			return m_timeRemaining.Minutes + "m " + m_timeRemaining.Seconds + "s";
		}
		return m_timeRemaining.Seconds + "s";
	}
}
