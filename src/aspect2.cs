/*
 * Fits the camera to the screen's width-to-height ratio by setting its orthographic size and
 * viewport rect, redoing both whenever the ratio changes, and removing itself once the ratio is
 * between 1.77 and 1.78.
 */
using UnityEngine;

public class aspect2 : MonoBehaviour {
	Camera camera;
	float saveAspect;

	// Use this for initialization
	void Awake () {
		camera = GetComponent<Camera>();
		rectSet();
		saveAspect = (float)Screen.width / Screen.height;
		check();
	}
	
	void rectSet(){
		camera.rect = calcAspect();
	}
	// Update is called once per frame
	void Update () {
		if (saveAspect != (float)Screen.width / Screen.height) {
			rectSet (); 
			saveAspect = (float)Screen.width / Screen.height;
			check ();

		}
	}

	void check(){
		if (saveAspect > 1.77f && saveAspect < 1.78f) {
			Destroy(this);
		}
	}
		
			
	public Rect calcAspect(){
		
		float width = Screen.width;
		float height = Screen.height;
		float defaultWidth = 6.664f;
		float sennkei = width / height;
		float camera16SennkeiRetsudo = (float)Screen.width / Screen.height;
		// Size falls as the screen widens: 6.664 at 4:3, and about 4.82 at 16:9, since (1.778 -
		// 1.333) / 0.267 ≈ 1.667 and 1.667 × 1.107 ≈ 1.845.
		float camera16Tate = defaultWidth - 1.107f * (sennkei - 1.3333334f) / 0.26666668f;
		camera.orthographicSize = camera16Tate;
		// Both ratios come from the same screen size, so this is 1 and the else branch returns the
		// full viewport.
		float camera16m = camera16SennkeiRetsudo / sennkei;

		Rect r = new Rect ();
		r.x = 0f;
		r.y = 0f;
		r.width = 1f;
		r.height = 1f;

		if (1 > camera16m)
		{
			r.x = 0;
			r.y = (1f - camera16m) / 2;
			r.width = 1f;
			r.height = camera16m;

		}else{
			float camera16m2 = 1 / camera16m;
			r.x = (1f - camera16m2) / 2;
			r.y = 0;
			r.width = camera16m2;
			r.height = 1f;
		}

		return r;

	}


}
