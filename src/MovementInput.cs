/*
 * Turns right-mouse input into a movable target marker and steers the ship toward it through the
 * ThrusterController. UpdateShipInput lazily builds a parent transform at the ship's center of
 * mass with a MoveToPrefab instance under it. A right-click press moves the parent to the cursor,
 * and dragging turns it to face the cursor. With no right-click, the offset and angle to the
 * marker are rotated into the ship's frame and turned into a desired velocity. Braking distances
 * use per-direction accelerations measured once and cached until ResetCachedAccelerations clears
 * them.
 */
using UnityEngine;

[RequireComponent(typeof(ThrusterController))]
[AddComponentMenu("Ship/Movement Input")]
public class MovementInput : ShipPartComponent
{
    public Transform MoveToPrefab;
	
    [System.NonSerialized]
    public Transform MoveTo;
	
    public float VelocityFactor = 1;
	
	public float AngularVelocityFactor = 1;
	
	public int SolverIterations = 5;
	
    private ThrusterController _tc;
    private Transform _moveToParent;
	
	public void Awake() {
		// RequireComponent keeps a ThrusterController on this object, so the cached reference is
		// available to every later step.
		_tc = GetComponent<ThrusterController>();
	}
	
    public void OnEnable()
    {
        // Only the first enabled MovementInput claims the ship's slot; later ones leave it as is.
        if (Ship.MovementInput == null)
            Ship.MovementInput = this;
    }
    public override void OnDisable()
    {
        base.OnDisable();
        // Destroying both marker objects lets the null checks in UpdateShipInput rebuild them
        // after a re-enable.
        if (MoveTo && MoveTo.gameObject)
            Destroy(MoveTo.gameObject);
        if (_moveToParent && _moveToParent.gameObject)
            Destroy(_moveToParent.gameObject);
        if (Ship.MovementInput == this)
            Ship.MovementInput = null;
    }

    public void UpdateShipInput()
    {
        // The parent is created once, at the center of mass but at the prefab's z, so the marker
        // lies in the prefab's plane.
        if (_moveToParent == null)
        {
            Vector3 shipCenterOfMass = Ship.rigidbody.worldCenterOfMass;
            shipCenterOfMass.z = MoveToPrefab.position.z;
            _moveToParent = new GameObject("Move To Parent").transform;
            _moveToParent.position = shipCenterOfMass;
            _moveToParent.rotation = transform.rotation;
        }
        if (MoveTo == null)
        {
            MoveTo = (Transform)Instantiate(MoveToPrefab);
            MoveTo.parent = _moveToParent;
            MoveTo.localPosition = Vector3.zero;
            MoveTo.localRotation = Quaternion.identity;
            // Every ship part gets its move shadow each time the marker is created.
            foreach (ShipPart part in Ship.Parts)
                part.AddMoveShadow();
        }
        bool active = CanOperate;
        MoveTo.gameObject.SetActiveRecursively(active);
		// The marker's offset inside the parent is this part's local position minus the
		// rigidbody's local center of mass, with z flattened to 0.
		Vector3 pos = transform.localPosition - Ship.rigidbody.centerOfMass;
		pos.z = 0;
        MoveTo.transform.localPosition = pos;

        if (!active)
        {
			_tc.SetDesiredSRF(Vector3.zero);
        }
        else if (Util.RightClick)
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = MoveTo.position.z;
            // The press frame moves the parent, and held frames only rotate it.
            if (Util.RightClickDown)
            {
                _moveToParent.position = mousePosition;
            }
            else
            {
                Vector2 dir = mousePosition - _moveToParent.position;
                // Drags of 1 unit or less are ignored. Subtracting 90 degrees points the parent's
                // +y axis at the cursor: a cursor straight above gives Atan2 = 90 and a z angle of
                // 0.
                if (dir.sqrMagnitude > 1)
                {
                    float rotation = Mathf.Atan2(dir.y, dir.x);
                    Vector3 euler = new Vector3(0, 0, (rotation * Mathf.Rad2Deg) - 90);
                    _moveToParent.eulerAngles = euler;
                }
            }
        }
        else
        {
			Vector2 absoluteDisplacement = new Vector2(
				MoveTo.position.x - transform.position.x,
				MoveTo.position.y - transform.position.y);
			float angleBetween = Mathf.DeltaAngle(transform.eulerAngles.z, MoveTo.eulerAngles.z) * Mathf.Deg2Rad;
			// Rotating by the negative ship angle moves world vectors into the ship's frame. With
			// the ship at 90 degrees, world (0, 1) becomes (1, 0).
			float shipAngle = -Ship.transform.eulerAngles.z * Mathf.Deg2Rad;
			float cos = Mathf.Cos(shipAngle);
			float sin = Mathf.Sin(shipAngle);
			Vector2 relativeDisplacement = new Vector2(
				absoluteDisplacement.x * cos - absoluteDisplacement.y * sin,
				absoluteDisplacement.x * sin + absoluteDisplacement.y * cos);
			// Linear velocity goes in x and y and angular velocity in z; only x and y are rotated.
			Vector3 absoluteVelocity = new Vector3(
				Ship.rigidbody.velocity.x,
				Ship.rigidbody.velocity.y,
				Ship.rigidbody.angularVelocity.z);
			Vector3 relativeVelocity = new Vector3(
				absoluteVelocity.x * cos - absoluteVelocity.y * sin,
				absoluteVelocity.x * sin + absoluteVelocity.y * cos,
				absoluteVelocity.z);
			// Passing the negated velocity picks, on each axis, the acceleration that opposes the
			// current motion.
			Vector3 accelerations = GetAccelerations(-relativeVelocity);
            // Subtracting the braking distance v²/(2a) gives the distance left after stopping. For
            // example, 10 units ahead with v = 4 and a = -2 gives 10 - 4 = 6; a zero acceleration
            // adds no correction.
            Vector2 vel = (relativeDisplacement - new Vector2(
                accelerations.x == 0 ? 0 : -relativeVelocity.x * relativeVelocity.x / (2 * accelerations.x),
                accelerations.y == 0 ? 0 : -relativeVelocity.y * relativeVelocity.y / (2 * accelerations.y)));
            float angularVel = angleBetween - (
				accelerations.z == 0 ? 0 : -relativeVelocity.z * relativeVelocity.z / (2 * accelerations.z));
			Vector3 desiredVelocity = new Vector3(vel.x * VelocityFactor, vel.y * VelocityFactor, angularVel * AngularVelocityFactor);
            _tc.SetDesiredSRV(desiredVelocity, SolverIterations);
        }
    }
	
	/// <summary>
	/// A null value means that direction has not been measured yet.
	/// </summary>
	private float? _cachedPositiveXAccel = null;
	private float? _cachedNegativeXAccel = null;
	private float? _cachedPositiveYAccel = null;
	private float? _cachedNegativeYAccel = null;
	private float? _cachedPositiveZAccel = null;
	private float? _cachedNegativeZAccel = null;
	
	/// <summary>
	/// After clearing, GetAccelerations queries the thruster controller again the next time it is
	/// used.
	/// </summary>
	public void ResetCachedAccelerations() {
		_cachedPositiveXAccel = null;
		_cachedNegativeXAccel = null;
		_cachedPositiveYAccel = null;
		_cachedNegativeYAccel = null;
		_cachedPositiveZAccel = null;
		_cachedNegativeZAccel = null;
	}
	
	/// <summary>
	/// On each axis, the sign picks a direction. The first use asks SetDesiredSRA for 10 in that
	/// direction and caches that axis of the result. Mathf.Sign treats 0 as positive.
	/// </summary>
	private Vector3 GetAccelerations(Vector3 signs) {
		float xSign = Mathf.Sign(signs.x);
		float ySign = Mathf.Sign(signs.y);
		float zSign = Mathf.Sign(signs.z);
		
		float xAccel;
		float yAccel;
		float zAccel;
		if (xSign < 0) {
			if (_cachedNegativeXAccel == null)
				_cachedNegativeXAccel = _tc.SetDesiredSRA(new Vector3(-10, 0, 0)).x;
			xAccel = _cachedNegativeXAccel.Value;
		}
		else if (xSign > 0) {
			if (_cachedPositiveXAccel == null)
				_cachedPositiveXAccel = _tc.SetDesiredSRA(new Vector3(10, 0, 0)).x;
			xAccel = _cachedPositiveXAccel.Value;
		}
		else {
			xAccel = 0;
		}
		
		if (ySign < 0) {
			if (_cachedNegativeYAccel == null)
				_cachedNegativeYAccel = _tc.SetDesiredSRA(new Vector3(0, -10, 0)).y;
			yAccel = _cachedNegativeYAccel.Value;
		}
		else if (ySign > 0) {
			if (_cachedPositiveYAccel == null)
				_cachedPositiveYAccel = _tc.SetDesiredSRA(new Vector3(0, 10, 0)).y;
			yAccel = _cachedPositiveYAccel.Value;
		}
		else {
			yAccel = 0;
		}
		
		if (zSign < 0) {
			if (_cachedNegativeZAccel == null)
				_cachedNegativeZAccel = _tc.SetDesiredSRA(new Vector3(0, 0, -10)).z;
			zAccel = _cachedNegativeZAccel.Value;
		}
		else if (zSign > 0) {
			if (_cachedPositiveZAccel == null)
				_cachedPositiveZAccel = _tc.SetDesiredSRA(new Vector3(0, 0, 10)).z;
			zAccel = _cachedPositiveZAccel.Value;
		}
		else {
			zAccel = 0;
		}
		
		return new Vector3(xAccel, yAccel, zAccel);
	}
}
