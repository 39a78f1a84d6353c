/*
 * Keeps one of several rooms active and swaps rooms when a switch is turned on. Each swap plays a
 * sound and deletes all blue, green and red objects through ObjectsScript. The current room
 * dissolves out over 0.25 s before the target room dissolves in. rooms, switches and
 * switchRoomIndex are read with the same index.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class StaticRoom : Switchable
{
	[EventRef] public string soundClipChange = "event:/Inked/Act 3/Static/Static level change";
	public GameObject[] rooms;
	public Switch[] switches;
	public int[] switchRoomIndex;
	/// <summary>
	/// Starts at 0, so the first room is the one shown when the scene begins.
	/// </summary>
	int currentRoomIndex;
	Vector3[] originalRoomPositions;

	void Start()
	{
		if (rooms.Length != switches.Length || rooms.Length != switchRoomIndex.Length || switches.Length != switchRoomIndex.Length)
			Debug.LogError("StaticRoom error: " + name + "rooms length, switches length and switchRoomIndex length must be the same.");

		originalRoomPositions = new Vector3[rooms.Length];
		for (int i = 0; i < rooms.Length; i++)
		{
			originalRoomPositions[i] = rooms[i].transform.position;
			rooms[i].SetActive(false);
		}

		rooms[currentRoomIndex].SetActive(true);
	}

	public override void OnSwitch(Switch newSwitch)
	{
		// Turning a switch off changes nothing.
		if (!newSwitch.isSwitched)
			return;

		RuntimeManager.PlayOneShot(soundClipChange, Samuel.samuelTran.position);

		ObjectsScript.objectsScript.DeleteAllBlue();
		ObjectsScript.objectsScript.DeleteAllGreen();
		ObjectsScript.objectsScript.DeleteAllRed();

		for (int i = 0; i < rooms.Length; i++)
			if (newSwitch.Equals(switches[i]))
				StartCoroutine(SwitchRooms(switchRoomIndex[i]));
	}

	IEnumerator SwitchRooms(int newRoomIndex)
	{
		yield return StartCoroutine(InkedUtils.Dissolve(rooms[currentRoomIndex], 1, 0.25f));
		rooms[currentRoomIndex].SetActive(false);

		currentRoomIndex = newRoomIndex;
		rooms[currentRoomIndex].SetActive(true);
		// The new room starts fully dissolved so it fades in instead of appearing at once.
		InkedUtils.DissolveImmediate(rooms[currentRoomIndex], 1);
		yield return StartCoroutine(InkedUtils.Dissolve(rooms[currentRoomIndex], 0, 0.25f));
	}
}
