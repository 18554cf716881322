/*
 * Runs a full-screen confirm overlay: Start sizes it to the magnified screen and hides it, Cancel
 * hides it again, and Okay quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitConfirm : MonoBehaviour {

    public UIButton overlayButton;

    public void Start() {
        overlayButton.width = The.One.mainCamera.screenWidthMagnified;
        overlayButton.height = The.One.mainCamera.screenHeightMagnified;
        overlayButton.UpdateCamera();
        overlayButton.gameObject.SetActive( false );
    }

    public void CancelTapped() {
        overlayButton.gameObject.SetActive( false );
    }

    public void OkayTapped() {
        Application.Quit();
    }
}
