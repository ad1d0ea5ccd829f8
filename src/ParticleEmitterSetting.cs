/*
 * Emits particles from one particle system as a burst split into several timed sub-bursts,
 * optionally recoloring between them, and raises onParticlesDied after waiting for the longest
 * start lifetime it saw. The Burst overloads choose the particle total (a random value from
 * emitVolume, a percent of it, or a random value from a given range) and funnel into the int-based
 * BurstRoutine. The color-only routine adds an optional loop with a random pause. mCoroutine holds
 * the most recently started routine so Stop can end it, and ExecuteInEditMode makes the enable
 * hook run in the editor as well.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class ParticleEmitterSetting : MonoBehaviour {
    public ParticleSystem targetParticleSystem;
    public bool generateRandomColor;
    public bool changeColorForEachBurst = true;
    public bool burstOnEnable;
    public bool burstLoop;
    public RangeFloat burstLoopPause = new RangeFloat(1, 5);
    public RangeInt burstCountRange = new RangeInt(5, 10);
    public RangeFloat delayRange = new RangeFloat(0.01f, 0.1f);
    public RangeInt emitVolume = new RangeInt(50, 500);
    public UnityEvent onParticlesDied;
    public UnityEvent onBurstIteration;

    Coroutine mCoroutine;
    
    /// <summary>
    /// The setter calls Awake first so the target is resolved even if Awake has not run yet. It
    /// copies the start color, changes only its color and writes it back; the main module is a
    /// struct, so it is assigned through a local copy.
    /// </summary>
    Color Color {
        get { return this.targetParticleSystem.main.startColor.color; }
        set {
            Awake();
            var finalColor = this.targetParticleSystem.main.startColor;
            finalColor.color = value;
            var main = this.targetParticleSystem.main;
            main.startColor = finalColor;
        }
    }

    private void Awake() {
        if (this.targetParticleSystem == null) {
            this.targetParticleSystem = GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Only the routine referenced by mCoroutine is stopped; each loop pass replaces that reference
    /// with its own coroutine.
    /// </summary>
    public void Stop() {
        if (this.mCoroutine != null) {
            StopCoroutine(this.mCoroutine);
        }
    }

    void OnEnable() {
        if (this.burstOnEnable) {
            // Enabling with burstOnEnable uses the color overload, which is the only one that
            // loops when burstLoop is set.
            this.mCoroutine = StartCoroutine(this.BurstRoutine(Color.white));
        }
    }

    public void Emit(int particles) {
        this.targetParticleSystem.Emit(particles);
    }

    public void Burst() {
        this.mCoroutine = StartCoroutine(this.BurstRoutine(this.emitVolume.Random(), this.targetParticleSystem.main.startColor.color));
    }

    public void Burst(Color startColor, Color[] colors = null) {
        this.mCoroutine = StartCoroutine(this.BurstRoutine(this.emitVolume.Random(), startColor, colors));
    }

    public void Burst(float particleCountInPercent, Color startColor, Color[] colors = null) {
        this.mCoroutine = StartCoroutine(this.BurstRoutine(this.emitVolume.ValueFromPercent(particleCountInPercent), startColor, colors));
    }

    public void Burst(RangeInt particleCountRange, Color startColor, Color[] colors = null) {
        this.mCoroutine = StartCoroutine(this.BurstRoutine(particleCountRange.Random(), startColor, colors));    
    }

    /// <summary>
    /// Converts the percent into a count with emitVolume.ValueFromPercent, then runs the int
    /// routine to completion.
    /// </summary>
    public IEnumerator BurstRoutine(float particleCountInPercent, Color startColor, Color[] colors = null) {
        yield return this.BurstRoutine(this.emitVolume.ValueFromPercent(particleCountInPercent), startColor, colors);
    }

    public IEnumerator BurstRoutine(Color startColor, Color[] colors = null) {
        yield return this.BurstRoutine(this.emitVolume.Random(), startColor, colors);

        // Looping starts a new coroutine after the pause instead of iterating, and stores it in
        // mCoroutine so Stop reaches the current pass.
        if (this.burstLoop) {
            yield return new WaitForSeconds(this.burstLoopPause.Random());
            this.mCoroutine = StartCoroutine(this.BurstRoutine(startColor, colors));
        }
    }

    public IEnumerator BurstRoutine(int particles, Color startColor, Color[] colors = null) {
        // Example: with 103 particles and 5 sub-bursts, each of the first four emits 20, and the
        // last emits 103 - 80 = 23, so the total stays exact.
        var burst = this.burstCountRange.Random();

        var particlesPerBurst = particles / burst;

        var particlesEmitted = 0;

        var burstMinusOne = burst - 1;

        float maxWaitTime = 0;
        var main = targetParticleSystem.main;

        // With generateRandomColor, the passed start color is replaced for the first sub-burst.
        if (this.generateRandomColor) {
            startColor = CommonFunction.RandomStrongColor();
        }

        for (int i = 0; i < burst; i++) {
            main.startColor = startColor;
            if (i == burstMinusOne) {
                this.targetParticleSystem.Emit(particles - particlesEmitted);
            } else {
                this.targetParticleSystem.Emit(particlesPerBurst);
            }
            this.onBurstIteration.Invoke();
            particlesEmitted += particlesPerBurst;
            yield return new WaitForSeconds(this.delayRange.Random());

            // Later sub-bursts cycle through the supplied colors by index modulo their count, or
            // pick random strong colors when none are given. The color is applied at the top of
            // the next iteration, before its Emit.
            if (this.generateRandomColor && this.changeColorForEachBurst) {
                if (colors != null && colors.Length > 0) {
                    startColor = colors[i % colors.Length];
                } else {
                    startColor = CommonFunction.RandomStrongColor();
                }
            }
            // The lifetime is sampled after each sub-burst, so the final wait covers the longest
            // configured start lifetime.
            maxWaitTime = Mathf.Max(maxWaitTime, this.targetParticleSystem.main.startLifetime.constantMax);
        }
        // Waiting this long after the last sub-burst lets its particles expire before
        // onParticlesDied fires.
        yield return new WaitForSeconds(maxWaitTime);
        this.onParticlesDied.Invoke();
    }
}
