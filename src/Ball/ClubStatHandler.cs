using System;
using UnityEngine;

public enum ClubStatType
{
    Power,
    Accuracy,
    Guideline
}

/// <summary>
/// The stats of the club in use: one level per ClubStatType, and the configs of each level.
/// </summary>
public class ClubStatHandler : MonoBehaviour
{
    [Serializable]
    public class StatConfig
    {
        public float Amplitude;
        public AnimationCurve AnimationCurve = new AnimationCurve();
        public float Value;
    }

    // The level of each stat, zero based, in ClubStatType order.
    public int[] Levels = new int[3];

    public StatConfig[] PowerConfigs = { new StatConfig() };
    public StatConfig[] ParabolicPowerConfigs = { new StatConfig() };
    public StatConfig[] AccuracyConfigs = { new StatConfig() };

    public StatConfig PowerConfig
    {
        get { return PowerConfigs[IndexOf(ClubStatType.Power)]; }
    }

    // The power of the lofted shots (from sand), at the power level.
    public StatConfig ParabolicPowerConfig
    {
        get { return ParabolicPowerConfigs[IndexOf(ClubStatType.Power)]; }
    }

    public StatConfig AccuracyConfig
    {
        get { return AccuracyConfigs[IndexOf(ClubStatType.Accuracy)]; }
    }

    public int IndexOf(ClubStatType type)
    {
        return Levels[(int)type];
    }
}
