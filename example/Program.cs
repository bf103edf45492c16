// The start: does the engine's part. It builds the prefabs and the scene that the scripts look up, as
// a scene file would, plays the player's mouse and keyboard, and runs frames.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program {
	static void Main() {
		// Only home, gold, ship and camera are instantiated below. The other prefabs are reached
		// only through the fields that are set on them.
		GameObject boom = new GameObject("Explosion");
		boom.AddComponent<ExplosionScript>().boomLength = 1;

		GameObject enemy = new GameObject("Enemy") { tag = "Enemy" };
		enemy.AddComponent<Rigidbody>();
		enemy.AddComponent<Collider>().radius = 2;
		EnemyMovement movement = enemy.AddComponent<EnemyMovement>();
		movement.speed = 4;
		movement.health = 1;
		movement.bigBoom = boom;

		EnemySpawning spawning = new GameObject("Spawner") { tag = "Spawner" }.AddComponent<EnemySpawning>();
		spawning.toSpawn = enemy.transform;
		spawning.distBack = 10;
		spawning.delayCooldown = 25;
		spawning.maxEnemies = 4;
		spawning.numSecsBetweenWaves = 3;

		GameObject bullet = new GameObject("Bullet");
		bullet.AddComponent<Rigidbody>();
		bullet.AddComponent<Collider>();
		bullet.AddComponent<ProjMovement>().range = 40;

		GameObject tower = new GameObject("Tower");
		tower.AddComponent<Rigidbody>();
		tower.AddComponent<Collider>();
		TowerScript gun = tower.AddComponent<TowerScript>();
		gun.projectile = bullet.transform;
		gun.bigBoom = boom;
		gun.cooldown = 20;
		gun.burstCooldown = 8;

		GameObject gravityTower = new GameObject("GravityTower") { tag = "GravitySource" };
		gravityTower.AddComponent<Collider>();
		gravityTower.AddComponent<GravityScript>();

		GameObject home = new GameObject("Base3");
		home.AddComponent<Rigidbody>();
		BaseScript baseScript = home.AddComponent<BaseScript>();
		baseScript.spawner = spawning.gameObject;
		baseScript.distanceAway = 30;
		baseScript.numSpawners = 1;
		// Instantiate clones every component with its fields, so the settings made on the prefab
		// carry into the live base.
		Object.Instantiate(home, Vector3.zero, Quaternion.identity);

		GameObject gold = new GameObject("Gold") { tag = "GoldStorage" };
		gold.AddComponent<GUIText>();
		gold.AddComponent<GoldScript>().startingGold = 2000;
		// The printed balance is read from the live copy's GUIText, not from the prefab's.
		GUIText goldText = Object.Instantiate(gold, Vector3.zero, Quaternion.identity).GetComponent<GUIText>();

		GameObject ship = new GameObject("Ship") { tag = "Player" };
		ship.AddComponent<Rigidbody>();
		MoveObject move = ship.AddComponent<MoveObject>();
		move.tower = tower.transform;
		move.gravityTower = gravityTower.transform;
		// ship is reassigned to the copy, so the printed position and the camera's target follow
		// the object that moves.
		ship = Object.Instantiate(ship, new Vector3(0, 0, -15), Quaternion.identity);

		SmoothFollow3D camera = new GameObject("Camera").AddComponent<SmoothFollow3D>();
		camera.target = ship.transform;
		// target was set on the camera prefab. The memberwise clone keeps that same Transform
		// reference, so the live camera follows the live ship.
		Object.Instantiate(camera, new Vector3(0, 3, -20), Quaternion.identity);

		// 3000 frames of 0.02 s simulate 60 seconds.
		for (int frame = 1; frame <= 3000; frame++) {
			Input.axes["Vertical"] = frame <= 20 ? 1 : 0;
			Input.axes["Mouse X"] = frame > 150 && frame <= 170 ? 1 : 0;
			// Engine.Frame clears these sets at its end, so each Add counts as a press for exactly
			// one frame.
			if (frame == 10) Input.mouseButtonsDown.Add(1);
			if (frame == 60 || frame == 100 || frame == 140 || frame == 200) Input.mouseButtonsDown.Add(0);
			if (frame == 230) Input.keysDown.Add(KeyCode.Space);
			Engine.Frame(0.02f);
			// Frames 1, 51, 101 and so on print once per simulated second, and frame / 50 gives 0,
			// 1, 2 for the seconds column.
			if (frame % 50 == 1) {
				Console.WriteLine($"{frame / 50,3}s  {goldText.text}  enemies {GameObject.FindGameObjectsWithTag("Enemy").Length}"
					+ $"  gun towers {Engine.scene.Count(g => g.GetComponent<TowerScript>() != null)}"
					+ $"  gravity towers {GameObject.FindGameObjectsWithTag("GravitySource").Length}  ship {ship.transform.position}");
			}
		}
	}
}
