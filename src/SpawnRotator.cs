/*
 * Each time the object is enabled, replaces its rotation with a random one computed from the
 * current rotation, the axis weights and the angle range.
 */
using UnityEngine;

public class SpawnRotator : MonoBehaviour {
    public RangeFloat rotationRange = new RangeFloat(-360f, 360f);
    public Vector3 axis = new Vector3(1, 1, 1);

    private void OnEnable() {
        this.transform.rotation = this.transform.rotation.RandomRotation(this.axis, this.rotationRange);
    }
}
