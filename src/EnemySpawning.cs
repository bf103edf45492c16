/*
 * Keeps a wave of enemies alive near this spawner: numEnemies counts live spawns, currentEnemies
 * is the wave size, and Respawn, sent by each dying enemy, grows that size.
 */
using UnityEngine;

public class EnemySpawning : MonoBehaviour {
	public Transform toSpawn;

	public int numEnemies = 0;
	public int currentEnemies = 1;
	private int startingNum;
	public int maxEnemies = 16;

	public float distBack = 100;
	public int delayCooldown = 10;
	public int delayCountdown;
	public int numSecsBetweenWaves = 10;
	private float timeToNextWave = -1;

	// Use this for initialization
	void Start () {
		startingNum = currentEnemies;
	}
	
	// Update is called once per frame
	void Update () {
		// Wave size reaches zero once a death arrives at maxEnemies; after numSecsBetweenWaves
		// seconds it restarts at startingNum.
		if(currentEnemies == 0 && numEnemies == 0) {
			if(timeToNextWave == -1) {
				timeToNextWave = numSecsBetweenWaves;
			}
			timeToNextWave -= Time.deltaTime;
			if(timeToNextWave < 0) {
				timeToNextWave = -1;
				currentEnemies = startingNum;
			}
			
		}
		if(numEnemies < currentEnemies && delayCountdown <= 0) {
			Vector3 pos = transform.position - 
					transform.TransformDirection(Vector3.forward)*distBack;
			Instantiate(toSpawn, pos, transform.rotation);
			numEnemies++;
			delayCountdown = delayCooldown;
		} else {
			delayCountdown--;
		}
	}

	
	void Respawn() {
		
		if(currentEnemies < maxEnemies) {
			// Doubling from startingNum 1 gives 2, 4, 8, 16; a later death resets to 0, and 0
			// doubles to 0.
			currentEnemies *= 2;
			if (currentEnemies > maxEnemies)
				currentEnemies = maxEnemies;
		} else {
			currentEnemies = 0;
		}
		numEnemies --;
	}
}
