/*
 * At start-up, wipes all saved preferences when DeviceSystem asks for it, then loads the
 * ReggyIntro scene. On the Google store, it loads only when googlePlayDebug is set.
 */
using UnityEngine;

public class AppStarterScript : MonoBehaviour
{
	private string expPath;

	public bool googlePlayDebug;
	private bool obbDownloaded;
	private bool obbDownloadStarted;

	private void Start ()
	{
        if (DeviceSystem.DS.deletePrefs == true)
        { PlayerPrefs.DeleteAll(); }

        if (DeviceSystem.DS.store == DeviceSystem.storeEnum.google)
        {
            if (googlePlayDebug)
            { LoadLevel(); }
        }

		else
		{
			LoadLevel();
		}
    }

    private void LoadLevel()
	{
		Application.LoadLevel("ReggyIntro");
	}

}
