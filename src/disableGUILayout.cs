/*
 * Clears this component's useGUILayout flag once, when Unity calls Awake.
 */
using UnityEngine;

public class disableGUILayout : MonoBehaviour 
{
	void Awake()
	{
		this.useGUILayout = false;
	}
}
