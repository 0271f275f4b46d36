using UnityEngine;
using Pathfinding.Util;

/** Attaches a unique GUID to a GameObject. */
[ExecuteInEditMode]
public class UnityReferenceHelper : MonoBehaviour {
    /// <summary>Unique identifier of this object</summary>
    [SerializeField]
    string guid;
	
	public string GetGUID () {
		return guid;
	}
	
	public void Awake () {
		Reset ();
	}
	
	/// <summary>
	/// Runs from Awake and from the editor's Reset. Only a clashing instance is renamed; the first
	/// one to run takes a new GUID, so the other then sees no clash and keeps its own.
	/// </summary>
	public void Reset () {
		
		if (guid == null || guid == string.Empty) {
			guid = Guid.NewGuid().ToString ();
			
            Debug.Log("Created new GUID - " + guid);
		} else {
			//If this GUID is used by another UnityReferenceHelper, generate a new one
			UnityReferenceHelper[] helpers = FindObjectsOfType(typeof(UnityReferenceHelper)) as UnityReferenceHelper[];
			
			foreach (UnityReferenceHelper ob in helpers) {
				if (ob != this && guid == ob.guid) {
					guid = Guid.NewGuid().ToString();
                    Debug.Log("Created new GUID - " + guid);
					return;
				}
			}
		}
	}
}
