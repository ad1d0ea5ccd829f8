/*
 * Repeatedly sets a particle system's start color to a random color. Each pass of the routine
 * changes the color, waits a random interval drawn from the range, and then starts a fresh copy of
 * itself, so the cycle lasts until this behaviour's coroutines are stopped.
 */
using System.Collections;
using UnityEngine;

public class ParticleColorChanger : MonoBehaviour {
    public ParticleSystem particleSystem;
    public bool strongColors = true;
    public bool startOnEnabled = true;
    public RangeFloat changeColorTimeIntervalRange = new RangeFloat(0.5f, 1.5f, false);

    private void Awake() {
        this.particleSystem = GetComponent<ParticleSystem>();
    }

    private void OnEnable() {
        if (this.startOnEnabled) {
            StartColorChanger();
        }
    }

    public void StartColorChanger() {
        // Each call starts another independent cycle, and cycles started by earlier calls are not
        // stopped here.
        StartCoroutine(this.ColorChangerRoutine());
    }

    public IEnumerator ColorChangerRoutine() {
        ChangeColor();
        yield return new WaitForSeconds(changeColorTimeIntervalRange.Random());
        StartCoroutine(this.ColorChangerRoutine());
    }

    public void ChangeColor() {
        if (this.particleSystem != null) {
            var main = this.particleSystem.main;
            main.startColor = strongColors ? CommonFunction.RandomStrongColor() : CommonFunction.RandomColor();
        }
    }
}
