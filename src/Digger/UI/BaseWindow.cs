/*
 * Base MonoBehaviour with an empty, overridable Start for window components.
 */
using UnityEngine;

namespace Digger.UI
{	
	public class BaseWindow : MonoBehaviour 
	{
		public virtual void Start () {}
	}
}
