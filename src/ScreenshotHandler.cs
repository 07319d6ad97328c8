using System;
using UnityEngine;

public class ScreenshotHandler : MonoBehaviour
{
	/// <summary>
	/// Saves the screen to a file named by date and time, e.g. "Screenshot_2024-05-01_13-45-10.png".
	/// </summary>
	public static void MakeAndSaveScreenShot ()
	{
		string fileName = "Screenshot_" + DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss") + ".png";
		ScreenCapture.CaptureScreenshot (fileName);
		Debug.Log ("Saved screenshot: " + fileName);
	}
}
