using UnityEngine;

public class BaseScript : MonoBehaviour {

	public GameObject spawner;
	public float distanceAway = 2000;
	public int numSpawners = 2;

	// Use this for initialization
	void Start () {
		for(int i = 0; i < numSpawners; i++) {
			// Random point in a unit cube centred on zero; a zero vector would leave the spawner
			// at the base.
			Vector3 pos = new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f);
			pos.Normalize();
			pos *= distanceAway;
			Instantiate(spawner, rigidbody.position - pos, transform.rotation);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
