/*
 * Pushes the shadow texture, opacity, scale and an on/off flag (1 or 0) to global shader
 * properties once in Awake, which also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InkedShadows : MonoBehaviour
{
	public Texture shadowTexture;
	
	public bool useShadows;
	public float shadowOpacity = 0.7f;
	public float shadowScale = 0.15f;
	
	void Awake()
	{
		Shader.SetGlobalTexture ("_ShadowTex", shadowTexture);
		Shader.SetGlobalFloat ("_shadowOpacity", shadowOpacity);
		Shader.SetGlobalFloat ("_shadowScale", shadowScale);
		Shader.SetGlobalInt ("_shadowsEnabled", useShadows?1:0);
	}
}
