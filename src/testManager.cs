using UnityEngine;

public class testManager : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        // The hit system has to exist before a default controller can be added to it.
        sysHitController.Create();
        sysHitController.SetDefaultController(sysHitController.AddController());
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Runs the per-frame hit preparation that the test components' checks depend on.
        sysHitController.PreparationAll();
    }
}
