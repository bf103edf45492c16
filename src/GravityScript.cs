/*
 * Acts as a gravity source that towers orbit; each tower's Update sends Pull to its nearest
 * source.
 */
using UnityEngine;

public class GravityScript : MonoBehaviour {
	public static float GRAVITY = 100f;
	public float range = 100f;
	// Use this for initialization
	void Start () {
	
	}
	
	public void Pull (GameObject tower) {
		Vector3 pointOfOrigin = transform.position - tower.transform.position;
		float dist = Vector3.Distance(transform.position, tower.transform.position);
		
		// Force magnitude is GRAVITY/dist², so at dist 10 it is 1.
		tower.rigidbody.AddForceAtPosition(pointOfOrigin.normalized * GRAVITY / (dist*dist), transform.position);
	}
	void Update () {
	
	}
}
