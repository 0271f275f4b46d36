/*
 * Only holds an inspector-assigned array of shader references; it has no behaviour.
 */
using UnityEngine;

public class AssetBundleFix : MonoBehaviour {
	
	public Shader[] customShader;
	
}
