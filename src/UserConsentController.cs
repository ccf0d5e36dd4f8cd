/*
 * Saves the consent choice in the npa preference, 1 on close and 2 on continue, then hides the
 * dialog.
 */
using UnityEngine;

public class UserConsentController : MonoBehaviour {

    public void CloseButtonTapped () {
        PlayerPrefs.SetInt("npa", 1);
        this.gameObject.SetActive(false);
    }

    public void ContinueButtonTapped () {
        PlayerPrefs.SetInt("npa", 2);
        this.gameObject.SetActive(false);
    }

}
