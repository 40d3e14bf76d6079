/*
 * Applies global input, frame-rate and screen settings once in Awake, and on resuming opens the
 * pause panel if the dog is in the air.
 */
using UnityEngine;

public class ApplicationController : MonoBehaviour {

    public bool LockFramerate = true;


    void Awake() {

        Input.multiTouchEnabled = false;

        Application.runInBackground = false;
        useGUILayout = false;
        Application.targetFrameRate = 45;

        // Fullscreen failures are swallowed, so startup continues on platforms that reject the
        // switch.
        try {
            Screen.fullScreen = true;
        }
        catch {

        }
    }

    public void OnApplicationPause(bool pause) {

        // Resume events during a load are ignored, so the pause panel never opens over the loading
        // screen.
        if (LoadingScreen.IS_LOADING_NOW) return;

        if (!pause) {
            if (DogBehaviour.instance.InAir()) {
                PausePanel.Instance.ShowPause(true);
            }
        }
    }

    public void OnApplicationQuit() {

    }
}
