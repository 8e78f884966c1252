/*
 * A component with empty Start and Update methods; it holds no state.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class SpawnPoints : MonoBehaviour {

	void Start () {
		
	}	

	void Update () {		

	}

}
