/*
 * Each test puts a few hand-built objects into Engine.scene through Spawn and then steps
 * Engine.Frame with a deltaTime of its choosing, so every timing below is a count of frames times
 * that step. Results are read back from tags, transforms, Rigidbody velocities, GUIText text and
 * public script fields. Most numbers come from the engine's physics step: velocity += force / mass
 * * dt, then position += velocity * dt. Anything passed to Destroy still exists until its frame
 * ends, which is why several asserts run one frame later.
 */
using System;
using UnityEngine;
using Xunit;

// The stand-in engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the objects it needs as a scene would, runs frames and reads what the scripts did.
public class ScriptTests {
	/// <summary>
	/// xUnit makes a new instance for every test, so this resets the static scene, pending
	/// destroys, trigger pairs and input left over from the previous test.
	/// </summary>
	public ScriptTests() { Engine.Clear(); }

	/// <summary>
	/// The name and tag are the same string, so Find, FindWithTag and Count all work with it.
	/// </summary>
	static GameObject Prefab(string tag) => new GameObject(tag) { tag = tag };
	/// <summary>
	/// Given a component, this returns the matching component on the copy, not the copy's
	/// GameObject.
	/// </summary>
	static T Spawn<T>(T prefab, Vector3 at) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
	static void Run(int frames, float deltaTime = 0.02f) {
		for (int i = 0; i < frames; i++) Engine.Frame(deltaTime);
	}
	static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;
	static GUIText Gold(int startingGold) {
		GameObject gold = Prefab("GoldStorage");
		gold.AddComponent<GUIText>();
		GoldScript script = gold.AddComponent<GoldScript>();
		script.startingGold = startingGold;
		return Spawn(gold, Vector3.zero).GetComponent<GUIText>();
	}
	static EnemySpawning Spawner(Vector3 at, int numEnemies = 0) {
		EnemySpawning spawner = Prefab("Spawner").AddComponent<EnemySpawning>();
		spawner.toSpawn = Prefab("Enemy").transform;
		spawner.numEnemies = numEnemies;
		// toSpawn holds only a Transform, so the enemies it makes have no scripts and are only
		// counted by their tag.
		return Spawn(spawner, at);
	}
	/// <summary>
	/// The 1e-3 tolerance absorbs float error from the quaternion and matrix maths.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{actual}, expected {expected}");

	[Fact]
	public void BaseSetsOutItsSpawnersAroundIt() {
		GameObject b = Prefab("Base3");
		b.AddComponent<Rigidbody>();
		BaseScript script = b.AddComponent<BaseScript>();
		script.spawner = Prefab("Spawner");
		Spawn(b, new Vector3(1, 2, 3));
		Run(1);
		Assert.Equal(2, Count("Spawner"));
		// Precision 1 rounds both distances to one decimal place before it compares them.
		Assert.All(GameObject.FindGameObjectsWithTag("Spawner"), s => Assert.Equal(2000, Vector3.Distance(s.transform.position, new Vector3(1, 2, 3)), 1));
	}

	[Fact]
	public void SpawnerSendsEnemiesBehindItAndDoublesTheWaveUpToItsCap() {
		EnemySpawning spawner = Spawner(new Vector3(0, 0, 10));
		spawner.maxEnemies = 4;
		Run(20);
		Assert.Equal(1, Count("Enemy"));
		// This is 100 units along -z from the spawner at z = 10.
		AssertNear(new Vector3(0, 0, -90), GameObject.FindWithTag("Enemy").transform.position);
		spawner.SendMessage("Respawn");
		Run(1);
		Assert.Equal(2, Count("Enemy"));
		Run(10);
		Assert.Equal(2, Count("Enemy"));
		Run(1);
		Assert.Equal(3, Count("Enemy"));
		spawner.SendMessage("Respawn");
		Assert.Equal(4, spawner.currentEnemies);
		spawner.SendMessage("Respawn");
		Assert.Equal(0, spawner.currentEnemies);
		Run(20);
		Assert.Equal(3, Count("Enemy"));
	}

	[Fact]
	public void WavesAfterAClearedOneWaitTheirPause() {
		EnemySpawning spawner = Spawner(Vector3.zero);
		spawner.maxEnemies = 1;
		spawner.delayCooldown = 0;
		spawner.numSecsBetweenWaves = 1;
		// With 0.25 s frames, numSecsBetweenWaves = 1 lasts four frames: after each Respawn the
		// next enemy is missing after four frames and present after the fifth.
		Run(1, 0.25f);
		for (int wave = 2; wave <= 3; wave++) {
			spawner.SendMessage("Respawn");
			Run(4, 0.25f);
			Assert.Equal(wave - 1, Count("Enemy"));
			Run(1, 0.25f);
			Assert.Equal(wave, Count("Enemy"));
		}
	}

	[Fact]
	public void EnemyHomesOnTheBase() {
		Spawn(new GameObject("Base3"), Vector3.zero);
		GameObject enemy = Prefab("Enemy");
		enemy.AddComponent<Rigidbody>();
		enemy.AddComponent<EnemyMovement>().speed = 5;
		Rigidbody body = Spawn(enemy, new Vector3(100, 0, 0)).rigidbody;
		Run(1, 0.1f);
		// With speed 5 and dt 0.1, the enemy faces the base at the origin and gains 5 × 0.1 = 0.5
		// along -x.
		AssertNear(new Vector3(-1, 0, 0), body.transform.TransformDirection(Vector3.forward));
		AssertNear(new Vector3(-0.5f, 0, 0), body.velocity);
	}

	[Fact]
	public void KilledEnemyPaysOnceTellsTheNearestSpawnerAndExplodes() {
		Spawn(new GameObject("Base3"), new Vector3(0, 0, -100));
		GUIText gold = Gold(0);
		EnemySpawning near = Spawner(new Vector3(0, 0, 5), 1), far = Spawner(new Vector3(0, 0, 50), 1);
		near.currentEnemies = far.currentEnemies = 0;
		GameObject enemy = Prefab("Enemy");
		enemy.AddComponent<Rigidbody>();
		EnemyMovement script = enemy.AddComponent<EnemyMovement>();
		script.health = 100;
		script.bigBoom = Prefab("Boom");
		enemy = Spawn(enemy, Vector3.zero);
		Run(1);
		enemy.SendMessage("OnHit", 60f);
		// Health 100 minus 60 leaves 40, so the enemy is still alive and near is unchanged.
		Assert.Equal(1, near.numEnemies);
		enemy.SendMessage("OnHit", 60f);
		enemy.SendMessage("OnHit", 60f);
		// Health is already below zero, but Destroy only queues the enemy until the end of the
		// frame.
		Assert.True(enemy);
		Run(1);
		Assert.False(enemy);
		Assert.Equal(1, Count("Boom"));
		// The enemy at the origin is 5 from near and 50 from far, so only near drops from 1 to 0.
		Assert.Equal(0, near.numEnemies);
		Assert.Equal(1, far.numEnemies);
		// Gold starts at 0, so 1000 means the kill paid once, even though two hits landed at or
		// below zero health.
		Assert.Equal("1000 Gold Left", gold.text);
	}

	[Fact]
	public void ExplosionLastsBoomLength() {
		GameObject boom = Prefab("Boom");
		boom.AddComponent<ExplosionScript>().boomLength = 0.5f;
		Spawn(boom, Vector3.zero);
		// Four frames reach 0.4 s, short of the 0.5 s boomLength. By 0.6 s the explosion is gone.
		Run(4, 0.1f);
		Assert.Equal(1, Count("Boom"));
		Run(2, 0.1f);
		Assert.Equal(0, Count("Boom"));
	}

	[Fact]
	public void GoldShowsItsBalanceAndRefusesAnOverdraft() {
		GUIText gold = Gold(300);
		GoldScript script = gold.gameObject.GetComponent<GoldScript>();
		Run(1);
		Assert.Equal("300 Gold Left", gold.text);
		Assert.Equal(Color.gray, gold.material.color);
		// 300 − 200 leaves 100, so a second 200 is refused. Deposit then brings the balance to
		// 1100.
		Assert.True(script.Withdraw(200));
		Assert.False(script.Withdraw(200));
		script.Deposit();
		Run(1);
		Assert.Equal("1100 Gold Left", gold.text);
	}

	[Fact]
	public void GravityPullsTowardTheSourceByInverseSquare() {
		GameObject source = Prefab("GravitySource");
		source.AddComponent<GravityScript>();
		source = Spawn(source, Vector3.zero);
		GameObject tower = new GameObject("tower");
		tower.AddComponent<Rigidbody>().mass = 2;
		tower = Spawn(tower, new Vector3(10, 0, 0));
		source.SendMessage("Pull", tower);
		Run(1, 0.5f);
		// Here v = F / m × dt, so 0.25 = F / 2 × 0.5 gives a force of 1 toward the source at
		// distance 10.
		AssertNear(new Vector3(-0.25f, 0, 0), tower.rigidbody.velocity);
	}

	[Fact]
	public void ShipPlacesTowersForGoldAndFlies() {
		GUIText gold = Gold(600);
		GameObject ship = Prefab("Player");
		ship.AddComponent<Rigidbody>();
		MoveObject move = ship.AddComponent<MoveObject>();
		move.tower = Prefab("Tower").transform;
		move.gravityTower = Prefab("GravitySource").transform;
		move.accel = 2;
		move.rotateSpeed = 90;
		Rigidbody body = Spawn(ship, Vector3.zero).rigidbody;
		Run(1);
		Input.mouseButtonsDown.Add(0);
		Run(1);
		// The ship is unrotated at the origin, so the tower lands 10 units behind it.
		AssertNear(new Vector3(0, 0, -10), GameObject.FindWithTag("Tower").transform.position);
		Input.mouseButtonsDown.Add(1);
		Run(1);
		Assert.Equal(1, Count("GravitySource"));
		Input.mouseButtonsDown.Add(0);
		Run(2);
		// The 600 gold covers the first gun tower and the gravity tower together, so the second
		// left click places nothing and 0 remains.
		Assert.Equal(1, Count("Tower"));
		Assert.Equal("0 Gold Left", gold.text);
		Input.axes["Vertical"] = 1;
		Run(1, 0.5f);
		AssertNear(new Vector3(0, 0, 2), body.velocity);
		Input.axes["Vertical"] = 0;
		Input.axes["Mouse X"] = 1;
		Run(1, 0.5f);
		// With no thrust this frame, the same speed of 2 now points along +x: turning redirected
		// the velocity.
		AssertNear(new Vector3(2, 0, 0), body.velocity);
		Input.axes["Mouse X"] = 0;
		Input.keysDown.Add(KeyCode.Space);
		Run(1);
		AssertNear(Vector3.zero, body.velocity);
	}

	[Fact]
	public void BulletFliesToItsRangeAndHitsWhatItTouches() {
		Spawn(new GameObject("Base3"), new Vector3(0, 0, -100));
		GameObject bullet = Prefab("Bullet");
		bullet.AddComponent<Rigidbody>();
		bullet.AddComponent<Collider>();
		ProjMovement script = bullet.AddComponent<ProjMovement>();
		script.speed = 10;
		script.range = 5;
		GameObject flying = Spawn(bullet, Vector3.zero);
		Run(6, 0.1f);
		// At 10 × 0.1 = 1 unit per frame, the bullet sits one unit past range 5 after six frames
		// and is gone after the seventh.
		AssertNear(new Vector3(0, 0, 6), flying.transform.position);
		Run(1, 0.1f);
		Assert.False(flying);
		GameObject enemy = Prefab("Enemy");
		enemy.AddComponent<Collider>();
		EnemyMovement target = Spawn(enemy.AddComponent<EnemyMovement>(), new Vector3(0, 0, 30));
		GameObject wall = Spawn(new GameObject("wall"), new Vector3(0, 0, 15));
		wall.AddComponent<Collider>();
		GameObject hitsWall = Spawn(bullet, new Vector3(0, 0, 12)), hitsEnemy = Spawn(bullet, new Vector3(0, 0, 27));
		Run(3, 0.1f);
		// Each bullet starts 3 units short of its target and touches it once it comes within the
		// 1-unit sum of the two radii, within three frames.
		Assert.False(hitsWall);
		Assert.False(hitsEnemy);
		Assert.Equal(999.5f, target.health);
	}

	[Fact]
	public void TowerOrbitsItsSourceFiresBurstsAtEnemiesAndBreaksOnASource() {
		Spawn(Prefab("Player"), new Vector3(0, 50, 0));
		GameObject source = Prefab("GravitySource");
		source.AddComponent<Collider>().radius = 2;
		source.AddComponent<GravityScript>();
		Spawn(source, Vector3.zero);
		GameObject bullet = Prefab("Bullet");
		bullet.AddComponent<Rigidbody>();
		bullet.AddComponent<ProjMovement>();
		GameObject tower = new GameObject("tower");
		tower.AddComponent<Rigidbody>();
		tower.AddComponent<Collider>();
		TowerScript script = tower.AddComponent<TowerScript>();
		script.projectile = bullet.transform;
		script.bigBoom = Prefab("Boom");
		script.cooldown = 5;
		script.burstCooldown = 8;
		Rigidbody body = Spawn(tower, new Vector3(25, 0, 0)).rigidbody;
		Run(1, 0.001f);
		// A 0.001 s frame isolates the launch: the tower at (25, 0, 0) gets speed 2 with no x
		// part, so it moves across the line to the source and not along it.
		Assert.Equal(2, body.velocity.magnitude, 3);
		Assert.Equal(0, body.velocity.x, 3);
		Run(100);
		// With no Enemy in the scene for 100 frames, nothing is fired.
		Assert.Equal(0, Count("Bullet"));
		GameObject enemy = Spawn(Prefab("Enemy"), body.position + new Vector3(0, 0, 30));
		Run(14);
		Assert.Equal(4, Count("Bullet"));
		GameObject crashing = Spawn(tower, new Vector3(0, 0, 2));
		Run(1);
		// At z = 2 the tower is inside the source's radius 2 plus its own 0.5, so one frame later
		// it is gone and one Boom exists.
		Assert.False(crashing);
		Assert.Equal(1, Count("Boom"));
	}

	[Fact]
	public void CameraMovesBehindTheTargetAndTurnsSmoothlyOnlyWhenAsked() {
		Spawn(new GameObject("target"), Vector3.zero);
		SmoothFollow3D camera = new GameObject("camera").AddComponent<SmoothFollow3D>();
		camera.target = GameObject.Find("target").transform;
		SmoothFollow3D smooth = Spawn(camera, new Vector3(0, 3, -13));
		// Each Spawn clones the fields at that moment, so this change affects only the second
		// copy.
		camera.smoothRotation = false;
		SmoothFollow3D snap = Spawn(camera, new Vector3(0, 3, -13));
		Run(1);
		// This is the angle down to the target from 3 up and 12 back. The smooth camera turns a
		// fifth of it in one frame, and the snap camera turns all of it.
		float pitch = MathF.Atan2(3, 12);
		AssertNear(new Vector3(0, 3, -12), smooth.transform.position);
		AssertNear(new Vector3(0, -MathF.Sin(pitch * 0.2f), MathF.Cos(pitch * 0.2f)), smooth.transform.TransformDirection(Vector3.forward));
		AssertNear(new Vector3(0, 3, -12), snap.transform.position);
		AssertNear(new Vector3(0, -MathF.Sin(pitch), MathF.Cos(pitch)), snap.transform.TransformDirection(Vector3.forward));
	}
}
