/*
 * Button handler that opens a fixed Discord invite in the system browser.
 */
using UnityEngine;

public class LinkToWeb: MonoBehaviour {

	public void Discord(){
		Application.OpenURL("https://discord.gg/EXAMPLE");
	}
}
