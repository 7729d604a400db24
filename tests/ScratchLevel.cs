using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Xunit.Abstractions;

public class ScratchLevel : GameTest
{
    readonly ITestOutputHelper o;
    public ScratchLevel(ITestOutputHelper o) { this.o = o; }

    void Dump(string tag)
    {
        var lm = UnityEngine.Object.FindObjectOfType<LevelManager>();
        var p = UnityEngine.Object.FindObjectOfType<PlayerInputHandler>();
        var sp = p?.GetComponentInChildren<SpecialAction>();
        var sh = p?.GetComponentInChildren<AircraftShield>();
        o.WriteLine($"--- {tag} t={Time.time:0.00} state={lm?.StageState} view={GameCore.CurrentFlightMode} enemies={GameCore.InstancedEnemies.Count} score={GameCore.CurrentRunData.StageScore:0} gauge={GameCore.CurrentRunData.MultiplierGauge:0.0} special={sp?.SpecialCharge:0.00} shield={sh?.transform.localScale} proj={UnityEngine.Object.FindObjectsOfType<Projectile>().Count(x => x.gameObject.activeInHierarchy)}");
        foreach (var a in GameCore.InstancedAircrafts) { var b = a.GetComponentInChildren<AircraftBody>(); o.WriteLine($"  {a.name} body={b?.transform.position} hp={a.GetComponent<Health>()?.CurrentHealth}"); }
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TriggerableObject>()) o.WriteLine($"  trig {t.name} {t.transform.position}");
    }

    [Fact]
    public void Explore()
    {
        StartArcadeRun();
        while (UnityEngine.Object.FindObjectOfType<LevelManager>().StageState != GameCore.StageStates.GameRunning) Wait(0.1f);
        var ph = UnityEngine.Object.FindObjectOfType<PlayerInputHandler>().GetComponent<Health>();
        ph.HealthAltered += v => o.WriteLine($"player health {v} at {Time.time:0.000}");
        Dump("start");
        Press("t"); Wait(0.5f); Dump("autofire"); Press("t");
        Keyboard.current.Hold("x"); Wait(1f); Dump("secondary"); Keyboard.current.Release("x");
        Press("c"); Wait(0.3f); Dump("shield");
        Keyboard.current.Hold("rightArrow"); Wait(0.3f); Keyboard.current.Release("rightArrow"); Dump("moved");
        Keyboard.current.Hold("leftArrow"); Wait(0.3f); Keyboard.current.Release("leftArrow"); Dump("moved");
        for (int i = 0; i < 12; i++) { Wait(0.5f); Dump("w" + i); }
        Press("v"); Wait(0.2f); Dump("special");
        Wait(1f); Dump("after");
        o.WriteLine(string.Join("\n", EngineHost.Errors));
    }
}
