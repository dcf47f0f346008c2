/*
 * Holds an optional GameObject reference and searches its children by name through NGUIUtil.
 */
using UnityEngine;

public class sysElement
{
	protected GameObject	m_GameObject;


	public sysElement(){
	}

	public GameObject gameObject {
		get	{ return m_GameObject; }
	}


	public GameObject GetGameObject(){
		return m_GameObject;
	}

	public void SetGameObject( GameObject obj ){
		m_GameObject = obj;
	}

	public GameObject FindChildAll( string childName ){
		// Returns null when no GameObject has been set, without calling NGUIUtil.
		if( m_GameObject != null ){
			return NGUIUtil.FindChildAll( m_GameObject, childName );
		}
		return null;
	}
}
