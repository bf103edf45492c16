/*
 * Runs a turret that orbits its nearest gravity source and fires bursts at the closest enemy.
 * Start picks the anchor and launches the tower sideways at orbital speed; Update asks the anchor
 * to Pull it each frame, retargets, turns toward the target and advances a frame-counted cooldown
 * and burst cycle. Firing range comes from the projectile prefab's ProjMovement.
 */
using UnityEngine;

public class TowerScript : MonoBehaviour {

	public Transform target;
	public bool clearToFire;
	public Transform projectile;
	private float range;
	private float burstCountDown;
	private float countDown;

    // SmoothFollow
    public Transform anchor;
    public GameObject bigBoom;
    public float distance = 3.0f;
    public float height = 3.0f;
    public float damping = 5.0f;
    public bool smoothRotation = true;
    public float rotationDamping = 10.0f;

    public float cooldown = 150;
    public float burstCooldown = 80;
    public float numBullets = 4;
    public float distFront = 2;
	void Start () {
		ProjMovement bullet = projectile.gameObject.GetComponent<ProjMovement>();
		range = bullet.getRange();

        GameObject[] gravitySources = GameObject.FindGameObjectsWithTag("GravitySource");
        float distance = Mathf.Infinity;
        foreach (GameObject curSource in gravitySources) {
            float curDist = Vector3.Distance(transform.position, curSource.transform.position);
            if (curDist < distance) {
                distance = curDist;
                anchor = curSource.transform;
            }
        }
        distance = Vector3.Distance(transform.position, anchor.position);
        Vector3 dir = anchor.transform.position - transform.position;
        Vector3 rand = new Vector3(Random.value - 0.5f,
            Random.value - 0.5f,
            Random.value - 0.5f);
        
        // Crossing the radius with a random vector gives a direction perpendicular to it, so the
        // tower starts moving tangentially.
        dir = Vector3.Cross(dir, rand.normalized);
        // Matches the Pull force GRAVITY/d² to circular motion: v²/d = GRAVITY/(m·d²) gives v =
        // sqrt(GRAVITY/(m·d)).
        float speed = Mathf.Sqrt(GravityScript.GRAVITY / (rigidbody.mass * distance));
        
        rigidbody.velocity = dir.normalized * speed;
        
	}
	
	// Update is called once per frame
	void Update () {
        // Towers that fall within 1.5 units of the anchor or fly beyond 999999 are removed instead
        // of pulled.
        if (Vector3.Distance(transform.position, anchor.position) > 999999f || Vector3.Distance(transform.position, anchor.position) < 1.5) {
            Destroy(gameObject);
        } else {
            anchor.SendMessage("Pull",gameObject);
        }

		GameObject[] targets = GameObject.FindGameObjectsWithTag("Enemy");
		float minDist = Mathf.Infinity;
		foreach (GameObject curTarget in targets) {
			float curDist = Vector3.Distance(transform.position, curTarget.transform.position);
			if(curDist < minDist) {
				minDist = curDist;
				target = curTarget.transform;
			}
		}
		// target keeps last frame's value when no enemies exist; once that object is destroyed it
		// tests false and the Player becomes the target.
		if(!target) {
			target = GameObject.FindWithTag("Player").transform;
		}
		// Without any Enemy-tagged object, firing stays off even with the Player as target.
		clearToFire = GameObject.FindWithTag("Enemy") && 
						(Vector3.Distance(target.position, rigidbody.position) < range);
        if (smoothRotation) {
            Quaternion wantedRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
        } else {
            transform.LookAt(target, target.up);
        }



		if(clearToFire) {
			if(countDown > 0) countDown -= 1;
            else if (burstCountDown > 0) {
                burstCountDown--;
                float modSpeed = burstCooldown / numBullets;
                // With burstCooldown 80 and numBullets 4, modSpeed is 20, so shots fire at counts
                // 60, 40, 20 and 0: four per burst, after cooldown's 150 frames.
                if (burstCountDown % modSpeed == 0f) {
                    Vector3 pos = transform.position
                            + transform.TransformDirection(Vector3.forward) * distFront;
                    Instantiate(projectile, pos, transform.rotation);
                }
            } else {
                burstCountDown = burstCooldown;
                countDown = cooldown;
            }
		}
	}
    void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("GravitySource")) {
            Instantiate(bigBoom, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
