/*
 * Keeps one device object alive across scene loads and counts sessions in PlayerPrefs. The first
 * time it wakes, it caps the frame rate at 60 and applies a quality level.
 */
using UnityEngine;

public class DeviceSystem : MonoBehaviour 
{

	static DeviceSystem thisDS = null;

	public bool socInstalled;
	public enum storeEnum{appstore, amazon, google};
	public storeEnum store;
	public bool deletePrefs;
	public bool introPlayed;

	bool setup;
	public int qualitySetting;

	public static DeviceSystem DS
	{
		get
		{
			return thisDS;
		}
	}

	void Awake()
	{
		// A second copy, such as one from a reloaded scene, is destroyed at once and does nothing
		// else.
		if (thisDS != null) 
		{
			GameObject.DestroyImmediate (this.gameObject);
			return;
		}

		// Counted after the duplicate check, so only the instance that stays adds a session.
		PlayerPrefs.SetInt ("Sessions", PlayerPrefs.GetInt ("Sessions") + 1);

		thisDS = this;
		DontDestroyOnLoad (this.gameObject);
		// Only SetupQuality sets this flag, so the block runs for the first instance that stays.
		if(!setup)
		{
			introPlayed = false;
			Application.targetFrameRate = 60;
			if(store == storeEnum.amazon)
			{
				print ("Do Amazon Stuff");
			}
			else if (store == storeEnum.google)
			{
				print ("Do Google Stuff");
			}
			qualitySetting = DetectQuality ();
			SetupQuality(qualitySetting);
		}
	}

	int DetectQuality()
	{
		return 3;
	}

	void SetupQuality(int quality)
	{
		// Only 1, 2 and 3 change the level. Any other value leaves it as it is, but setup is still
		// marked done.
		switch (quality) 
		{
			case 1:
			QualitySettings.SetQualityLevel(1,true);
				break;
			case 2:
			QualitySettings.SetQualityLevel(2,true);
				break;
			case 3:
			QualitySettings.SetQualityLevel(3,true);
				break;
		}
		setup = true;
	}
}
