/*
 * Polls a cage door once per second until its progress passes 0.9, triggers the bird's release
 * animation, then plays two FMOD cues at the player, marks penhenCollected[penhenGlobalIndex] in
 * RememberGameState, saves, and updates the counter and achievements. ResetPenhen restores a bird
 * saved as collected: the door is fully open and locked, and the bird is hidden.
 */
using UnityEngine;
using System.Collections;

public class SecretPenhen : MonoBehaviour
{
	public Animator penHenAnimator;
	public SnapOnDoor door;
	public int penhenGlobalIndex;

	bool isDone;

	[FMODUnity.EventRefAttribute]
	public string birdFreeClip1 = "event:/Inked/General/Global objects and events/Birds/Bird cage wing flap";
	[FMODUnity.EventRefAttribute]
	public string birdFreeClip2 = "event:/Inked/General/Cues/Bird cue";

	void Start()
	{
		if (!isDone)
		{
			StartCoroutine(CheckDoor());
		}
	}

	IEnumerator CheckDoor()
	{
		//Check where door is and that it's not done, else do nothing.
		while (!isDone)
		{
			if (door.GetProgress() > 0.9f)
			{
				isDone = true;

				penHenAnimator.SetTrigger("release");
			}

			yield return new WaitForSeconds(1.0f);
		}

		// The loop still waits 1 s after the door opens, so with this 2.5 s the sounds and the
		// save come 3.5 s after the release trigger.
		yield return new WaitForSeconds(2.5f);

		FMODUnity.RuntimeManager.PlayOneShot(birdFreeClip1, Samuel.samuelTran.position);
		FMODUnity.RuntimeManager.PlayOneShot(birdFreeClip2, Samuel.samuelTran.position);

		RememberGameState.gameState.penhenCollected[penhenGlobalIndex] = true;
		RememberGameState.SaveState();

		InkedUISecretsCounter.CollectPenhen();

		// These are separate ifs, so collecting the tenth bird requests the five-bird achievement
		// again. The last achievement needs exactly 20.
		if (RememberGameState.CollectedPenhens() >= 5)
		{
			SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_BIRDS_1);
		}

		if (RememberGameState.CollectedPenhens() >= 10)
		{
			SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_BIRDS_2);
		}

		if (RememberGameState.CollectedPenhens() == 20)
		{
			SteamStatsAndAchievements.UnlockAchievement(InkedAchievement.ACH_BIRDS_3);
		}
	}

	public void ResetPenhen()
	{
		if (RememberGameState.gameState.penhenCollected[penhenGlobalIndex])
		{
			door.SetProgress(1.0f);
			door.canSnapOn = false;
			isDone = true;
			penHenAnimator.gameObject.SetActive(false);
		}
	}

	public bool IsDone()
	{
		return isDone;
	}
}
