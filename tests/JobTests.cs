/*
 * Drives the game end to end through a Player that takes typed commands, checking what it prints,
 * the Options.ini and Maps files it writes, and static engine state such as Screen and Time. Run
 * feeds commands in order and keeps only the last reply, so each test chains its setup and asserts
 * on the final query. A test may call Play again, which replaces the player but keeps the folder,
 * so the new player sees the files the old one wrote.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job as a user drives it: typed commands to the player, in a fresh game folder
public class JobTests : IDisposable
{
    /// <summary>
    /// Defaults is the exact text a first launch writes, with lowercase booleans. Custom is what
    /// applySettings writes, with capitalized ones. Both are compared verbatim, so the spelling
    /// matters.
    /// </summary>
    const string Defaults = "30 9999 4 -5 10 false false true false false true";
    const string Custom = "60 2 3 -20 5 True True False True True False";
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty temporary
    /// folder.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    Player player;

    /// <summary>
    /// The delete is recursive, so it also removes the Maps folder and its files.
    /// </summary>
    public void Dispose() => Directory.Delete(folder, true);

    // Starts the player, with an Options.ini of these eleven values when given
    void Play(string options = null)
    {
        // The file has to exist before the Player is built, because a first launch with no file
        // writes Defaults instead. Split puts one value on each line.
        if (options != null) File.WriteAllLines(Path.Combine(folder, "Options.ini"), options.Split(' '));
        player = new Player(folder);
    }

    // What the last command printed
    string Run(params string[] commands) => commands.Aggregate("", (_, command) => player.Run(command));

    /// <summary>
    /// Options reads the file back into the same space-separated form as Defaults and Custom.
    /// </summary>
    string Options() => string.Join(" ", File.ReadAllLines(Path.Combine(folder, "Options.ini")));

    /// <summary>
    /// Physx refuses while the map has unsaved changes, so Release saves under the name map before
    /// switching to physics mode.
    /// </summary>
    void Release() => Run("key Escape", "SaveMenu", "saveMapName.text map", "SaveMap", "key Escape", "Physx");

    [Fact]
    public void FirstLaunchWritesDefaultsAndKeepsAnExistingFile()
    {
        // The first Play finds no file and writes Defaults; the second Play shows that an existing
        // file is kept as it is.
        Play();
        Assert.Equal(Defaults, Options());
        Play(Custom);
        Assert.Equal(Custom, Options());
    }

    [Fact]
    public void UpdateLogThatFailsToDownloadSaysNotFound()
    {
        Play();
        Assert.Equal("Update log not found.", Run("update.text"));
    }

    [Fact]
    public void MainMenuButtonsLoadTheirScenesAndQuitEnds()
    {
        Play();
        Assert.Equal("scene options_scene", Run("goOptions"));
        Assert.Equal("scene credits_scene", Run("goMainMenu", "goCredits"));
        Assert.Equal("scene game_scene", Run("goMainMenu", "goPlay"));
        // Quit is reached from the pause menu, and the test checks the static Engine.quit flag
        // rather than any output.
        Run("MainMenu", "Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void OptionsScreenShowsTheFileTheResolutionAndTheQuality()
    {
        Play(Custom);
        Run("goOptions");
        // Fourteen queries: the first eleven echo the file in its order, then the resolution, the
        // quality name and the fullscreen toggle.
        Assert.Equal(Custom + " 1280*720 High False", string.Join(" ", new[] {
            "fpsLimit.text", "blockLimit.text", "physicsQuality.value", "musicVolume.value", "sfxVolume.value", "showFPS.isOn", "showBlock.isOn",
            "showVig.isOn", "showBlur.isOn", "showAA.isOn", "showAO.isOn", "resolutionText.text", "qualityText.text", "fullscreenToggle.isOn" }.Select(member => Run(member))));
    }

    [Fact]
    public void OptionsTabsShowOneCanvasAtATime()
    {
        Play();
        Run("goOptions");
        foreach ((string tab, string canvas) in new[] { ("onVideo", "vid"), ("onSound", "sou"), ("onControls", "con"), ("onGen", "gen") })
        {
            Run(tab);
            // Where keeps the gen, vid, sou, con order, so the assertion fails if no canvas or
            // more than one canvas is enabled.
            Assert.Equal(new[] { canvas }, new[] { "gen", "vid", "sou", "con" }.Where(shown => Run(shown + ".enabled") == "True"));
        }
    }

    [Fact]
    public void OptionsSteppersStayInTheirListsFullscreenFlipsAndFpsLimitIsAtLeastTen()
    {
        Play();
        Run("goOptions");
        // Starting from 1280*720, repeated steps are expected to stop at the list's ends rather
        // than wrap. The same holds for quality, starting from High.
        Assert.Equal("1920*1080", Run(Enumerable.Repeat("incResolution", 5).Append("resolutionText.text").ToArray()));
        Assert.Equal("1024*768", Run(Enumerable.Repeat("decResolution", 8).Append("resolutionText.text").ToArray()));
        Assert.Equal("Ultra", Run(Enumerable.Repeat("incQuality", 4).Append("qualityText.text").ToArray()));
        Assert.Equal("Lowest", Run(Enumerable.Repeat("decQuality", 7).Append("qualityText.text").ToArray()));
        // minFPS raises 5 to 10 but leaves 25 unchanged.
        Assert.Equal("10", Run("fpsLimit.text 5", "minFPS", "fpsLimit.text"));
        Assert.Equal("25", Run("fpsLimit.text 25", "minFPS", "fpsLimit.text"));

        Run("toggleFullscreen", "applySettings");
        Assert.True(Screen.fullScreen);
        // After reopening options, the toggle reads True from the current screen state, so
        // applying again keeps fullscreen.
        Assert.Equal("True", Run("goMainMenu", "goOptions", "applySettings", "fullscreenToggle.isOn"));
        Assert.True(Screen.fullScreen);
        Run("toggleFullscreen", "applySettings");
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void ApplySetsResolutionAndQualityAndWritesAllElevenValues()
    {
        Play();
        // One step up from 1280*720 gives 1366*768, and one step down from High gives quality
        // level 2. The eleven fields are set to reproduce Custom.
        Run("goOptions", "incResolution", "decQuality", "fpsLimit.text 60", "blockLimit.text 2", "physicsQuality.value 3", "musicVolume.value -20",
            "sfxVolume.value 5", "showFPS.isOn true", "showBlock.isOn true", "showVig.isOn false", "showBlur.isOn true", "showAA.isOn true",
            "showAO.isOn false", "applySettings");
        Assert.Equal(Custom, Options());
        Assert.Equal((1366, 768, 2), (Screen.width, Screen.height, QualitySettings.GetQualityLevel()));
        Assert.Equal("scene menu_scene", Run("goMainMenu"));
    }

    [Fact]
    public void CreditsGoesBackToTheMainMenu()
    {
        Play();
        Assert.Equal("scene menu_scene", Run("goCredits", "goMainMenu"));
    }

    [Fact]
    public void GameStartSendsTheVolumesToTheMixerUnlessTheyAreUnreadable()
    {
        Play(Custom);
        // The mixer values come from the file's fourth and fifth fields.
        Assert.EndsWith("musicVol -20, sfxVol 5", Run("goPlay", "list"));
        Play(Custom.Replace("-20", "loud"));
        // Making only the music value unreadable also stops the sfx value from being sent, so no
        // Vol text appears at all.
        Assert.DoesNotContain("Vol", Run("goPlay", "list"));
    }

    [Fact]
    public void HudFollowsTheOptionsAndDrawsTheSelection()
    {
        Play();
        Assert.StartsWith("block at 27,307\nselected at 27,307\nbomb at", Run("goPlay", "gui"));
        Play(Custom);
        string gui = Run("goPlay", "gui");
        // Custom turns on both counters, and the 2 is its block limit.
        Assert.StartsWith("Number of blocks: 0 / 2\nFrames per second: ", gui);
        Assert.Contains("brick at 471,645\nselected at 471,645\nrock at", gui);
        string list = Run("list");
        // These flags follow Custom's last four booleans: False, True, True, False.
        Assert.Contains("VignetteAndChromaticAberration(off),CameraMotionBlur,Antialiasing,ScreenSpaceAmbientOcclusion(off)", list);
        Assert.Contains("fps cap 60", list);
    }

    [Fact]
    public void BuildingPlacesTheSelectionUpToTheBlockLimit()
    {
        Play(Custom);
        // Under Custom's limit of 2, the block at x=0 and the bomb at x=1 are placed, and the
        // click at x=2 is refused. Each piece lands two units ahead of the camera in z.
        string list = Run("goPlay", "scroll -1", "click", "key Tab", "camera 1 1 0", "click", "camera 2 1 0", "click", "list");
        Assert.Contains("block block (0, 1, 2) MeshRenderer,Collider,Rigidbody,FixedJoint,Fracture sand_material mass 10", list);
        Assert.Contains("bomb(Clone) Untagged (1, 1, 2) BombExplosion,Collider,Rigidbody,MeshRenderer sand_material", list);
        Assert.DoesNotContain("(2, 1, 2)", list);
        // Two scrolls up move the selection from sand to rock.
        Assert.Contains("rock at 529,645\nselected", Run("scroll 1", "scroll 1", "gui"));
    }

    [Fact]
    public void EscapePausesAndThePauseMenuResumesRestartsOrLeaves()
    {
        Play();
        // A click while paused places nothing; after Resume, the same click does.
        Run("goPlay", "key Escape", "click");
        Assert.Equal("True", Run("pausedCanvas.enabled"));
        Assert.DoesNotContain("(Clone)", Run("list"));
        Assert.Equal("False", Run("Resume", "pausedCanvas.enabled"));
        Assert.Contains("(Clone)", Run("click", "list"));
        Assert.Equal("scene game_scene", Run("key Escape", "Restart"));
        Assert.DoesNotContain("(Clone)", Run("list"));
        Assert.Equal("scene menu_scene", Run("key Escape", "MainMenu"));
        // Leaving from the pause menu must restore normal time.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SaveMapWritesTheNamedMapAndAnEmptyNameSavesNothing()
    {
        Play();
        // With an empty name, not even the Maps folder is created.
        Run("goPlay", "click", "key Escape", "SaveMenu", "SaveMap");
        Assert.False(Directory.Exists(Path.Combine(folder, "Maps")));
        Run("saveMapName.text castle", "SaveMap");
        // One placed block gives one line in the map file.
        Assert.Equal(new[] { "0 0 0 1 2" }, File.ReadAllLines(Path.Combine(folder, "Maps", "castle.map")));
    }

    [Fact]
    public void LoadMapReplacesTheBlocksWithTheChosenMapAndAMissingOneChangesNothing()
    {
        Play();
        // The castle map is saved holding the block at (0, 1, 2), and then a different block is
        // placed at (5, 1, 2) after the restart.
        Run("goPlay", "click", "key Escape", "SaveMenu", "saveMapName.text castle", "SaveMap", "key Escape", "Restart", "camera 5 1 0", "click");
        Assert.Equal("castle.map", Run("key Escape", "LoadMenu", "loadMapName.options"));
        string map = Path.Combine(folder, "Maps", "castle.map");
        File.Move(map, map + ".old");
        // While the file is moved away, LoadMap leaves the current block at (5, 1, 2) in place.
        Assert.Contains("(5, 1, 2)", Run("loadMapName.value 0", "LoadMap", "list"));
        File.Move(map + ".old", map);
        string list = Run("LoadMap", "list");
        Assert.Contains("block block (0, 1, 2)", list);
        Assert.DoesNotContain("(5, 1, 2)", list);
        // After Back, the dropdown reads as empty.
        Assert.Equal("", Run("key Escape", "LoadMenu", "Back", "loadMapName.options"));
    }

    [Fact]
    public void PhysicsModeWaitsForASaveThenReleasesTheBlocksAndHidesTheBars()
    {
        Play();
        // Unsaved changes block Physx, and the blocks stay kinematic until Release.
        Assert.Equal("Map changes need to be saved first", Run("goPlay", "click", "key Escape", "Physx", "pauseStatus.text"));
        Assert.Contains("kinematic", Run("list"));
        Release();
        Assert.DoesNotContain("kinematic", Run("list"));
        Assert.DoesNotContain("selected", Run("gui"));
    }

    [Fact]
    public void BlockBreaksIntoEqualPiecesOfItsMaterialOnlyAboveItsThreshold()
    {
        Play();
        // A hit of 8 leaves the block whole and 9 breaks it. The pieces share its mass of 10, at
        // 2.5 each.
        Assert.Contains("block block (0, 1, 2)", Run("goPlay", "click", "hit 0 1 2 8", "list"));
        string list = Run("hit 0 1 2 9", "list");
        Assert.DoesNotContain("block block", list);
        Assert.Equal(4, list.Split('\n').Count(line => line.StartsWith("piece ") && line.Contains("brick_material (Instance) mass 2.5 ")));
        // With the third value lowered from 4 to 1, even a hit of 20 leaves the block whole.
        Play(Defaults.Replace(" 4 ", " 1 "));
        Assert.Contains("block block (0, 1, 2)", Run("goPlay", "click", "hit 0 1 2 20", "list"));
    }

    [Fact]
    public void BombSpawnsOneExplosionAndRemovesItself()
    {
        Play();
        // Tab selects the bomb; touching it replaces it with exactly one explosion at its own
        // position.
        string list = Run("goPlay", "key Tab", "click", "touch 0 1 2", "list");
        Assert.DoesNotContain("bomb(Clone)", list);
        Assert.Single(list.Split('\n'), line => line.StartsWith("explosion(Clone) Untagged (0, 1, 2) ExplosionForce"));
    }

    [Fact]
    public void ExplosionBreaksBlocksInHalfItsRadiusAndPushesBodiesInIt()
    {
        Play();
        // Blocks go at x = 0, 4 and 10, and the bomb at (0, 1, 0). One frame after the touch, the
        // near block breaks, the one at 4 is pushed and the one at 10 keeps zero velocity.
        Run("goPlay", "click", "camera 4 1 0", "click", "camera 10 1 0", "click", "camera 0 1 -2", "key Tab", "click");
        Release();
        string list = Run("touch 0 1 0", "frames 1", "list");
        Assert.DoesNotContain("block block (0, 1, 2)", list);
        Assert.Equal(4, list.Split('\n').Count(line => line.StartsWith("piece ") && !line.EndsWith("velocity (0, 0, 0)")));
        Assert.Contains("block block (4, 1, 2) MeshRenderer,Collider,Rigidbody,FixedJoint,Fracture brick_material mass 10 velocity (0.92, 0.23, 0.46)", list);
        Assert.Contains("block block (10, 1, 2) MeshRenderer,Collider,Rigidbody,FixedJoint,Fracture brick_material mass 10 velocity (0, 0, 0)", list);

        Play();
        // Two clicks at the same spot still end with exactly one pieces object.
        Run("goPlay", "click", "camera 0 1 -2", "key Tab", "click", "click");
        Release();
        Assert.Single(Run("touch 0 1 0", "frames 1", "list").Split('\n'), line => line.StartsWith("pieces(Clone)"));

        Play(Defaults.Replace(" 4 ", " 1 "));
        Run("goPlay", "click", "camera 0 1 -2", "key Tab", "click");
        Release();
        // With the third value set to 1, the block is listed without FixedJoint and is pushed
        // whole instead of breaking.
        Assert.Contains("block block (0, 1, 2) MeshRenderer,Collider,Rigidbody,Fracture brick_material mass 10 velocity (0, 2.68, 5.37)", Run("touch 0 1 0", "frames 1", "list"));
    }
}
