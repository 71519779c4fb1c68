/*
 * Gives each test a fresh scene and a unique temporary save folder. Dispose, which xUnit calls
 * after each test, resets the shared engine, touches and axes and deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>Each test gets an empty scene and its own save folder.</summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "bus-tests-" + Guid.NewGuid().ToString("N"));

	protected SceneTest() { Scenes.Setup(SaveFolder); }

	public void Dispose()
	{
		Engine.Reset();
		Input.touches.Clear();
		Input.axes.Clear();
		if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
	}

	protected static void Save(Action<csUserData> change)
	{
		csUserData u = new csSaveLoad().LoadXML();
		change(u);
		new csSaveLoad().CreateXML(u);
	}

	protected static csUserData Saved() { return new csSaveLoad().LoadXML(); }

	protected static Touch Finger(int id, float guiX, float guiY, TouchPhase phase = TouchPhase.Moved)
	{
		// Touch y counts from the bottom, so the GUI y is flipped against Screen.height.
		return new Touch { fingerId = id, position = new Vector2(guiX, Screen.height - guiY), phase = phase };
	}
}
