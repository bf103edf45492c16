/*
 * Steers an enemy toward the object named "Base3" and handles its death. Start caches that target,
 * the gold storage and the nearest Spawner-tagged object, which OnHit later notifies.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour {
	
	public float speed = 1;
	public Transform target;
	
	public float health = 1000;

	public GameObject goldHouse;
	public GameObject Spawner;
	
	public bool dead = false;

	public GameObject bigBoom;
	
	// Use this for initialization
	void Start () {
		target = GameObject.Find ("Base3").transform;
		goldHouse = GameObject.FindWithTag ("GoldStorage");
		GameObject[] spawners = GameObject.FindGameObjectsWithTag ("Spawner");
		float minDist = Mathf.Infinity;
		foreach (GameObject curSpawner in spawners) {
			float curDist = Vector3.Distance (transform.position, curSpawner.transform.position);
			if(curDist < minDist) {
				minDist = curDist;
				Spawner = curSpawner;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt (target);
		// Lerping by Time.deltaTime moves velocity only part way toward forward*speed each frame,
		// so direction changes ease in.
		rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.TransformDirection(Vector3.forward * speed), Time.deltaTime);
	}
	
	void OnHit(float power) {
		health -= power;
		// The dead flag stops a second hit in the same frame, before Destroy takes effect, from
		// reporting the death twice.
		if(health < 0 && !dead) {
			dead = true;
			if(Spawner) {
				Spawner.SendMessage("Respawn");
			}
			if(goldHouse) {
				goldHouse.SendMessage("Deposit");
			}
			Instantiate(bigBoom, transform.position, transform.rotation);
			Destroy (gameObject);
		}
	}
}
