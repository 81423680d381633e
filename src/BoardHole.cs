/*
 * Adds no behaviour; its Start and Update are both empty.
 */
using UnityEngine;

public class BoardHole : MonoBehaviour {
    void Start () {
		
	}
	
	void Update () {
		
	}
}
