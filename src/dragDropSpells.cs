/*
 * Handles a spell icon dropped on this slot: a drop of the spell the slot already holds is
 * refused, otherwise the slot takes the icon's material and records the new spell with the spell
 * manager.
 */
using UnityEngine;

public class dragDropSpells : MonoBehaviour 
{
	public SpellManager spellManager; 
	public int numSlot;
	
	private showBook showBookScript;
	
	// Use this for initialization
	private void Start () 
	{
		if ( spellManager == null )
		{
			spellManager = (GameObject.Find( "Spell Manager" )).GetComponent<SpellManager>(); 
		}
		showBookScript = (GameObject.Find ( "showBook" )).GetComponent<showBook>();
	}
	
	private void OnEZDragDrop( EZDragDropParams parms )
	{
		if ( parms.dragObj.gameObject == null )
			return;
		
		switch( parms.evt )
		{
			case EZDragDropEvent.Dropped:
				Material material = parms.dragObj.gameObject.renderer.material; 
				// Removes Unity's " (Instance)" suffix so the name matches the spell icon lookup.
				material.name = material.name.Replace(" (Instance)",string.Empty);
				
				if ( spellManager.getTypeSpellOnSlot( numSlot ) == spellManager.searchIconSpell(material.name))
				{
					//alerta de no poder hacer el drop
					parms.dragObj.DropHandled = false; 
					spellManager.cannotDropSpellHere();
					break;
				}
				
				parms.dragObj.DropHandled = true;
				renderer.material = material;
				spellManager.changeSpellSlot( numSlot, spellManager.searchIconSpell( material.name ));
				
				// A copy with the same parent and name replaces the dragged icon, so its button is
				// shown again and registered with the book.
				GameObject clone = (GameObject) Instantiate(parms.dragObj.gameObject); 
				clone.transform.parent = parms.dragObj.gameObject.transform.parent; 
				clone.transform.name = parms.dragObj.name;
				Destroy(parms.dragObj.gameObject);
				
				UIButton button = clone.GetComponent<UIButton>();
				button.Hide(false);
				showBookScript.addNewDelegate( button );
				break;

			case EZDragDropEvent.Dragged:       
				break;
		}
	}
}
