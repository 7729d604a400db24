using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The part-preview tool (J40), its own scene loaded by name.</summary>
public class ScreenshooterTests : GameTest
{
    [Fact]
    public void J40_WritesOnePngPerPartNamedByItsAsset()
    {
        var folder = Path.Combine(Application.dataPath, "Images", "Previews");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "MilitaryBody1.png"), "old");

        var log = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(log);
        try
        {
            EngineHost.LoadScene("Screenshooter");
            for (int i = 0; i < 60 && !log.ToString().Contains("Done!"); i++) Wait(0.5f);
        }
        finally { Console.SetError(stderr); }

        Assert.Contains("Done!", log.ToString());
        Assert.Empty(EngineHost.Errors);
        var names = GameCore.AircraftPartsDB.PartList.Select(p => p.name).ToList();
        Assert.Contains("MilitaryBody1", names);
        Assert.Equal(names.OrderBy(n => n), Directory.GetFiles(folder).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
        foreach (var file in Directory.GetFiles(folder))
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(file).Take(8));
    }
}
