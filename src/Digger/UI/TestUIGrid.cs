/*
 * Test helper that adds a slot prefab under this object and repositions the grid.
 */
using UnityEngine;

namespace Digger.UI
{
	public class TestUIGrid : MonoBehaviour 
	{
		public GameObject m_SlotPrefab;

		void Start () 
		{
			
		}
		
		public void TestGrid()
		{
			NGUITools.AddChild(gameObject, m_SlotPrefab);
			// Reposition is needed so the new child is laid out with the existing slots.
			gameObject.GetComponent<UIGrid>().Reposition();
		}
	}
}
