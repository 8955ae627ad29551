/*
 * Quit dialog: quitButton exits the app, while cancelButton or Escape clears the planet's
 * isQuitAlert and destroys this dialog.
 */
using UnityEngine;

public class quit : MonoBehaviour {
    public void quitButton() {
        Application.Quit();
    }
    public void cancelButton() {
        GameObject.FindWithTag("planet").GetComponent<planetScript>().isQuitAlert = false;
        Destroy(gameObject);
    }
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			cancelButton();
        }
	}
}
