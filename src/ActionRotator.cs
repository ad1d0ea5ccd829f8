/*
 * Rotates this object whenever Rotate is called on a beat, in one of three modes: with
 * smoothTransition it tweens toward a random turn, with constantRotation it spins every frame in
 * Update and each call re-rolls the spin speed, and otherwise it snaps to a random angle. OnEnable
 * picks the spin axis and a fallback speed that is used when reactOnBeats is off.
 */
using DG.Tweening;
using UnityEngine;

public class ActionRotator : MonoBehaviour 
{
	private Tween tween;
	public RangeFloat actionRotationDuration = new RangeFloat(0.5f, 2f);
    public Ease ease;
    public bool reactOnBeats = true;
    public bool smoothTransition = true;

    public RangeFloat rotationSpeed = new RangeFloat(-2f, 2f);
    public RangeFloat rotationOnBeat = new RangeFloat(-360f, 360f);

    public bool constantRotation;
    public bool constantRotationX;
    public bool constantRotationY;
    public bool constantRotationZ = true;
    private float actualRotationSpeed;

    Vector3 constantRotationAxis;
    float constantRotationSpeed;

    public Vector3 rotationAxis = Vector3.up;

    private void OnEnable()
    {
        constantRotationAxis = CommonFunction.RandomAxis(constantRotationX, constantRotationY, constantRotationZ);
        constantRotationSpeed = rotationSpeed.Random();
    }

    private void Update()
    {
        if (!smoothTransition && constantRotation)
        {
            // When reacting to beats, actualRotationSpeed stays 0 until the first Rotate call in
            // this mode, so the object holds still until then. The angle is degrees per second
            // scaled by frame time.
            transform.Rotate(constantRotationAxis, (reactOnBeats ? actualRotationSpeed : constantRotationSpeed) * Time.deltaTime);
        }
    }

    public void Rotate(float lastTimeDistance = -1f)
    {
        if (!enabled) return;
        if (!reactOnBeats) return;

        // Completing before killing jumps a running tween to its end, so the next turn starts from
        // the last target rather than a midway pose.
        tween.Complete();
        DOTween.Kill(tween);
        if (smoothTransition)
        {
            // The local axis is turned into world space by the current rotation and scaled by the
            // rolled angle; for example, axis up, identity rotation and 90 give Euler angles (0,
            // 90, 0).
            Vector3 vector = transform.rotation * rotationAxis * rotationOnBeat.Random();
            // The default -1 means no beat spacing was given, so a random duration from
            // actionRotationDuration is used instead.
            tween = transform.DORotate(vector, (lastTimeDistance == -1f) ? actionRotationDuration.Random() : lastTimeDistance).SetEase(ease);
        }
        else if (constantRotation)
        {
            actualRotationSpeed = rotationSpeed.Random();
        }
        else
        {
            // This sets an absolute rotation, so the previous orientation is discarded rather than
            // added to.
            transform.rotation = Quaternion.AngleAxis(rotationOnBeat.Random(), rotationAxis);
        }
    }
		
	public class Vars
	{
		public float value;
	}
}
