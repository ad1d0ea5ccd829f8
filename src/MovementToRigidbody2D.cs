/*
 * Each frame, derives the object's 2D velocity from its change in position and publishes it
 * through onUpdateMovement in units per second.
 */
using UnityEngine;
using UnityEngine.Events;

public class MovementToRigidbody2D : MonoBehaviour {
    public OnUpdateMovement onUpdateMovement;

    [System.Serializable]
    public class OnUpdateMovement : UnityEvent<Vector2> {}

    private Vector2 lastPosition;

    private void Start() {
        this.lastPosition = this.transform.position;
    }

    private void Update() {
        Debug.Log(this.transform.position.y);
        var currentPosition = new Vector2(this.transform.position.x, this.transform.position.y);
        // Example: moving 0.1 units in a 0.02 s frame gives a displacement of 0.1, which the
        // division below reports as 5 units per second.
        Vector2 velocity = currentPosition - lastPosition;
        lastPosition = currentPosition;
        Debug.Log(velocity);
        this.onUpdateMovement.Invoke(velocity / Time.deltaTime);
    }
}
