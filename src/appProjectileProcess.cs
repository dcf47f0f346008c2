using UnityEngine;

/// <summary>
/// Unity calls the empty Start and Update, which have no effect on the object.
/// </summary>
public class appProjectileProcess : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
