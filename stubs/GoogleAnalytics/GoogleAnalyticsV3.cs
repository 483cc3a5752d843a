// Stands in for Google Analytics' GoogleAnalyticsV3 component: it logs each screen and sends nothing.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public static GoogleAnalyticsV3 instance = null;

	private void Awake()
	{
		instance = this;
	}

	public void LogScreen(string title)
	{
		Debug.Log("Analytics screen: " + title);
	}
}
