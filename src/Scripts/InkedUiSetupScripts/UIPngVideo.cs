/*
 * Loads size textures from Resources, each named path plus a zero-padded index, and cycles them on
 * the RawImage, advancing at most one frame every 0.025 seconds and wrapping to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPngVideo : MonoBehaviour {

	public string path;
	public int size;
	public int indexSize;

	private Texture[] textures;
	private int index = 0;

	private RawImage rawImage;

	private float lastTime;

	void Start () {
		textures = new Texture[size];
		for (int i = 0; i < size; i++) {
			string indexString = i.ToString();
			// Adds a zero while j stays below indexSize, multiplying j by ten each time. With
			// indexSize 100: 5 becomes "005", 12 becomes "012" and 0 becomes "000".
			for (int j = i; j < indexSize; j = j != 0 ? j * 10 : 1 * 10) {
				indexString = "0" + indexString;
			}
			textures[i] = Resources.Load<Texture>(path + indexString);
		}
		rawImage = GetComponent<RawImage>();
	}

	void Update () {
		if (Time.time - lastTime < 0.025f) {
			return;
		}
		lastTime = Time.time;

		index = (index + 1) % size;
		rawImage.texture = textures[index];
	}
}
