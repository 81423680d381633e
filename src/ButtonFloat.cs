/*
 * Floats the object while enabled: it snaps 10 units below its Awake position, then ping-pongs its
 * local y up 20 units per second with sine easing.
 */
using UnityEngine;

public class ButtonFloat : MonoBehaviour {
    private Vector3 pos;
    void Awake()
    {
        pos = transform.position;
        pos.y -= 10;
    }

    void OnEnable() {
        transform.position = pos;
        ShakeUp();
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }

    void ShakeUp()
    {
        LeanTween.moveLocalY(gameObject, transform.localPosition.y + 20, 1).setEaseInOutSine().setLoopPingPong();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
