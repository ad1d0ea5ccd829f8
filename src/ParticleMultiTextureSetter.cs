/*
 * Builds one pooled particle system per texture and gives each renderer's material that texture.
 * It then repeatedly emits random amounts from randomly chosen systems every interval seconds.
 * mEmit records whether emission is wanted: StartEmit and StopEmit set it along with the
 * coroutine, and OnEnable restarts the routine when it is set. CreateParticleSystems must run
 * before emission, otherwise the routine has no systems to index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleMultiTextureSetter : MonoBehaviour {
    public PoolMaster particleSystemPoolMaster;
    public RangeInt particleEmitIterations = new RangeInt(2, 3);
    public RangeInt particleEmitRange = new RangeInt(5, 10);
    public float interval = 2;
    public List<Texture2D> textures = new List<Texture2D>();
    public bool createParticlesOnEnabled;

    /// <summary>
    /// Filled in texture order, so index i here matches textures[i] as long as every pooled object
    /// has a ParticleSystem.
    /// </summary>
    private List<ParticleSystem> particleSystems = new List<ParticleSystem>();
    private bool mEmit;
    private Coroutine mEmitCoroutine;


    private void Awake() {
    }

    private void OnEnable() {
        if (this.createParticlesOnEnabled) {
            CreateParticleSystems();
        }
        if (this.mEmit) {
            this.mEmitCoroutine = StartCoroutine(EmitRoutine());
        }
    }

    private void Start() {
        this.StartEmit();
    }

    public void CreateParticleSystems() {
        // Clearing drops the references only; objects popped earlier are not returned to the pool
        // here.
        this.particleSystems.Clear();
        for (int i = 0; i < this.textures.Count; i++) {
            var poolObj = this.particleSystemPoolMaster.Pop();
            poolObj.transform.localPosition = Vector3.zero;
            poolObj.transform.localScale = Vector3.one;
            var particleSystem = poolObj.GetComponent<ParticleSystem>();
            if (particleSystem != null) {
                this.particleSystems.Add(particleSystem);
                var renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
                // Accessing renderer.material gives that renderer its own material instance, so
                // each system keeps a separate texture.
                renderer.material.SetTexture("_MainTex", this.textures[i]);
            }
        }
    }

    public void StartEmit() {
        // A coroutine cannot start on an inactive object, so the call is ignored until the object
        // is active, and mEmit stays false.
        if (!this.gameObject.activeInHierarchy) {
            return;
        }
        if (!this.mEmit) {
            this.mEmitCoroutine = StartCoroutine(this.EmitRoutine());
            this.mEmit = true;
        }
    }

    public void StopEmit() {
        if (this.mEmit) {
            StopCoroutine(this.mEmitCoroutine);
            this.mEmit = false;
        }
    }

    public IEnumerator EmitRoutine() {
        for (int i = 0; i < this.particleEmitIterations.Random(); i++) {
            this.particleSystems[Random.Range(0, this.textures.Count)].Emit(this.particleEmitRange.Random());
        }
        yield return new WaitForSeconds(this.interval);
        // Each pass starts a new coroutine and updates mEmitCoroutine, so StopEmit stops the
        // current pass.
        this.mEmitCoroutine = StartCoroutine(this.EmitRoutine());
    }
}
