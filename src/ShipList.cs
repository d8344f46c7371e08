/*
 * Holds the ship prefabs and looks them up by object name. GetShipPrefab returns null when no name
 * matches, and GetShipNames lists the names in array order.
 */
using UnityEngine;
using System;

public class ShipList : MonoBehaviour {
	public GameObject[] shipPrefabs;
	
	public GameObject GetShipPrefab(String shipName){
		return Array.Find(shipPrefabs, delegate (GameObject p) { return p.name == shipName;});
	}
	
	public string[] GetShipNames(){
		string[] result = new string[shipPrefabs.Length];
		int pos = 0;
		foreach(GameObject o in shipPrefabs){
			result[pos] = o.name;
			pos++;
		}
		return result;
	}
}
