/*
 * Runs a secret pickup followed by an optional translation view. In LateUpdate the secret is
 * collected once the player comes within radius while alive and either grounded or in the current
 * swamp boat. Collection starts two parallel coroutines, one for the sound cues and one that
 * frames the camera on secretTransform, locks control, spawns particles and finally records the
 * secret and returns control. After that, if useTranslation is set, the interact button opens a
 * translated text panel with its own camera target. The translate and back icons are created in
 * Start and shown only while their state applies.
 */
using UnityEngine;
using System.Collections;

public class SecretReveal : MonoBehaviour
{
	public Transform secretTransform;
	public SecretText title1;
	public SecretText title2;
	public SecretText secretText;
	public Transform translateIconTransform;
	public Transform translateCameraTarget;
	public AudioClip audioClip;
	public bool useTranslation;
	public Subtitle subtitle;
	public int secretGlobalIndex;

	bool isCollected;
	bool doneCollecting;
	bool isTranslated;
	GameObject translateIcon;
	GameObject backIcon;

	public float radius = 10.0f;

	[FMODUnity.EventRefAttribute]
	public string secretRevealClip = "event:/Inked/General/Cues/Secret cue long";

	void Start()
	{
		translateIcon = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.translateIconPrefab, translateIconTransform.position, InkedPrefabs.inkedPrefabs.translateIconPrefab.transform.rotation);
		backIcon = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.backIconPrefab, translateIconTransform.position, InkedPrefabs.inkedPrefabs.backIconPrefab.transform.rotation);
	}

	void LateUpdate()
	{
		// isCollected is set in the same branch, so pickup starts only once per instance.
		if (!isCollected && Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius && Samuel.isAlive)
		{
			if (Samuel.samuelController.IsGrounded() || (SwampBoatBase.currentSwampBoat != null && SwampBoatBase.currentSwampBoat.IsIn()))
			{
				isCollected = true;

				StartCoroutine(PlaySound());
				StartCoroutine(OnPickup());
			}
		}

		// Translation is offered only after OnPickup has finished and while the player is grounded
		// within radius. In every other frame, including while the panel is open, the else branch
		// hides the translate icon.
		if (useTranslation && doneCollecting && !isTranslated && Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius && Samuel.samuelController.IsGrounded())
		{
			translateIcon.SetActive(true);

			if (InkedInput.InteractButtonDown())
			{
				isTranslated = true;
				InkedInput.interactedThisFrame = true;

				translateIcon.SetActive(false);

				CameraFollow.cameraFollow.SetTarget(translateCameraTarget);
				CameraFollow.cameraFollow.SetCameraSize(8.0f);
				Samuel.samuelController.CanControl(false);

				string title1String = string.Empty;
				string title2String = string.Empty;
				string secretTextString = string.Empty;

				// Any missing SecretText is shown as an empty string.
				if (title1 != null)
				{
					title1String = title1.GetLocalizedText();
				}
				if (title2 != null)
				{
					title2String = title2.GetLocalizedText();
				}
				if (secretText != null)
				{
					secretTextString = secretText.GetLocalizedText();
				}

				InkedUI.SetSecretText(title1String, title2String, secretTextString);
				InkedUI.ToggleSecret(true);
			}
		}
		else
		{
			translateIcon.SetActive(false);
		}

		if (isTranslated)
		{
			backIcon.SetActive(true);

			// The panel closes on another interact press, on death, on leaving the ground, or on
			// moving beyond radius + 1 (11 units with the default radius of 10). The extra unit
			// over the opening distance means small moves at the edge do not close it.
			if (InkedInput.InteractButtonDown() || Vector3.Distance(Samuel.samuelTran.position, transform.position) > radius + 1.0f || !Samuel.isAlive || !Samuel.samuelController.IsGrounded())
			{
				isTranslated = false;

				InkedUI.ToggleSecret(false);
				CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
				CameraFollow.cameraFollow.ResetCameraSize();
				Samuel.samuelController.CanControl(true);
			}
		}
		else
		{
			backIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Runs alongside OnPickup. The FMOD cue plays 1.5 s after pickup, and the optional voice clip
	/// plays 3 s later, at 4.5 s, through the main camera's AudioSource, with its subtitle if one
	/// is set.
	/// </summary>
	IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(1.5f);

		FMODUnity.RuntimeManager.PlayOneShot(secretRevealClip, transform.position);

		yield return new WaitForSeconds(3.0f);

		if (audioClip != null)
		{
			CameraFollow.mainCamera.GetComponent<AudioSource>().PlayOneShot(audioClip, 1);

			if (subtitle != null)
			{
				subtitle.Show();
			}
		}
	}

	/// <summary>
	/// Timeline after pickup: camera framed and control locked at 0 s, particles at 4 s (destroyed
	/// 15 s later, at 19 s), state saved and control returned at 16 s. Checkpoint restarts stay
	/// disabled for the whole span.
	/// </summary>
	IEnumerator OnPickup()
	{
		InkedUI.SetCanRestartCheckpoint(false);

		CameraFollow.cameraFollow.SetTarget(secretTransform);
		CameraFollow.cameraFollow.SetCameraSize(8.0f);
		Samuel.samuelController.CanControl(false);

		yield return new WaitForSeconds(4.0f);

		GameObject go = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.secretRevealParticlePrefab, secretTransform.position, InkedPrefabs.inkedPrefabs.secretRevealParticlePrefab.transform.rotation);
		Destroy(go, 15.0f);

		yield return new WaitForSeconds(12.0f);

		// The saved flag guards the counter, so a secret already stored as collected is not
		// counted twice.
		if (!RememberGameState.gameState.secretCollected[secretGlobalIndex])
		{
			RememberGameState.gameState.secretCollected[secretGlobalIndex] = true;
			RememberGameState.SaveState();

			InkedUISecretsCounter.CollectSecret();
		}

		// The camera is handed back only if it still targets the secret, so a target set elsewhere
		// in the meantime is left alone.
		if (CameraFollow.cameraFollow.GetTarget() == secretTransform)
		{
			CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
			CameraFollow.cameraFollow.ResetCameraSize();
		}

		Samuel.samuelController.CanControl(true);
		doneCollecting = true;

		InkedUI.SetCanRestartCheckpoint(true);
	}

	/// <summary>
	/// IsCollected turns true as soon as pickup starts, while IsDoneCollecting turns true only when
	/// OnPickup ends, 16 s later.
	/// </summary>
	public bool IsCollected()
	{
		return isCollected;
	}

	public bool IsDoneCollecting()
	{
		return doneCollecting;
	}

	public bool IsTranslated()
	{
		return isTranslated;
	}

	void OnDestroy()
	{
		Destroy(translateIcon);
	}
}
