/*
 * Holds one quest's state, position and radius, plus a fixed array of Item records for quests with
 * items to collect, each record tracking one target object and whether it has been collected.
 * setTotalItemsToCollect must run before setItem fills each slot. addItemCollected then marks
 * matching pending items and counts them, and getClosestItem points the player to the nearest item
 * still pending.
 */
using UnityEngine;

public class Quests {
	
	public enum State  {Pending, Accepted, Finished, Failed};
	private enum itemState  {Pending, Collected};

	//Class used for the amount of targets
	private class Item{
		private Transform itemTransform;
		private itemState state;
		private GameObject obj;
		
		public Item(GameObject _obj, Transform _itemTransform){
			obj = _obj;
			itemTransform = _itemTransform;
			state =  itemState.Pending;
		}
		
		public GameObject getObject(){
			return obj;
		}
		
		public Vector3 getPosition(){
			return itemTransform.position;
		}
		
		public itemState getState(){
			return state;
		}
		
		public void setState(itemState _state){
			state = _state;
		}
		
		public Transform getTransform(){
			return itemTransform;
		}
	}
	protected Vector3 questPosition;
	protected State questState;
	private Item [] items;
	protected float questRadius;
	protected int totalItems;
	protected int currentItems;
	
	public Quests(){
		setState(State.Pending);
	}

	public bool isMultiTargetQuest(){
		if(totalItems>0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Compares squared distances to avoid square roots, and ties go to the later item because of
	/// &lt;=. If no item is pending, index 0 is returned; pending items at squared distances 9 and
	/// 4 give the second.
	/// </summary>
	public Transform getClosestItem(Vector3 playerPosition){
		int closestIndex = 0;
		float dist = Mathf.Infinity;
		float distTemp;
		for(int i=0; i < totalItems; i++){
			if(items[i].getState()==itemState.Pending){
				distTemp = (items[i].getPosition()-playerPosition).sqrMagnitude;
				if(distTemp <= dist){
					dist = distTemp;
					closestIndex = i;
				}
			}
		}
		return items[closestIndex].getTransform();
	}
	
	public void setItem (int item, GameObject _obj, Transform _transform) {
		items[item] = new Item(_obj, _transform);
	}

	public void setState(State newState){
		questState = newState;
	}
	
	public State getState(){
		return questState;
	}
	
	public void setQuestPosition(Vector3 newPosition){
		questPosition = newPosition;
	}
	
	public Vector3 getQuestPosition(){
		return questPosition;
	}
	
	public void setTotalItemsToCollect(int quantity){
		totalItems = quantity;
		items = new Item[totalItems];
	}
	
	public int getTotalItemsToCollect(){
		return totalItems;
	}
	
	public void addItemCollected(GameObject _obj){
		
		if(_obj==null)return;
		
		// Every slot must already be filled by setItem, since each one is dereferenced;
		// currentItems is capped at totalItems.
		for(int i=0;i<totalItems; i++){
			// Only a pending item of this quest counts, and only once.
			if(items[i].getObject()==_obj && items[i].getState()==itemState.Pending){
				items[i].setState(itemState.Collected);
				if(currentItems<totalItems){
					currentItems++;
				}
			}
		}
	}
	
	public bool allItemsCollected(){
		// With no items set, 0 equals 0 and the quest reports all items collected.
		if(currentItems==totalItems){
			return true;
		}
		return false;
	}
	
	public int getCurrentItemsCollected(){
		return currentItems;
	}
	
	public void setQuestRadius(float newRadius){
		questRadius = newRadius;
	}
	
	public float getQuestRadius(){
		return questRadius;
	}
}
