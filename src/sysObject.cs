/*
 * Empty component that only adds an editor menu entry to sysMonoBehaviour.
 */
using UnityEngine;

[AddComponentMenu("Scripts/System/sysObject")]
public class sysObject : sysMonoBehaviour
{
	public sysObject(){
	}
}
