/*
 * Moves a bullet in a straight line, removes it beyond range from where it started, and sends
 * OnHit with its power to any Enemy it touches.
 */
using UnityEngine;

public class ProjMovement : MonoBehaviour {
	
	public float speed = 20;
	public float range = 100;
	public float power = .5f;
	public Vector3 pointOfOrigin;
	
	// Use this for initialization
	void Start () {
		rigidbody.velocity = transform.TransformDirection(Vector3.forward*speed);
		pointOfOrigin = rigidbody.position;
	}
	
	// Update is called once per frame
	void Update () {
		float dist = Vector3.Distance(rigidbody.position, pointOfOrigin);
		if(dist > range)
			Destroy(gameObject);
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.CompareTag("Enemy")) {
			other.gameObject.SendMessage("OnHit", power);
		}
		// Any trigger contact consumes the bullet, enemy or not.
		Destroy (gameObject);
	}
	
	public float getRange() {
		return range;
	}
}
