// Stand-in for the Adfurikun reward-video SDK: a component that "plays" a video for movieSeconds of game time, then calls the planet back as the SDK would; not the vendor's code.
using System.Collections;
using UnityEngine;

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
	public float movieSeconds = 2f;
	bool initialized;
	bool prepared;
	bool playing;

	public void initializeMovieReward()
	{
		initialized = true;
		Debug.Log("[ads] reward video initialised");
		prepare();
	}

	public bool isPreparedMovieReward()
	{
		// Like the SDK's own retries: a video not fetched while offline comes once online.
		if (initialized && !prepared && !playing) prepare();
		return prepared;
	}

	public void playMovieReward()
	{
		if (!prepared || playing)
		{
			Debug.Log("[ads] reward video not played: none prepared");
			return;
		}
		prepared = false;
		playing = true;
		Debug.Log("[ads] reward video playing (" + movieSeconds + " s)");
		StartCoroutine(play());
	}

	public void disposeResource()
	{
		initialized = false;
		prepared = false;
		Debug.Log("[ads] reward video resources disposed");
	}

	IEnumerator play()
	{
		yield return new WaitForSeconds(movieSeconds);
		playing = false;
		Debug.Log("[ads] reward video finished");
		GameObject planet = GameObject.FindWithTag("planet");
		if (planet != null)
		{
			planet.SendMessage("adsSuccess");
			planet.SendMessage("adsClose");
		}
		if (initialized) prepare();
	}

	void prepare()
	{
		if (prepared) return;
		if (Application.internetReachability == NetworkReachability.NotReachable) return;
		prepared = true;
		Debug.Log("[ads] reward video prepared");
	}
}
