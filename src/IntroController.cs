using UnityEngine;

/// <summary>
/// Intro scene; IntroFinished starts the fade and the splash scene loads once it ends.
/// </summary>
public class IntroController : MonoBehaviour {
    public TransitionController transition;

    private bool starting;

	// Use this for initialization
	void Awake () {
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (starting && transition.getState() == TransitionController.State.None) {
            Application.LoadLevel("Splash");
        }
	}

    /// <summary>
    /// Called when the intro finishes; loading waits for the fade in Update.
    /// </summary>
    public void IntroFinished() {
        transition.Fade(TransitionController.State.FadeIn);
        starting = true;
    }
}
