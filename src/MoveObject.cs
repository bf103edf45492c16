/*
 * Flies the player ship with mouse and keyboard and spends gold from the GoldStorage object to
 * drop towers behind it.
 */
using UnityEngine;

public class MoveObject : MonoBehaviour {
	
	public float accel = 0.1f;
	public float rotateSpeed = 3;
	public Transform tower;
	public Transform gravityTower;
	public float distBack = 10;
	
	private GameObject goldHouse;
	public int costPerTower = 100;
	public int costPerGTower = 500;
	
	// Use this for initialization
	void Start () {
		goldHouse = GameObject.FindWithTag ("GoldStorage");
	}
	
	// Update is called once per frame
	void Update () {
		
		transform.Rotate(-1 * Input.GetAxisRaw("Mouse Y") * rotateSpeed,
									Input.GetAxisRaw("Mouse X") * rotateSpeed, 
									0
		);
		Vector3 dir = transform.TransformDirection(Vector3.forward);
		
		rigidbody.velocity += dir * accel * Input.GetAxis("Vertical");
		// Velocity is forced onto the facing direction, keeping its speed; the dot-product sign
		// keeps reverse motion reversed, so the ship never drifts sideways.
		dir *= Mathf.Sign(Vector3.Dot(rigidbody.velocity, dir)) * rigidbody.velocity.magnitude;
		rigidbody.velocity = dir;
		if(Input.GetMouseButtonDown(0)) {
			// Withdraw deducts only when enough gold remains, so a failed purchase costs nothing
			// and spawns nothing.
			if(goldHouse.GetComponent<GoldScript>().Withdraw(costPerTower)) {
				Vector3 pos = transform.position - 
						transform.TransformDirection(Vector3.forward)*distBack;

				Instantiate(tower, pos, transform.rotation);
			}
		}
		// Right click buys a gravity tower at the higher costPerGTower, placed the same way.
		if (Input.GetMouseButtonDown (1)) {
			if(goldHouse.GetComponent<GoldScript>().Withdraw(costPerGTower)) {
				Vector3 pos = transform.position - 
						transform.TransformDirection(Vector3.forward)*distBack;
				Instantiate(gravityTower, pos, transform.rotation);
			}
		}
		if(Input.GetKeyDown(KeyCode.Space)) {
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	}
}
