/*
 * MonoBehaviour that adds a sysJsonBehaviour, built from a JSON dictionary, to its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/System/Common/sysComponentBehaviour")]
public class sysComponentBehaviour : MonoBehaviour
{
	public List<string> m_Components = new List<string>();

	public sysJsonBehaviour Add(System.Collections.IDictionary json)
	{
		return sysJsonBehaviour.AddComponent(gameObject, json);
	}
}
