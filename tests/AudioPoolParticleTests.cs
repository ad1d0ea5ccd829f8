/*
 * Exercises pooled audio, the music controller, pool objects and particle emitters by building
 * components with Make, stepping engine time through EngineHost and asserting on play state, pool
 * counts, emitted particles and colours. Prefab builds inactive templates for AudioPool and
 * PoolMaster, and Emitter pins every range to one value so the counts come out exact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioPoolParticleTests : WorldTest
{
    /// <summary>
    /// Length in samples is seconds times the 1000 Hz rate on one channel, so the clip lasts the
    /// given time: Clip(0.3f) holds 300 samples and plays 0.3 s at pitch 1.
    /// </summary>
    static AudioClip Clip(float seconds) { return AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false); }

    // An inactive object standing for a prefab asset: it never wakes, its copies do.
    static T Prefab<T>(Action<T> setup, params Type[] components) where T : Component
    {
        GameObject gameObject = new GameObject(typeof(T).Name, components);
        gameObject.SetActive(false);
        T component = gameObject.AddComponent<T>();
        // Setup runs after AddComponent so it can already read the sibling components passed in
        // components, as MakeAudioPool does with AudioSource.
        setup?.Invoke(component);
        return component;
    }

    static AudioPool MakeAudioPool(int preload = 0, AudioPoolObject playing = null)
    {
        AudioPoolObject prefab = Prefab<AudioPoolObject>(o => o.audioSource = o.GetComponent<AudioSource>(), typeof(AudioSource));
        // A given playing object is parented under the pool inside setup, so it is already a child
        // of the pool; the second A1 test counts it in CountAll.
        return Make<AudioPool>(p => { p.prefab = prefab; p.preloadingInstanceCount = preload; playing?.transform.SetParent(p.transform); });
    }

    static PoolMaster Pool(Action<PoolObject> setup, params Type[] components)
    {
        PoolObject template = Prefab(setup, components);
        return Make<PoolMaster>(p => p.instancingObject = template.gameObject);
    }

    static ParticleEmitterSetting Emitter(int volume, int bursts, bool randomColor = false)
    {
        return Make<ParticleEmitterSetting>(s =>
        {
            s.targetParticleSystem = s.GetComponent<ParticleSystem>();
            // MainModule is a struct that writes through to its ParticleSystem, so setting
            // startLifetime on the copy gives the system's particles a 0.5 s life.
            ParticleSystem.MainModule main = s.targetParticleSystem.main;
            main.startLifetime = 0.5f;
            // Equal ends pin volume, burst count and delay to a single value each, which the exact
            // counts asserted below rely on.
            s.emitVolume = new RangeInt(volume, volume);
            s.burstCountRange = new RangeInt(bursts, bursts);
            s.delayRange = new RangeFloat(0.1f, 0.1f);
            s.generateRandomColor = randomColor;
        }, typeof(ParticleSystem));
    }

    [Fact]
    public void A1_AudioPool_plays_a_clip_on_a_pooled_object_and_takes_it_back()
    {
        AudioPool pool = MakeAudioPool(1);
        pool.Play(Clip(1), 0.5f, 2f);
        // The clip's own Play lands in this pool too: with one preloaded object and two plays the
        // pool grows by one, and this source has volume 0.3 at pitch 1.
        Clip(1).Play(0.3f);
        Assert.Equal(0, pool.CountInactive);
        Assert.Equal(2, pool.ActiveObjects.Count);
        AudioSource fast = pool.ActiveObjects[0].audioSource, slow = pool.ActiveObjects[1].audioSource;
        Assert.True(fast.isPlaying && slow.isPlaying);
        Assert.Equal((0.5f, 2f, 0.3f, 1f), (fast.volume, fast.pitch, slow.volume, slow.pitch));

        // At pitch 2 the 1 s clip ends after 0.5 s, so by 0.7 s only the pitch-1 source plays; by
        // 1.2 s it has ended too and both objects are inactive.
        EngineHost.Run(0.7f);
        Assert.Equal(new[] { slow }, pool.ActiveObjects.Select(o => o.audioSource));
        Assert.False(fast.gameObject.activeSelf);
        EngineHost.Run(0.5f);
        Assert.Empty(pool.ActiveObjects);
        Assert.Equal(2, pool.CountInactive);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void A1_an_empty_pool_grows_past_its_playing_child_and_a_returned_object_gets_the_prefabs_settings_back()
    {
        AudioPoolObject playing = new GameObject("playing", typeof(AudioSource)).AddComponent<AudioPoolObject>();
        // With no preload the pool holds only the playing child, which neither pop hands out, so
        // both pops create objects and CountAll is 3; Pop(false) leaves its object inactive.
        AudioPool pool = MakeAudioPool(0, playing);
        AudioPoolObject music = pool.Pop(true), other = pool.Pop(false);
        Assert.NotSame(music, other);
        Assert.NotSame(playing, music);
        Assert.Equal((3, 0, false), (pool.CountAll, pool.CountInactive, other.gameObject.activeSelf));
        // With popWhenFinished off and looping, a 0.2 s clip is still playing after 0.5 s instead
        // of going back.
        music.popWhenFinished = false;
        music.audioSource.loop = true;
        music.Play(Clip(0.2f));
        EngineHost.Run(0.5f);
        Assert.True(music.audioSource.isPlaying);

        music.Pop();
        Assert.Equal((1, false), (pool.CountInactive, music.audioSource.isPlaying));
        // The next play reuses the returned object with its loop flag false again; the 0.2 s clip
        // ends within 0.5 s and the object goes back.
        pool.Play(Clip(0.2f));
        Assert.Same(music, pool.ActiveObjects.Last());
        Assert.False(music.audioSource.loop);
        EngineHost.Run(0.5f);
        Assert.False(music.gameObject.activeSelf);
        Assert.Equal(1, pool.CountInactive);
    }

    /// <summary>
    /// Preloads one pooled object and adds two tracks, a 10 s clip and an 8 s clip with start
    /// positions 2 s and 5 s.
    /// </summary>
    static InGameMusicController Music(float blendTime = 1f)
    {
        MakeAudioPool(1);
        return Make<InGameMusicController>(c =>
        {
            c.blendTime = blendTime;
            c.audioSettings.Add(new AudioSetting(Clip(10), 3f));
            c.audioSettings.Add(new AudioSetting(Clip(8), new List<float> { 2f, 5f }));
        });
    }

    /// <summary>
    /// For the spaced track the allowed starts are the multiples of 3 below its 10 s length, 0, 3,
    /// 6 and 9; otherwise the listed positions.
    /// </summary>
    static float[] StartPositions(AudioSetting setting)
    {
        return setting.usePositionDistance ? new[] { 0f, 3f, 6f, 9f } : setting.startPositions.ToArray();
    }

    [Fact]
    public void A2_InGameMusicController_starts_a_track_crossfades_to_another_and_stops()
    {
        InGameMusicController music = Music();
        // With no argument a track is picked from the settings, so the test finds its setting by
        // the clip; it must loop and start at one of its positions.
        music.StartPlay();
        AudioSource first = AudioPool.Instance.ActiveObjects.Single().audioSource;
        AudioSetting setting = music.audioSettings.Single(s => s.audioClip == first.clip);
        Assert.True(first.isPlaying && first.loop);
        Assert.Contains(first.time, StartPositions(setting));

        EngineHost.Run(1f);
        // With blendTime 1, halfway through the fade the two volumes sum to 1, and after 1.1 s the
        // old source is silent, stopped and back in the pool while the new one is at full volume.
        music.FadeChangeTrack();
        AudioSource second = AudioPool.Instance.ActiveObjects.Last().audioSource;
        Assert.True(second.isPlaying);
        EngineHost.Run(0.5f);
        Assert.InRange(first.volume, 0.1f, 0.9f);
        Assert.Equal(1f - first.volume, second.volume, 3);
        EngineHost.Run(0.6f);
        Assert.Equal((0f, false, false), (first.volume, first.isPlaying, first.gameObject.activeSelf));
        Assert.Equal(1f, second.volume);
        Assert.Equal(new[] { second }, AudioPool.Instance.ActiveObjects.Select(o => o.audioSource));
        // Passing false starts the new track at time 0 instead of at a start position.
        music.FadeChangeTrack(null, false);
        Assert.Equal(0f, AudioPool.Instance.ActiveObjects.Last().audioSource.time);

        music.StopPlaying();
        Assert.False(second.isPlaying);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void A2_a_given_track_starts_from_its_beginning_and_StopPlaying_mid_fade_returns_the_fading_track()
    {
        InGameMusicController music = Music();
        music.StartPlay(music.audioSettings[1]);
        AudioSource first = AudioPool.Instance.ActiveObjects.Single().audioSource;
        Assert.Contains(first.time, new[] { 2f, 5f });

        // The incoming source begins at time 0 with volume 0, the low end of the fade.
        music.FadeChangeTrack(music.audioSettings[0], false);
        AudioSource second = AudioPool.Instance.ActiveObjects.Last().audioSource;
        Assert.Equal((music.audioSettings[0].audioClip, 0f, 0f), (second.clip, second.time, second.volume));
        EngineHost.Run(0.5f);
        // Stopping halfway through the fade stops both sources and deactivates the outgoing one at
        // once; a second later one object is inactive in the pool.
        music.StopPlaying();
        Assert.False(first.isPlaying || second.isPlaying);
        Assert.False(first.gameObject.activeSelf);
        EngineHost.Run(1f);
        Assert.Equal(1, AudioPool.Instance.CountInactive);
    }

    [Fact]
    public void P1_PoolMaster_pops_a_PoolObject_that_goes_back_after_its_lifetime()
    {
        int ended = 0;
        // Lifetime 1 s and gravity after 0.5 s: gravity is off at pop, on by 0.6 s, and by 1.1 s
        // the lifetime event has fired once and the object is inactive; a second pop reuses it
        // with gravity off.
        PoolMaster pool = Pool(o =>
        {
            o.setLifetimeOnStart = true;
            o.lifetime = 1f;
            o.lifetimeEndEvent.AddListener(() => ended++);
            o.affectByGravityDelay = true;
            o.affectByGravityAfter = 0.5f;
        });
        PoolObject popped = pool.Pop();
        Assert.True(popped.gameObject.activeSelf);
        Assert.Same(pool.transform, popped.transform.parent);
        Assert.False(popped.AffectByGravity());
        EngineHost.Run(0.6f);
        Assert.True(popped.AffectByGravity());
        EngineHost.Run(0.5f);
        Assert.Equal((1, false), (ended, popped.gameObject.activeSelf));

        Assert.Same(popped, pool.Pop());
        Assert.False(popped.AffectByGravity());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void P1_a_PoolObject_goes_back_once_its_sound_has_played()
    {
        // The PoolObject's own AudioSource plays the clip; with a 0.3 s clip it is still active at
        // 0.2 s and back in the pool by 0.5 s.
        PoolMaster pool = Pool(o => o.audioSource = o.GetComponent<AudioSource>(), typeof(AudioSource));
        PoolObject popped = pool.Pop();
        popped.Play(Clip(0.3f));
        EngineHost.Run(0.2f);
        Assert.True(popped.gameObject.activeSelf);
        EngineHost.Run(0.3f);
        Assert.False(popped.gameObject.activeSelf);
        Assert.Same(popped, pool.Pop(false));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void P1_child_meshes_are_combined_into_the_objects_own_mesh(bool combineOnUpdate)
    {
        PoolMaster pool = Pool(o =>
        {
            o.groupToOneMesh = true;
            o.combineOnUpdate = combineOnUpdate;
            // Two children with one 3-vertex triangle each: the combined mesh has 6 vertices, and
            // the second triangle's indices are shifted by the first mesh's 3 vertices to 3, 4, 5.
            for (int i = 0; i < 2; i++)
            {
                GameObject child = new GameObject("part", typeof(MeshFilter), typeof(MeshRenderer));
                child.transform.SetParent(o.transform);
                child.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
            }
        }, typeof(MeshFilter), typeof(MeshRenderer));
        PoolObject popped = pool.Pop();
        EngineHost.Run(0.1f);
        Mesh combined = popped.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(6, combined.vertexCount);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, combined.triangles);
        // GetComponentsInChildren lists the object itself first, so only its own renderer, which
        // shows the combined mesh, stays enabled.
        Assert.Equal(new[] { true, false, false }, popped.GetComponentsInChildren<MeshRenderer>().Select(r => r.enabled));
        Assert.Same(popped.GetComponent<MeshRenderer>(), popped.MeshRendererCombined);
    }

    [Fact]
    public void P2_ParticleEmitterSetting_bursts_its_volume_over_iterations_then_reports_the_particles_died()
    {
        // 100 particles over 3 bursts give running totals 33, 66 and 100, the last burst taking
        // the remaining 34; with a random colour each iteration gets its own start colour.
        ParticleEmitterSetting setting = Emitter(100, 3, true);
        ParticleSystem system = setting.targetParticleSystem;
        List<(int, Color)> iterations = new List<(int, Color)>();
        int died = 0;
        setting.onBurstIteration.AddListener(() => iterations.Add((system.emittedCount, system.main.startColor.color)));
        setting.onParticlesDied.AddListener(() => died++);
        setting.Burst();
        // Three 0.1 s delays fit in 0.3 s while the 0.5 s particles still live; by 2 s all have
        // died and the event has fired once.
        EngineHost.Run(0.3f);
        Assert.Equal(new[] { 33, 66, 100 }, iterations.Select(i => i.Item1));
        Assert.Equal(3, iterations.Select(i => i.Item2).Distinct().Count());
        Assert.Equal(0, died);
        EngineHost.Run(1.7f);
        Assert.Equal((1, 0), (died, system.particleCount));
    }

    [Fact]
    public void P2_a_group_bursts_every_setting_with_its_colours_and_finishes_once_all_died()
    {
        ParticleEmitterSetting a = Emitter(10, 3, true), b = Emitter(10, 1);
        ParticleEmitterSettingsGroup group = Make<ParticleEmitterSettingsGroup>(g =>
        {
            g.particleEmitterSettingArray = new[] { a, b };
            g.changeColorAfterEveryBurst = true;
            // With one generated burst colour, a's first iteration colour differs and its next two
            // share one, while b, bursting 10 at once, keeps the group's red.
            g.maxGeneratedBurstColors = 1;
            g.startColor = Color.red;
        });
        List<Color> colours = new List<Color>();
        a.onBurstIteration.AddListener(() => colours.Add(a.targetParticleSystem.main.startColor.color));
        int finished = 0;
        group.onParticlesFinished.AddListener(() => finished++);
        group.Burst();
        // At 0.7 s both settings have emitted everything but the group has not finished; it
        // finishes once by 2 s, and a second burst finishes between 0.7 s and 0.9 s.
        EngineHost.Run(0.7f);
        Assert.Equal((10, 10, 0), (a.targetParticleSystem.emittedCount, b.targetParticleSystem.emittedCount, finished));
        EngineHost.Run(1.3f);
        Assert.Equal(1, finished);
        Assert.Equal(3, colours.Count);
        Assert.Equal(colours[1], colours[2]);
        Assert.NotEqual(colours[0], colours[1]);
        Assert.Equal(Color.red, b.targetParticleSystem.main.startColor.color);
        group.Burst();
        EngineHost.Run(0.7f);
        Assert.Equal(1, finished);
        EngineHost.Run(0.2f);
        Assert.Equal(2, finished);
    }

    [Fact]
    public void P3_ParticleListEmitterSetting_bursts_over_each_of_its_systems()
    {
        ParticleSystem[] systems = Enumerable.Range(0, 3).Select(i => new GameObject("system", typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
        ParticleListEmitterSetting setting = Make<ParticleListEmitterSetting>(s =>
        {
            s.targetParticleSystems = systems;
            s.emitVolume = new RangeInt(40, 40);
            s.burstCountRange = new RangeInt(2, 2);
        });
        int died = 0;
        setting.onParticlesDied.AddListener(() => died++);
        // Four bursts, three at the 40-particle volume and one at an explicit 10, give each system
        // 40 × 3 + 10 = 130, and the died event fires once per system per burst, 4 × 3 = 12.
        setting.Burst();
        setting.Burst(0.5f);
        setting.StartCoroutine(setting.BurstRoutine(1f));
        setting.Burst(new RangeInt(10, 10));
        EngineHost.Run(6f);
        Assert.Equal(new[] { 130, 130, 130 }, systems.Select(s => s.emittedCount));
        Assert.Equal(12, died);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void P4_ParticleColorChanger_gives_its_system_a_new_colour_each_interval()
    {
        // A fixed 0.5 s interval: the colour set at start is not white, is unchanged at 0.3 s and
        // has changed by 0.6 s.
        ParticleColorChanger changer = Make<ParticleColorChanger>(c => c.changeColorTimeIntervalRange = new RangeFloat(0.5f, 0.5f), typeof(ParticleSystem));
        ParticleSystem system = changer.GetComponent<ParticleSystem>();
        Color first = system.main.startColor.color;
        Assert.NotEqual(Color.white, first);
        EngineHost.Run(0.3f);
        Assert.Equal(first, system.main.startColor.color);
        EngineHost.Run(0.3f);
        Assert.NotEqual(first, system.main.startColor.color);
    }

    [Fact]
    public void P5_ParticleMultiTextureSetter_pops_a_system_per_texture_and_emits_in_a_loop()
    {
        // The setter pops one system per texture from this pool and sets that texture as _MainTex
        // of its material, in texture order.
        PoolMaster pool = Pool(null, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        Texture2D[] textures = { new Texture2D(2, 2), new Texture2D(4, 4) };
        ParticleMultiTextureSetter setter = Make<ParticleMultiTextureSetter>(s =>
        {
            s.particleSystemPoolMaster = pool;
            s.textures.AddRange(textures);
            s.createParticlesOnEnabled = true;
            s.interval = 1f;
            s.particleEmitIterations = new RangeInt(2, 2);
            s.particleEmitRange = new RangeInt(5, 5);
        });
        ParticleSystem[] systems = pool.GetComponentsInChildren<ParticleSystem>();
        Assert.Equal<Texture>(textures, systems.Select(s => s.GetComponent<ParticleSystemRenderer>().material.GetTexture("_MainTex")));
        Func<int> emitted = () => systems.Sum(s => s.emittedCount);
        // Emitting on enable gives 2 systems × 5 particles = 10 in the first frame; one 1 s
        // interval later the total is 20, and after StopEmit it stays 20.
        EngineHost.Frame(0.1f);
        Assert.Equal(10, emitted());
        EngineHost.Run(1.05f);
        Assert.Equal(20, emitted());
        setter.StopEmit();
        EngineHost.Run(2f);
        Assert.Equal(20, emitted());
        Assert.Empty(EngineHost.Errors);
    }
}
