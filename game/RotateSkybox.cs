using UnityEngine;

public class RotateSkybox: MonoBehaviour {

    private float curRot = 0;

    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // Degrees per second, independent of frame rate.
        curRot += 50 * Time.deltaTime;
        // Wrap into [0, 360) so the float never loses precision.
        curRot %= 360;

        RenderSettings.skybox.SetFloat("_Rotation", curRot);
	}
}
