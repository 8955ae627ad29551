/*
 * Damages robots that overlap the beam's trigger, up to ten at once. Entering puts the object in
 * the first free slot and starts a damage loop for that slot. Leaving clears the slot and stops
 * its loop.
 */
using UnityEngine;
using System.Collections;

public class robot4Beam : enemyClass {

	public GameObject me;
	/// <summary>
	/// Slot i of targets pairs with attacks[i]; a null slot is free.
	/// </summary>
	private GameObject[] targets = new GameObject[10];
	private Coroutine[] attacks = new Coroutine[10];

	void Start () {

		damageValue = 3;
	}

	void OnTriggerEnter2D (Collider2D col) {
		
		if (col.gameObject != me && col.tag == "robot") {
			
			// -1 means all ten slots are full, so an eleventh overlapping robot takes no damage.
			int index = targetRegister (col.gameObject);
			if (index != -1) {
				
				attacks [index] = StartCoroutine (attack (index));
			}
		}
	}

	void OnTriggerExit2D (Collider2D col) {
		
		if (col.gameObject != me && col.tag == "robot") {
			
			targetDelete (col.gameObject);
		}
	}

	/// <summary>
	/// Deals damageValue every 0.1 s until the slot is cleared on exit, refilled, or the object is destroyed.
	/// </summary>
	IEnumerator attack (int index) {

		GameObject targetObject = targets [index];
		// Damage goes to the enemyClass on the touching object or one of its parents.
		enemyClass target = targetObject.GetComponentInParent <enemyClass> ();
		
		while (targets [index] != null && targets [index] == targetObject) {
			
			target.life -= damageValue;
			yield return new WaitForSeconds (0.1f);
		}
	}

	int targetRegister (GameObject obj) {

		int index = 0;
		
		while (index < targets.Length) {

			if (targets [index] == null) {
			
				targets [index] = obj;
				break;
			}

			index++;
		}
		
		if (index < targets.Length)
			return index;
		
		return -1;
	}
	
	/// <summary>
	/// Clears only the first slot holding obj.
	/// </summary>
	void targetDelete (GameObject obj) {

		int index = 0;
		
		while (index < targets.Length) {
			
			if (targets [index] == obj) {
				
				targets [index] = null;
				StopCoroutine (attacks [index]);
				break;
			}
			
			index++;
		}
	}
}
