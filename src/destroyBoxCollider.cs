using UnityEngine;

/// <summary>
/// Destroys a box collider.
/// </summary>
public class destroyBoxCollider : MonoBehaviour 
{
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
		// Removes the BoxCollider at Start and does nothing if there is none.
		BoxCollider coli = this.GetComponent<BoxCollider>();
		if( coli != null )
		{
			Destroy( coli );
		}
	}
}
