/*
 * Counts every loaded Object by runtime type name on each OnGUI call, then draws one label per
 * type, such as "Texture2D: 12", with the largest counts first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour
{
	void OnGUI()
	{
		Object[] objects = FindObjectsOfType( typeof( Object ) );
		
		Dictionary<string, int> objectsDict = new Dictionary<string, int>();
		
		foreach( Object obj in objects ) {
			
			string objectName = obj.GetType().ToString();
			
			if( objectsDict.ContainsKey( objectName ) ) {
				objectsDict[ objectName ]++;
			} else {
				objectsDict[ objectName ] = 1;
			}
		}
		
		List<KeyValuePair< string, int >> objectsList = new List<KeyValuePair< string, int >>( objectsDict );
		
		objectsList.Sort(
			delegate( KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair ) {
				// Arguments are reversed in the comparison, so the sort runs in descending order
				// of count.
				return nextPair.Value.CompareTo( firstPair.Value );
			} );
		
		foreach( KeyValuePair< string, int > pair in objectsList ) {
			GUILayout.Label( pair.Key + ": " + pair.Value );
		}
	}
}
