/*
 * Loads the Screenshooter scene and expects one PNG preview per aircraft part, named after the
 * part asset, in Images/Previews, with nothing else in that folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The part-preview tool, its own scene loaded by name.</summary>
public class ScreenshooterTests : GameTest
{
    [Fact]
    public void WritesOnePngPerPartNamedByItsAsset()
    {
        var log = new StringWriter();
        var stderr = Console.Error;
        // The scene reports completion on standard error, so that stream is captured here and
        // polled for up to 30 s; finally puts the old writer back even if a wait fails.
        Console.SetError(log);
        try
        {
            EngineHost.LoadScene("Screenshooter");
            for (int i = 0; i < 60 && !log.ToString().Contains("Done!"); i++) Wait(0.5f);
        }
        finally { Console.SetError(stderr); }

        Assert.Contains("Done!", log.ToString());
        Assert.Empty(EngineHost.Errors);
        var names = GameCore.AircraftPartsDB.PartList.Select(p => p.name + ".png").OrderBy(n => n);
        Assert.Contains("MilitaryBody1.png", names);
        Assert.Equal(names, Directory.GetFiles(Path.Combine(Application.dataPath, "Images", "Previews")).Select(Path.GetFileName).OrderBy(n => n));
    }
}
