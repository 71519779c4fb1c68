// Stand-in for the Google Analytics plug-in: the instance is the last one created, and it keeps
// the screens logged. The namespaces below stand in for the UI and REST kit that csRateUI names.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;
	public readonly List<string> screens = new List<string>();

	public GoogleAnalytics() { instance = this; }

	public void LogScreen(string title) { screens.Add(title); }
}

namespace UnityEngine.UI { class Namespace { } }

namespace P31RestKit { class Namespace { } }
