/*
 * Runs the same split-burst pattern as ParticleEmitterSetting over a list of particle systems,
 * with one independent coroutine per system. Each coroutine picks its own total, sub-burst count
 * and colors, and raises onParticlesDied after its own wait, so the event fires once per system.
 * When the array is null, the target systems default to those found in children. Stop ends every
 * coroutine on this behaviour, including loop passes, since none are tracked individually.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ParticleListEmitterSetting : MonoBehaviour {
    public ParticleSystem[] targetParticleSystems;
    public bool generateRandomColor;
    public bool changeColorForEachBurst = true;
    public bool burstOnEnable;
    public bool burstLoop;
    public RangeFloat burstLoopPause = new RangeFloat(1, 5);
    public RangeInt burstCountRange = new RangeInt(5, 10);
    public RangeFloat delayRange = new RangeFloat(0.01f, 0.1f);
    public RangeInt emitVolume = new RangeInt(50, 500);
    public UnityEvent onParticlesDied;

    Color Color {
        // An empty list reads as black.
        get { return this.targetParticleSystems.Length > 0 ? this.targetParticleSystems[0].main.startColor.color : Color.black; }
        set {
            Awake();
            // The setter resolves the list through Awake, then writes the color into every
            // system's start color.
            for (int i = 0; i < this.targetParticleSystems.Length; i++) {
                var finalColor = this.targetParticleSystems[i].main.startColor;
                finalColor.color = value;
                var main = this.targetParticleSystems[i].main;
                main.startColor = finalColor;
            }
        }
    }
    
    private void Awake() {
        // An assigned but empty array is kept as it is; only null triggers the lookup in children.
        if (this.targetParticleSystems == null) {
            this.targetParticleSystems = GetComponentsInChildren<ParticleSystem>();
        }
    }

    public void Stop() {
        StopAllCoroutines();
    }

    void OnEnable() {
        if (this.burstOnEnable) {
            for (int i = 0; i < this.targetParticleSystems.Length; i++) {
                StartCoroutine(this.BurstRoutine(i));
            }
        }
    }

    public void Emit(int particles) {
        for (int i = 0; i < this.targetParticleSystems.Length; i++) {
            this.targetParticleSystems[i].Emit(particles);
        }
    }

    public void Burst() {
        // Passing the RangeInt makes each system draw its own random total from emitVolume.
        this.Burst(this.emitVolume);
    }

    public void Burst(float particleCountInPercent) {
        StartCoroutine(this.BurstRoutine(particleCountInPercent));
    }

    public void Burst(RangeInt particleCountRange) {
        for(int i = 0; i < this.targetParticleSystems.Length; i++) {
            StartCoroutine(this.BurstRoutine(particleCountRange.Random(), i));
        }
    }

    /// <summary>
    /// Every system gets the same percent-derived count, and this routine ends immediately after
    /// starting them.
    /// </summary>
    public IEnumerator BurstRoutine(float particleCountInPercent) {
        for (int i = 0; i < this.targetParticleSystems.Length; i++) {
            StartCoroutine(this.BurstRoutine(this.emitVolume.ValueFromPercent(particleCountInPercent), i));
        }
        yield break;
    }

    public IEnumerator BurstRoutine(int index) {
        yield return this.BurstRoutine(this.emitVolume.Random(), index);

        // Looping restarts only this system's routine after a random pause.
        if (this.burstLoop) {
            yield return new WaitForSeconds(this.burstLoopPause.Random());
            StartCoroutine(this.BurstRoutine(index));
        }
    }

    public IEnumerator BurstRoutine(int particles, int index) {
        var burst = this.burstCountRange.Random();

        // Example: 50 particles over 7 sub-bursts emit 7 six times, then 50 - 42 = 8 in the last
        // one.
        var particlesPerBurst = particles / burst;

        var particlesEmitted = 0;

        var burstMinusOne = burst - 1;
        var main = targetParticleSystems[index].main;
        // Without generateRandomColor the start color is never written, so each system keeps its
        // configured color.
        var color = Color.white;
        if (this.generateRandomColor) {
            color = CommonFunction.RandomStrongColor();
        }

        for (int i = 0; i < burst; i++) {
            if (i == burstMinusOne) {
                if (this.generateRandomColor) {
                    main.startColor = color;
                }
                this.targetParticleSystems[index].Emit(particles - particlesEmitted);
            } else {
                if (this.generateRandomColor) {
                    main.startColor = color;
                }
                this.targetParticleSystems[index].Emit(particlesPerBurst);
            }
            particlesEmitted += particlesPerBurst;
            yield return new WaitForSeconds(this.delayRange.Random());
            if (this.generateRandomColor && this.changeColorForEachBurst) {
                color = CommonFunction.RandomStrongColor();
            }
        }
        // Only the lifetime read after the last sub-burst is waited for, not a maximum across
        // sub-bursts.
        yield return new WaitForSeconds(this.targetParticleSystems[index].main.startLifetime.constantMax);
        this.onParticlesDied.Invoke();
    }
}
