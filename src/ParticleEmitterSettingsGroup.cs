/*
 * Bursts several ParticleEmitterSetting components together with shared or random start colors,
 * and optionally with one shared list of random per-burst colors. It then counts their
 * onParticlesDied events and fires onParticlesFinished once every emitter has reported. Each Burst
 * resets the count and replaces each emitter's onParticlesDied listeners with this group's
 * counter.
 */
using UnityEngine;
using UnityEngine.Events;

public class ParticleEmitterSettingsGroup : MonoBehaviour {
    public ParticleEmitterSetting[] particleEmitterSettingArray;
    public Color startColor = Color.white;
    public bool randomStartColor;

    public bool changeColorAfterEveryBurst;
    
    public int maxGeneratedBurstColors = 5;

    public UnityEvent onParticlesFinished;

    private int finishedParticleSystems;

    void OnEnable() {
        this.finishedParticleSystems = 0;
    }

    public void Burst() {
        this.finishedParticleSystems = 0;
        Color[] colors = null;
        // One palette is shared by all emitters, so their sub-bursts cycle through the same colors
        // in the same order when an emitter has generateRandomColor and changeColorForEachBurst
        // set.
        if (this.changeColorAfterEveryBurst) {
            colors = new Color[this.maxGeneratedBurstColors];
            for (int i = 0; i < this.maxGeneratedBurstColors; i++) {
                colors[i] = CommonFunction.RandomStrongColor();
            }
        }
        for (int i = 0; i < this.particleEmitterSettingArray.Length; i++) {
            var color = this.randomStartColor ? CommonFunction.RandomStrongColor() : this.startColor;
            this.particleEmitterSettingArray[i].Burst(color, colors);
        }
        // Listeners are attached after the bursts start. This is fine because each emitter's
        // routine reaches a wait before it invokes onParticlesDied.
        for (int i = 0; i < this.particleEmitterSettingArray.Length; i++) {
            this.particleEmitterSettingArray[i].onParticlesDied.RemoveAllListeners();
            this.particleEmitterSettingArray[i].onParticlesDied.AddListener(RegisterFinishedParticleSystem);
        }
    }

    public void RegisterFinishedParticleSystem() {
        this.finishedParticleSystems++;
        // Because the check is >=, events arriving after the threshold, such as those from looping
        // emitters, fire onParticlesFinished again.
        if (this.finishedParticleSystems >= this.particleEmitterSettingArray.Length) {
            this.onParticlesFinished.Invoke();
        }
    }
}
