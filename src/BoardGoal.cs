using UnityEngine;

/// <summary>
/// Goal tile effect; re-enabling resets the fire and stops any running tween.
/// </summary>
public class BoardGoal : MonoBehaviour {

    public ParticleSystem fire;


    void OnEnable() {
        fire.gameObject.SetActive(false);
        LeanTween.cancel(gameObject);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
