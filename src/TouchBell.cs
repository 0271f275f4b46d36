/*
 * Rings a bell once when a layer-10 collider enters its trigger, playing the bell animation and,
 * if set, a sound. Each bell records its side in a static flag shared by every bell. Once both
 * sides are set, the boss battle starts.
 */
using UnityEngine;

public class TouchBell : MonoBehaviour {
	public enum typeBells{
		bellRightSide,
		bellLeftSide
	}

	public Animation bellAnim;
	
	public AudioClip SFXBells;
	
	/// <summary>
	/// Belongs to each bell, so each bell rings only once.
	/// </summary>
	private bool bellTouched;

	public typeBells typeBell;
	
	public static bool bellLeftSideTouched= false;
	public static bool bellRightSideTouched = false;


	public EnemyAI activateBoss;

	private void checkBells () {

		switch (typeBell) {
		 
			case typeBells.bellRightSide:
				bellRightSideTouched = true;
				break;
			case typeBells.bellLeftSide:
				bellLeftSideTouched = true;
				break;
		}

		// Each bell that rings after both flags are set calls startBattle again.
		if (bellRightSideTouched && bellLeftSideTouched) {
			activateBoss.startBattle();
		}

	}

	
	void OnTriggerEnter (Collider coli) {
	
		if (coli.gameObject.layer == 10 && !bellTouched) {
			
			bellTouched = true;
			
			bellAnim.CrossFade("church bell");
			
			if (SFXBells != null) {
				AudioSource.PlayClipAtPoint(SFXBells, GameManager.playerTransform.position);
			}
			
			checkBells ();
			
		}
	}
}
