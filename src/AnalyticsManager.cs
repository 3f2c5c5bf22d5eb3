using UnityEngine;

/// <summary>
/// Records the user's steps (sign-up steps, guest login, projects made) for metrics; here each
/// event goes to the log.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	public static AnalyticsManager instance;

	/// <summary>
	/// Set when the user enters a room, to time the session from there.
	/// </summary>
	public bool startTimer;

	private void Awake()
	{
		instance = this;
	}

	public void recordEvent(string eventName)
	{
		Debug.Log("[Analytics] " + eventName);
	}
}
