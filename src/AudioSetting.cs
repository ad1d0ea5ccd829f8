/*
 * Holds one music clip and the rule for where its playback should begin. The rule is either an
 * even grid of offsets spaced positionDistance seconds apart, or an explicit list of start times.
 * Each constructor picks one mode by setting usePositionDistance. GetRandomStartPosition returns
 * one offset in seconds under that rule.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioSetting
{
    public AudioClip audioClip;
    public bool usePositionDistance = true;
    public bool randomStart;
    public float positionDistance;

    public List<float> startPositions = new List<float>();

    public AudioSetting(AudioClip audioClip, float positionDistance)
    {
        this.audioClip = audioClip;
        this.usePositionDistance = true;
        this.positionDistance = positionDistance;
    }

    public AudioSetting(AudioClip audioClip, List<float> startPositions)
    {
        this.audioClip = audioClip;
        this.usePositionDistance = false;
        this.startPositions = startPositions;
    }

    public float GetRandomStartPosition()
    {
        if (usePositionDistance && positionDistance > 0)
        {
            // Grid example: a 95 s clip with positionDistance 30 gives CeilToInt(3.17) = 4 slots,
            // and the int Random.Range excludes its upper bound, so the result is 0, 30, 60 or 90
            // s.
            var possiblePositions = Mathf.CeilToInt(audioClip.length / positionDistance);
            return positionDistance * UnityEngine.Random.Range(0, possiblePositions);
        }

        // Also reached when grid mode is on but positionDistance is zero or negative; an empty
        // list then falls through to a start at 0.
        if (startPositions.Count > 0)
        {
            return startPositions[UnityEngine.Random.Range(0, startPositions.Count)];
        }

        return 0f;
    }
}
