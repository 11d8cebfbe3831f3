/*
 * Aims and fires a ship turret on the peer that owns its network view. Each Update0 picks a
 * target, turns the turret's local z angle toward it at a capped rate, and fires once reload, ammo
 * and aim allow. Candidate targets are checked in order: ManualTarget, then the kept current
 * target, then a throttled random sample of colliders within bullet range, each tested for life,
 * range, arc and line of sight. Shots go out as an RPC that every peer runs to spawn the bullet,
 * while rotation and ammo are streamed to the other peers. Awake0 must run before Update0, since
 * it caches the squared range and rest angle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
[AddComponentMenu("Ship/Weapon Turret")]
public class WeaponTurret : ShipPartComponent {
	public Bullet BulletPrefab;
	public Transform BulletSpawn;
	public Material TargetLine;
	
	public float RotationArc = 360;
	public float RotationSpeed = 360;
	public float FireAngleThreshold = 1.0f;
	public float ReloadTime = 1.0f;
	public float InitialBulletVelocity = 10.0f;
	public float InitialBulletSpin = 10.0f;
	public int AmmoUsedPerShot = 1;
	public float TargetSearchInterval = 1.0f;
	public int MaxSearchesPerFrame = 10;
	[NonSerialized] public TargetInfo ManualTarget;

	[NonSerialized] public Vector3 CurVelocity;
	[NonSerialized] public float BulletSpawnDist;
	
	/// <summary>
	/// Starts far in the past so the first search is not throttled.
	/// </summary>
	private float _lastTargetSearchTime = -1000;
	
	private float _sqrRange;
	private float _naturalRotation;
	private float _reloadTimeRemaining;
	private TargetInfo _curTarget;
	
	public void Awake0() {
		// Squared so it can be compared with GetSquareDistance without a square root.
		_sqrRange = BulletPrefab.Range * BulletPrefab.Range;
		// Rest angle: the centre of the firing arc and where the turret returns when it has no
		// target.
		_naturalRotation = transform.localEulerAngles.z;
		BulletSpawnDist = Vector3.Distance(transform.position, BulletSpawn.position);
	}

	public void Update0() {
		if (!Part.CanOperate || !networkView.isMine)
			return;
		
		CurVelocity = (Ship.rigidbody != null) ? Ship.rigidbody.GetPointVelocity(transform.position) : Vector3.zero;
		
		_curTarget = FindBestTarget();
		Vector3 euler = transform.localEulerAngles;
		float desiredRotation = FindDesiredRotation(_curTarget);
		euler.z = Mathf.MoveTowardsAngle(euler.z, desiredRotation, RotationSpeed * Time.deltaTime);
		transform.localEulerAngles = euler;

		// Reload only counts down while this test fails, and it is clamped at zero. Once it
		// passes, a shot still waits for the aim check below.
		if (_reloadTimeRemaining <= 0 && AmmoUsedPerShot <= Part.CurAmmo
			&& (_curTarget != null || (GameLogic.Current != null && GameLogic.Current.AutoFire))) {
			// For example, with desired 90°, current 89.5° and a threshold of 1, the gap is 0.5
			// and the turret fires.
			if (Mathf.Abs(Mathf.DeltaAngle(desiredRotation, euler.z)) <= FireAngleThreshold) {
				float spawnAngleRads = BulletSpawn.eulerAngles.z * Mathf.Deg2Rad;
				Vector2 turretBulletSpeed = InitialBulletVelocity * new Vector2(Mathf.Cos(spawnAngleRads), Mathf.Sin(spawnAngleRads));
				Vector2 shipPointVelocity = (Ship.rigidbody != null) ? (Vector2)Ship.rigidbody.GetPointVelocity(BulletSpawn.position) : Vector2.zero;
				// The bullet inherits the ship's velocity at the spawn point. The Vector2 sum
				// becomes a Vector3 with z of zero.
				Vector3 bulletVelocity = turretBulletSpeed + shipPointVelocity;
				// RPCMode.All includes the sender, so the owner spawns its bullet through the same
				// RPC.
				networkView.RPC("FireBulletRPC", RPCMode.All, BulletSpawn.position, BulletSpawn.rotation, bulletVelocity);
				_reloadTimeRemaining = ReloadTime;
				Part.CurAmmo -= AmmoUsedPerShot;
				if (GameLogic.Current != null)
					GameLogic.Current.ShotsFired++;
			}
		} else {
			_reloadTimeRemaining -= Time.deltaTime;
			_reloadTimeRemaining = Mathf.Max(0, _reloadTimeRemaining);
		}
	}
	
	/// <summary>
	/// Both sides call Serialize in the same order. The writer fills the locals first, and the
	/// reader applies them afterwards.
	/// </summary>
	public void OnSerializeNetworkView(BitStream stream) {
		Quaternion rotation = new Quaternion();
		int ammo = 0;
		if (stream.isWriting) {
			rotation = transform.rotation;
			ammo = Part.CurAmmo;
		}
		stream.Serialize(ref rotation);
		stream.Serialize(ref ammo);
		
		if (stream.isReading) {
			transform.rotation = rotation;
			Part.CurAmmo = ammo;
		}
	}
	
	public override void DrawSelectionOverlay() {
		if (ManualTarget != null && ManualTarget.IsAlive) {
			GL.PushMatrix();
			GL.LoadProjectionMatrix(Camera.current.projectionMatrix);
			GL.modelview = Camera.current.worldToCameraMatrix;

			TargetLine.SetPass(0);
			GL.Begin(GL.LINES);
			GL.Vertex(Part.transform.position);
			GL.Vertex(ManualTarget.Position);
			GL.End();

			GL.PopMatrix();
		}
	}
	
	private float FindDesiredRotation(TargetInfo target) {
		if (target != null) {
			// Measured in the parent's space so the angle matches localEulerAngles.z. A target
			// along local +x gives 0° and one along +y gives 90°.
			Vector2 dirToCorrectedPos = transform.parent.InverseTransformPoint(target.GetCorrectedPos(this)) - transform.localPosition;
			return Mathf.Atan2(dirToCorrectedPos.y, dirToCorrectedPos.x) * Mathf.Rad2Deg;
		}
		return _naturalRotation;
	}

	private static readonly List<TargetInfo> _tempTargetList = new List<TargetInfo>();
	private TargetInfo FindBestTarget() {
		if (ManualTarget != null) {
			ManualTarget.Reset();
			if (IsValidTarget(ManualTarget))
				return ManualTarget;
		}
		
		if (_curTarget != null) {
			_curTarget.Reset();
			if (IsValidTarget(_curTarget))
				return _curTarget;
		}
		
		if (Time.time - _lastTargetSearchTime < TargetSearchInterval)
			return null;
		// Subtracting a random part of the interval brings the next search forward. With an
		// interval of 1 and a roll of 0.4, the next search may run 0.6 seconds later.
		_lastTargetSearchTime = Time.time - UnityEngine.Random.Range(0, TargetSearchInterval);
		TargetInfo ret = null;
		GetAvailableTargets(_tempTargetList);
		// Each invalid pick is removed by swapping in the last element, which takes constant time
		// because order does not matter.
		for (int i = 0; i < MaxSearchesPerFrame && _tempTargetList.Count > 0; ++i) {
			int randomIndex = UnityEngine.Random.Range(0, _tempTargetList.Count);
			TargetInfo testTarget = _tempTargetList[randomIndex];
			if (IsValidTarget(testTarget)) {
				ret = testTarget;
				break;
			} else {
				_tempTargetList[randomIndex] = _tempTargetList[_tempTargetList.Count - 1];
				_tempTargetList.RemoveAt(_tempTargetList.Count - 1);
			}
		}
		// The list is static and shared, so it is emptied before the next call uses it.
		_tempTargetList.Clear();
		return ret;
	}
	
	private static readonly HashSet<ShipPart> _tempPartSet = new HashSet<ShipPart>();
	private void GetAvailableTargets(List<TargetInfo> targets) {
		Collider[] colliders = Physics.OverlapSphere(transform.position, BulletPrefab.Range, 1052672);
		foreach (Collider collider in colliders) {
			Target target = collider.GetComponent<Target>();
			if (target != null) {
				targets.Add(target.GetTargetInfo());
			}
			
			CombinedPartCollider partCollider = collider.GetComponent<CombinedPartCollider>();
			if (partCollider != null) {
				// A part covering several grid cells would otherwise be added once per cell. The
				// set removes repeats within one collider.
				foreach (ColRow ptLoc in partCollider.ColRowGrid()) {
					ShipPart part = partCollider.Ship.Parts.GetPartAt(ptLoc);
					if (part != null && !_tempPartSet.Contains(part)) {
						_tempPartSet.Add(part);
						targets.Add(part.GetTargetInfo());
					}
				}
				_tempPartSet.Clear();
			}
		}
	}
	
	/// <summary>
	/// Short-circuit order leaves the linecast for last.
	/// </summary>
	private bool IsValidTarget(TargetInfo target) {
		return target != null && target.IsAlive 
			&& target.GetSquareDistance(this) < _sqrRange
			&& IsTargetInArc(target.GetCorrectedPos(this))
			&& !IsPathToTargetBlocked(target);
	}
	
	private bool IsTargetInArc(Vector2 correctedTargetPos) {
		Vector2 dirToTarget = transform.parent.InverseTransformPoint(correctedTargetPos) - transform.localPosition;
		float targetRotation = Mathf.Atan2(dirToTarget.y, dirToTarget.x) * Mathf.Rad2Deg;
		// The arc is centred on the rest angle. An arc of 360 gives a half-arc of 180, which every
		// angle passes, while 90 allows ±45°.
		return Mathf.Abs(Mathf.DeltaAngle(_naturalRotation, targetRotation)) <= RotationArc / 2;
	}
	
	private bool IsPathToTargetBlocked(TargetInfo target) {
		// The result is true when anything on the masked layer lies between the spawn point and
		// the target.
		return Physics.Linecast(BulletSpawn.position, target.GetCorrectedPos(this), 512);
	}
	
	[RPC]
	private void FireBulletRPC(Vector3 spawnPos, Quaternion spawnRot, Vector3 velocity) {
	    // Keeps every bullet on the prefab's z plane, whatever the spawn point's depth.
	    spawnPos.z = BulletPrefab.transform.position.z;
		Bullet bullet = (Bullet)Bullet.Instantiate(BulletPrefab, spawnPos, spawnRot);
		bullet.SourceShip = Ship;
		bullet.rigidbody.velocity = velocity;
		bullet.rigidbody.angularVelocity = new Vector3(0, 0, InitialBulletSpin);
		bullet.ConstantVelocity = velocity;
		bullet.ConstantSpin = InitialBulletSpin;
	}
	
	/// <summary>
	/// A target the turret can aim at. Reset is called before a kept target is checked again.
	/// </summary>
	public abstract class TargetInfo {
		public abstract bool IsAlive { get; }
		public abstract Vector3 Position { get; }
		public abstract Vector3 GetCorrectedPos(WeaponTurret turret);
		public abstract float GetSquareDistance(WeaponTurret turret);
		public abstract void Reset();
	}
}
