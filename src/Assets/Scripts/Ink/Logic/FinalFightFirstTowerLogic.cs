/*
 * Runs a tower fight as a chain of coroutines on one component. Start launches BusAttack, which
 * releases buses from four portals one stage at a time and waits for each stage's buses to crash
 * or disappear before turning the tower. Once the bus stages end, it sets the flag that
 * IsDoneBuses reports, arms every laser group, opens the SwitchableDoor on the same object and
 * hands over to LaserAttack, an endless cycle of turns and LaserCounterAttack sweeps. OnSwitch
 * cuts into whichever of these is running, sets the flag IsDone reports and starts EndAttack,
 * which disables the tower's hazards and then dissolves and destroys it.
 */
using UnityEngine;
using System.Collections;

public class FinalFightFirstTowerLogic : Switchable {
	public SwitchLever switchLever;
	public BusPortal busPortal1;
	public BusPortal busPortal2;
	public BusPortal busPortal3;
	public BusPortal busPortal4;
	public Laser[] lasers1;
	public Laser[] lasers2;
	public Laser[] lasers3;
	public Laser[] lasers4;
	
	private bool isDoneBuses;
	private bool isDone;
	
	private GameObject extraBus1;
	private GameObject extraBus2;
	
	private Rigidbody myRigidbody;

	/// <summary>
	/// The Rigidbody must be cached before BusAttack reaches its first turn, so it is fetched ahead
	/// of starting the coroutine.
	/// </summary>
	private void Start() {
		myRigidbody = GetComponent<Rigidbody>();

		StartCoroutine(BusAttack());
	}

	/// <summary>
	/// The switch argument is ignored. StopAllCoroutines halts BusAttack or LaserAttack, and any
	/// LaserCounterAttack they started, because all of them run on this component; EndAttack is
	/// started only after that, so it survives.
	/// </summary>
	public override void OnSwitch(Switch newSwitch) {
		isDone = true;

		StopAllCoroutines();

		StartCoroutine(EndAttack());
	}

	private IEnumerator BusAttack() {
		yield return new WaitForSeconds(3f);

		// Each portal's distance is raised to 50 only until it reports a current bus, then put
		// back to 0.
		busPortal1.distance = 50f;
		while (busPortal1.GetCurrentBus() == null) {
			yield return null;
		}
		busPortal1.distance = 0f;
		Bus bus1 = busPortal1.GetCurrentBus().GetComponent<Bus>();
		// Arguments are, in order: Sam stop time, speed, rotation and drive-start parameters; this
		// first bus gets 1.5, 1.5, 1.25, 1.5.
		SetBusParams(bus1, 1.5f, 1.5f, 1.25f, 1.5f);

		while (!bus1.IsCrashed()) {
			yield return null;
		}

		busPortal2.distance = 50f;
		while (busPortal2.GetCurrentBus() == null) {
			yield return null;
		}
		busPortal2.distance = 0f;
		Bus bus2 = busPortal2.GetCurrentBus().GetComponent<Bus>();
		SetBusParams(bus2, 0.5f, 1.5f, 3f, 1.5f);
		// The second stage pairs the portal's own bus with an extra one from the same portal. The
		// loop keeps waiting while either is uncrashed; a missing Bus on the extra counts as done.
		extraBus1 = CreateExtraBus(busPortal2);
		Bus extraBus1Script = extraBus1.GetComponent<Bus>();
		while (!bus2.IsCrashed() || (extraBus1Script != null && !extraBus1Script.IsCrashed())) {
			yield return null;
		}

		// Half turn about Y driven through the Rigidbody; i grows by 0.2 per second, so the turn
		// takes about 5 seconds, shaped by the fadeInSmoothSmooth curve.
		Quaternion startRot = transform.rotation;
		Quaternion endRot = transform.rotation * Quaternion.Euler(0f, 180f, 0f);
		float i = 0f;
		while (i < 1f) {
			float smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
			myRigidbody.MoveRotation(Quaternion.Lerp(startRot, endRot, smoothParam));
			yield return null;
			i += 0.2f * Time.deltaTime;
		}

		yield return new WaitForSeconds(2f);

		busPortal3.distance = 50f;
		busPortal4.distance = 50f;
		// Whichever of portals 3 and 4 delivers first is configured first, then the other is
		// awaited. Both branches end the same way: both buses get 0.5, 1.5, 3, 2, extraBus1 comes
		// from portal 3 and extraBus2 from portal 4.
		while (busPortal3.GetCurrentBus() == null && busPortal4.GetCurrentBus() == null) {
			yield return null;
		}
		if (busPortal3.GetCurrentBus() != null) {
			busPortal3.distance = 0f;
			Bus bus3 = busPortal3.GetCurrentBus().GetComponent<Bus>();
			SetBusParams(bus3, 0.5f, 1.5f, 3f, 2f);
			extraBus1 = CreateExtraBus(busPortal3);
			
			while (busPortal4.GetCurrentBus() == null) {
				yield return null;
			}
			busPortal4.distance = 0f;
			Bus bus4 = busPortal4.GetCurrentBus().GetComponent<Bus>();
			SetBusParams(bus4, 0.5f, 1.5f, 3f, 2f);
			extraBus2 = CreateExtraBus(busPortal4);
		}
		else {
			busPortal4.distance = 0f;
			Bus bus4 = busPortal4.GetCurrentBus().GetComponent<Bus>();
			SetBusParams(bus4, 0.5f, 1.5f, 3f, 2f);
			extraBus2 = CreateExtraBus(busPortal4);

			while (busPortal3.GetCurrentBus() == null) {
				yield return null;
			}
			busPortal3.distance = 0f;
			Bus bus3 = busPortal3.GetCurrentBus().GetComponent<Bus>();
			SetBusParams(bus3, 0.5f, 1.5f, 3f, 2f);
			extraBus1 = CreateExtraBus(busPortal3);
		}

		// The four waits run in sequence. The extras are GameObject references, and a destroyed
		// Unity object compares equal to null, so those loops end once each extra is destroyed.
		while (busPortal3.GetCurrentBus() != null) {
			yield return null;
		}
		while (busPortal4.GetCurrentBus() != null) {
			yield return null;
		}
		while (extraBus1 != null) {
			yield return null;
		}
		while (extraBus2 != null) {
			yield return null;
		}

		// The flag is raised before the lasers are turned on and the door is opened.
		isDoneBuses = true;

		foreach (Laser laser in lasers1) {
			laser.ToggleIsWorking(true);
		}
		foreach (Laser laser in lasers2) {
			laser.ToggleIsWorking(true);
		}
		foreach (Laser laser in lasers3) {
			laser.ToggleIsWorking(true);
		}
		foreach (Laser laser in lasers4) {
			laser.ToggleIsWorking(true);
		}

		yield return new WaitForSeconds(3f);

		GetComponent<SwitchableDoor>().OnSwitch(null);

		StartCoroutine(LaserAttack());
	}

	private GameObject CreateExtraBus(BusPortal busPortal) {
		// The extra bus spawns at the portal start, yawed 20 degrees off it. It drives toward the
		// portal's final point pushed one unit along the start direction, with its colliders off
		// for the portal's disableColliderDuration. It is parented to the tower, so it turns with
		// the tower and is destroyed along with it.
		GameObject extraBus = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, busPortal.startTran.position, busPortal.startTran.rotation * Quaternion.Euler(0f, 20f, 0f));
		extraBus.GetComponent<Bus>().StartCoroutine(extraBus.GetComponent<Bus>().DisableColliders(busPortal.disableColliderDuration));
		extraBus.GetComponent<Bus>().StartBus(busPortal.finalTran.position + busPortal.startTran.forward, true);
		extraBus.GetComponent<Bus>().radius = 20f;
		SetBusParams(extraBus.GetComponent<Bus>(), 1f, 2f, 2f, 2f);
		extraBus.transform.parent = transform;
		return extraBus;
	}

	/// <summary>
	/// Only copies the four tuning values onto the bus; callers choose them per stage.
	/// </summary>
	private void SetBusParams(Bus bus, float samNeededTime, float speedParam, float rotationParam, float startParam) {
		bus.samStopNeededTime = samNeededTime;
		bus.busSpeedParam = speedParam;
		bus.busRotationParam = rotationParam;
		bus.busDriveStartParam = startParam;
	}

	/// <summary>
	/// Opens with a 5-second half turn through the Rigidbody. It then loops forever: all lasers on,
	/// a 720 degree turn over 25 s, a counter sweep, then groups 2 and 4 on for a -360 turn,
	/// another sweep, groups 2 and 4 on again for a +360 turn, and a last sweep.
	/// </summary>
	private IEnumerator LaserAttack() {
		float turningDuration = 5f;
		Vector3 startRot = transform.eulerAngles;
		Vector3 endRot = transform.eulerAngles + new Vector3(0f, 180f, 0f);
		float i = 0f;
		float smoothParam;
		while (i < 1f) {
			smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
			myRigidbody.MoveRotation(Quaternion.Euler(Vector3.Lerp(startRot, endRot, smoothParam)));
			yield return null;
			i += Time.deltaTime / turningDuration;
		}

		float firstWaveDelay = 0f;
		while (true) {
			foreach (Laser laser in lasers1) {
				laser.ToggleIsWorking(true);
			}
			foreach (Laser laser in lasers2) {
				laser.ToggleIsWorking(true);
			}
			foreach (Laser laser in lasers3) {
				laser.ToggleIsWorking(true);
			}
			foreach (Laser laser in lasers4) {
				laser.ToggleIsWorking(true);
			}
			// firstWaveDelay is 0 on the first pass and 1 on every later pass.
			yield return new WaitForSeconds(firstWaveDelay);
			firstWaveDelay = 1f;


			turningDuration = 25f;
			startRot = transform.eulerAngles;
			// Lerping Euler vectors instead of quaternions lets the target exceed 360, so the
			// tower really spins twice. Quaternion.Lerp would take the shortest path and barely
			// move.
			endRot = transform.eulerAngles + new Vector3(0f, 720f, 0f);
			i = 0f;
			while (i < 1f) {
				smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
				transform.eulerAngles = Vector3.Lerp(startRot, endRot, smoothParam);
				yield return null;
				i += Time.deltaTime / turningDuration;
			}

			yield return new WaitForSeconds(1f);
			// yield return on StartCoroutine suspends this loop until the whole sweep has
			// finished.
			yield return StartCoroutine(LaserCounterAttack());
			foreach (Laser laser in lasers1) {
				laser.ToggleIsWorking(false);
			}
			foreach (Laser laser in lasers2) {
				laser.ToggleIsWorking(true);
			}
			foreach (Laser laser in lasers3) {
				laser.ToggleIsWorking(false);
			}
			foreach (Laser laser in lasers4) {
				laser.ToggleIsWorking(true);
			}

			yield return new WaitForSeconds(1f);

			turningDuration = 20f;
			startRot = transform.eulerAngles;
			endRot = transform.eulerAngles + new Vector3(0f, -360f, 0f);
			i = 0f;
			while (i < 1f) {
				smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
				transform.eulerAngles = Vector3.Lerp(startRot, endRot, smoothParam);
				yield return null;
				i += Time.deltaTime / turningDuration;
			}

			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(LaserCounterAttack());
			foreach (Laser laser in lasers1) {
				laser.ToggleIsWorking(false);
			}
			foreach (Laser laser in lasers2) {
				laser.ToggleIsWorking(true);
			}
			foreach (Laser laser in lasers3) {
				laser.ToggleIsWorking(false);
			}
			foreach (Laser laser in lasers4) {
				laser.ToggleIsWorking(true);
			}
			
			yield return new WaitForSeconds(1f);
			startRot = transform.eulerAngles;
			// turningDuration is not reassigned here, so this +360 turn also takes 20 s.
			endRot = transform.eulerAngles + new Vector3(0f, 360f, 0f);
			i = 0f;
			while (i < 1f) {
				smoothParam = InkedCurves.inkedCurves.fadeInSmoothSmooth.Evaluate(i);
				transform.eulerAngles = Vector3.Lerp(startRot, endRot, smoothParam);
				yield return null;
				i += Time.deltaTime / turningDuration;
			}

			yield return new WaitForSeconds(1f);
			yield return StartCoroutine(LaserCounterAttack());
		}
	}

	/// <summary>
	/// All lasers go dark for a second. Then each laser in groups 1 to 4 fires alone for one
	/// second, in array order, followed by a final second. With 3 lasers per group the sweep lasts
	/// 1 + 12 + 1 = 14 s.
	/// </summary>
	private IEnumerator LaserCounterAttack() {
		foreach (Laser laser in lasers1) {
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers2) {
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers3) {
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers4) {
			laser.ToggleIsWorking(false);
		}

		yield return new WaitForSeconds(1f);

		foreach (Laser laser in lasers1) {
			laser.ToggleIsWorking(true);
			yield return new WaitForSeconds(1f);
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers2) {
			laser.ToggleIsWorking(true);
			yield return new WaitForSeconds(1f);
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers3) {
			laser.ToggleIsWorking(true);
			yield return new WaitForSeconds(1f);
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers4) {
			laser.ToggleIsWorking(true);
			yield return new WaitForSeconds(1f);
			laser.ToggleIsWorking(false);
		}

		yield return new WaitForSeconds(1f);
	}

	private IEnumerator EndAttack() {
		// changeSamuelParent is cleared before SamDie is called, and Samuel's transform is then
		// detached from any parent.
		GetComponentInChildren<PlatformCarryObject>().changeSamuelParent = false;
		GetComponentInChildren<PlatformCarryObject>().SamDie();
		Samuel.samuelTran.parent = null;

		// The lever's colliders become triggers, and every KillArea under the tower is both
		// disabled and deactivated.
		foreach (Collider col in switchLever.GetComponentsInChildren<Collider>()) {
			col.isTrigger = true;
		}

		foreach (KillArea killArea in GetComponentsInChildren<KillArea>()) {
			killArea.enabled = false;
			killArea.gameObject.SetActive(false);
		}

		foreach (Laser laser in lasers1) {
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers2) {
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers3) {
			laser.ToggleIsWorking(false);
		}
		foreach (Laser laser in lasers4) {
			laser.ToggleIsWorking(false);
		}

		// After 5 seconds InkedUtils.Dissolve runs to completion, and only then is the tower
		// destroyed.
		yield return new WaitForSeconds(5f);

		yield return StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, 3f));

		Destroy(gameObject);
	}

	public bool IsDoneBuses() {
		return isDoneBuses;
	}

	public bool IsDone() {
		return isDone;
	}
}
