// Stand-in for the MeleeWeaponTrail plug-in: nothing is drawn, the component only holds whether the trail is emitting.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour {
	public bool Emit;
}
