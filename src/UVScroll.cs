using UnityEngine;

[AddComponentMenu("Rendering/UVScroll")]
[ExecuteInEditMode]
[DisallowMultipleComponent]
[RequireComponent(typeof(Renderer))]
public class UVScroll : MonoBehaviour 
{
    public Vector2 Speed;
    private Vector2 mOffset = Vector2.zero;

    private Material mCurrentMaterial
    {
        get
        {
            // Renderer.material gives a per-renderer material instance, so in play mode the offset
            // only changes this object. In edit mode the shared material is used instead.
            Renderer renderer = GetComponent<Renderer>();
            return Application.isPlaying ? renderer.material : renderer.sharedMaterial;
        }
    }

	void Update () 
    {
        // The offset grows without bound; at a Speed of (0.5, 0) it reaches x = 30 after 60
        // seconds.
        mOffset = mOffset + Time.deltaTime * Speed;
        mCurrentMaterial.mainTextureOffset = mOffset;
	}
}
