using UnityEngine;
using  Vexe.Runtime.Extensions;

public class ConveyorBeltTextureMover : MonoBehaviour
{
    public Material material;

    public float speed;
	// Update is called once per frame
	void Update ()
	{
	    // The x offset is fixed; only y scrolls with time, so the texture moves along one axis at
	    // a steady rate.
	    material.SetTextureOffset("_MainTex", new Vector2(0.25f, -Time.time * speed));
	}
}
