/*
 * Plays the pilot menu scene from boot with key presses and checks the screen text, the scene
 * reached, the saved pilot list and playerprefs.json. The boot tests cover the intro timing and
 * the default preferences. The pilot tests create, load and delete pilots through PilotDataList.
 * The options tests change volume, language, resolution, quality and control scheme, checking that
 * Save writes them and escape restores the saved values. SavePilots seeds the pilot file and Prefs
 * reads the preferences file, so each test can compare what the menu did with what ended up on
 * disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The pilot menu (scene 0), played with keys.</summary>
public class PilotMenuTests : GameTest
{
    /// <summary>
    /// Single throws unless exactly one AudioSource under the AudioManager is named Music, so a
    /// missing or doubled music source fails the test at once.
    /// </summary>
    static AudioSource Music => UnityEngine.Object.FindObjectOfType<AudioManager>().GetComponentsInChildren<AudioSource>().Single(a => a.name == "Music");

    /// <summary>
    /// Reads the file afresh on every call, so each use sees the latest save.
    /// </summary>
    JsonElement Prefs() => JsonDocument.Parse(File.ReadAllText(DataFile("playerprefs.json"))).RootElement;

    /// <summary>
    /// Each pilot's LastTimeLoaded is one day later than the one before, so the last name is the
    /// most recently loaded; each also gets an hour of play time that later checks add to.
    /// </summary>
    static void SavePilots(params string[] names)
    {
        var list = PilotDataList.Load();
        for (int i = 0; i < names.Length; i++)
            list.AddPilot(new PilotData { Name = names[i], AvatarID = 1, CreationTime = new DateAndTime(new DateTime(2020, 1, 1)), LastTimeLoaded = new DateAndTime(new DateTime(2020, 1, 1 + i)), PlayTime = 3600 });
        PilotDataList.Save(list);
    }

    [Fact]
    public void BootLoadsResourcesWritesPrefsAndGivesTheMenu()
    {
        Boot();
        // Two seconds in, the intro is still running and no menu is shown; by twenty seconds it
        // must be.
        Wait(2);
        Assert.DoesNotContain("New Pilot", Screen);
        Wait(18);
        Assert.NotNull(GameCore.StatsDictionary);
        Assert.NotNull(GameCore.ChoiceDictionary);
        Assert.True(GameCore.AvatarListDB.Avatars.Count >= 2);
        // With no earlier file, boot writes the defaults: music at 0.7, the keyboard-and-mouse
        // scheme, five keys in all.
        Assert.Equal(0.7f, Prefs().GetProperty("bgm-volume").GetSingle());
        Assert.Equal("KeyboardMouse", Prefs().GetProperty("controlscheme").GetString());
        Assert.Equal(5, Prefs().EnumerateObject().Count());
        Assert.Contains("> New Pilot\n  Load Pilot\n  Options\n  Exit\n", Screen);
        Assert.Contains("[enter]", Screen);
        Press("downArrow");
        Assert.Contains("> Load Pilot", Screen);
        Assert.True(Music.isPlaying);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ConfirmSkipsToTheQuickIntro()
    {
        Boot();
        Wait(3.5f);
        // Enter during the intro jumps to the short version, so the menu answers well before the
        // full intro would end.
        Press("enter");
        Wait(1.5f); // 5 s in: the full intro gives the menu at 16 s
        Press("downArrow");
        Assert.Contains("> Load Pilot", Screen);
    }

    [Fact]
    public void ThePromptBarSlidesInCanvasUnitsOnAScaledCanvas()
    {
        Boot();
        var bar = (RectTransform)UnityEngine.Object.FindObjectOfType<UIPromptPanel>().transform;
        bar.parent.localPosition = new Vector3(480, 270, 0); // an overlay canvas on a 960 x 540 screen
        bar.parent.localScale = new Vector3(0.5f, 0.5f, 1);
        Wait(1);
        Assert.Equal(-60, bar.anchoredPosition.y); // hidden: its own height below
        Wait(3); Press("enter"); Wait(1.5f);
        Press("enter"); Wait(0.5f); // New Pilot: the name step shows its prompts
        Assert.Contains("[escape]: Back to menu", Screen);
        // Shown means an anchored y of 0, measured in canvas units even though the canvas is
        // scaled to half.
        Assert.Equal(0, bar.anchoredPosition.y);
    }

    [Fact]
    public void CreatesPilotsAfterRefusingAnEmptyName()
    {
        BootToPilotMenu();
        Press("enter");
        Wait(0.5f);
        Type("Zed");
        Press("enter");
        Wait(0.3f);
        // Escape from the avatar step returns to the name step with the typed name kept; a second
        // escape leaves for the menu without creating a pilot.
        Press("escape");
        Assert.Contains("> [Zed]\n", Screen);
        Press("escape");
        Wait(0.5f);
        Assert.Contains("> New Pilot", Screen);
        Press("enter");
        Wait(0.5f);
        // Confirming an empty name keeps the name step open and writes no pilot file.
        Press("enter");
        Wait(0.5f);
        Assert.Contains("> []", Screen);
        Assert.False(File.Exists(DataFile("pilotdata.json")));
        Type("Ada");
        Press("enter");
        Wait(0.3f);
        // One step right in the avatar list selects Avatar_Wolf, which the saved pilot then stores
        // as avatar ID 2.
        Press("rightArrow");
        Assert.Contains("> [Avatar_Wolf]", Screen);
        Press("enter");
        Wait(1);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        Assert.Equal("Ada", GameCore.CurrentPilot.Name);
        Assert.Equal(2, Saved.AvatarID);

        var bob = CreatePilot("Bob");
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        // CreatePilot goes through the same menu; both pilots must be in the file, and the ID it
        // returns must match the stored one.
        Assert.Equal(new[] { "Ada", "Bob" }, PilotDataList.Load().List.Select(p => p.Name).OrderBy(n => n));
        Assert.Equal(bob.ID, PilotDataList.Load().List.Single(p => p.Name == "Bob").ID);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void LoadsAPilotAndUpdatesIt()
    {
        SavePilots("Ada", "Bob");
        BootToPilotMenu();
        Press("downArrow");
        Press("enter");
        Wait(0.5f);
        // The load list puts the most recently loaded pilot first, Bob from SavePilots, so one
        // step down reaches Ada.
        Assert.Contains("> Bob", Screen);
        Assert.Contains("[delete]: Delete pilot", Screen);
        Press("downArrow");
        Press("enter");
        Wait(1);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        Assert.Equal("Ada", GameCore.CurrentPilot.Name);
        var ada = PilotDataList.Load().List.Single(p => p.Name == "Ada");
        Assert.Equal(DateTime.UtcNow.Year, ada.LastTimeLoaded.year);
        // Ada started with 3600 s and loading her adds this session's seconds; only the loaded
        // pilot's date changes.
        Assert.InRange(ada.PlayTime, 3600, 3660); // this session adds to the earlier ones
        Assert.Equal(2020, PilotDataList.Load().List.Single(p => p.Name == "Bob").LastTimeLoaded.year);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DeletesAPilotOnlyOnYes()
    {
        SavePilots("Ada", "Bob");
        BootToPilotMenu();
        Press("downArrow");
        Press("enter");
        Wait(0.5f);
        Press("downArrow");
        Press("delete");
        Wait(0.5f);
        // Yes is selected by default in the delete prompt, so the right arrow moves to No before
        // confirming.
        Assert.Contains("Delete the pilot Ada? This cannot be undone.\n> Yes\n  No", Screen);
        Press("rightArrow");
        Press("enter");
        Wait(0.5f);
        Assert.Equal(2, PilotDataList.Load().List.Count);
        // Refusing leaves both pilots and puts the cursor back at the top of the list.
        Assert.Contains("> Bob", Screen);
        Press("downArrow");
        Press("delete");
        Wait(0.5f);
        Press("enter");
        Wait(0.5f);
        Assert.Contains("The pilot Ada has been deleted.\n> OK", Screen);
        Assert.Equal("Bob", Saved.Name);
        Press("enter");
        Wait(0.5f);
        Assert.DoesNotContain("Ada", Screen);
        Assert.Contains("> Bob", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>In the open options: moves to the dropdown showing that text, opens it, presses the keys in its list and confirms.</summary>
    static void Pick(string dropdown, params string[] keys)
    {
        MoveTo(dropdown);
        Press("enter");
        foreach (var key in keys) Press(key);
        Press("enter");
    }

    [Fact]
    public void OptionsApplySaveAndRevert()
    {
        BootToPilotMenu();
        ChooseInMenu("Options");
        // Each left press lowers the music volume by 0.1 from the 0.7 default and applies it to
        // the playing source at once.
        Press("leftArrow");
        Assert.Equal(0.6f, GameCore.BgmVolume, 3);
        Assert.Equal(0.6f, Music.volume, 3);
        Pick("Language: English", "downArrow");
        Assert.Contains("Nuevo Piloto", Screen);
        // Once the language changes, the labels are in Spanish, so Save is chosen as Guardar.
        ChooseInMenu("Guardar");
        Assert.Equal(0.6f, Prefs().GetProperty("bgm-volume").GetSingle(), 3);
        Assert.Equal("es", Prefs().GetProperty("locale").GetString());

        ChooseInMenu("Opciones");
        Press("leftArrow");
        Assert.Equal(0.5f, GameCore.BgmVolume, 3);
        // Escape leaves without saving and brings the volume back to the saved 0.6.
        Press("escape");
        Wait(0.5f);
        Assert.Equal(0.6f, GameCore.BgmVolume, 3);
        Assert.DoesNotContain("Guardar", Screen);
        Assert.Empty(EngineHost.Errors);

        Restart(); // the saved language is the language at the next start
        BootToPilotMenu();
        Assert.Contains("Nuevo Piloto", Screen);
    }

    [Fact]
    public void RevertRestoresAScreenSizeTheListLeavesOut()
    {
        // 1024 x 768 is not in the list, yet the dropdown opens on 1920 x 1080; escape must still
        // restore the size the screen had.
        UnityEngine.Screen.SetResolution(1024, 768, true); // below the listed minimum
        BootToPilotMenu();
        ChooseInMenu("Options");
        Pick("Resolution: 1920 x 1080", "downArrow");
        Assert.Equal(1600, UnityEngine.Screen.width);
        Press("escape");
        Wait(0.5f);
        Assert.Equal((1024, 768), (UnityEngine.Screen.width, UnityEngine.Screen.height));
    }

    [Fact]
    public void EachOtherOptionAppliesAtOnceAndIsSaved()
    {
        BootToPilotMenu();
        ChooseInMenu("Options");
        // The second row is the effects volume, and one right step raises it to 0.8.
        Press("downArrow"); Press("rightArrow");
        Assert.Equal(0.8f, GameCore.SfxVolume, 3);
        Pick("Quality: High", "upArrow");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Pick("Resolution: 1920 x 1080", "downArrow");
        Assert.Equal(1600, UnityEngine.Screen.width);
        // Two steps down in the input list select Gamepad, which becomes the active scheme.
        Pick("Input: KeyboardMouse", "downArrow", "downArrow");
        Assert.Equal("Gamepad", GameCore.ActiveControlScheme);
        ChooseInMenu("Save");
        var prefs = Prefs();
        Assert.Equal(0.8f, prefs.GetProperty("sfx-volume").GetSingle(), 3);
        Assert.Equal(1, prefs.GetProperty("quality").GetInt32());
        Assert.Equal("Gamepad", prefs.GetProperty("controlscheme").GetString());
        ChooseInMenu("Load Pilot");
        Assert.Contains("[buttonEast]: Cancel", Screen); // the prompts follow the scheme
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ExitFadesTheMusicAndQuits()
    {
        BootToPilotMenu();
        // Up from the first entry wraps to Exit.
        Press("upArrow");
        Press("enter");
        Wait(0.5f);
        Assert.False(EngineHost.QuitRequested);
        // Half a second after Exit the music has faded to silence, but the quit request comes only
        // later.
        Assert.Equal(0f, Music.volume, 3);
        Wait(0.5f);
        Assert.True(EngineHost.QuitRequested);
    }
}
