using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a new level from the example's host, and ticks it like the engine.</summary>
public abstract class World
{
    protected World() => Host.BuildLevel();

    protected static HumanBehaviour Human(float x, params (string key, object value)[] levelData) =>
        Host.SpawnHuman(x, levelData.ToDictionary(d => d.key, d => d.value));

    protected static TankBehaviour Tank(float x) => Host.SpawnTank(x);

    /// <summary>Ticks frames, delivering before each what the viewers see of their targets.</summary>
    protected static void Run(float seconds, params (CharacterBehaviour viewer, CharacterBehaviour target)[] sights)
    {
        for (int frame = 0; frame < Math.Round(seconds / 0.05f); frame++)
        {
            foreach (var (viewer, target) in sights) Host.DeliverVision(viewer, target);
            Engine.Tick(0.05f);
        }
    }

    protected static Parameters Hit(DamageType type, Component attacker) =>
        new Parameters { ["DamageType"] = type, ["Attacker"] = attacker.transform };

    protected static bool FacesLeft(Component character) => character.transform.right.x < 0;
}
