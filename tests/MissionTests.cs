/*
 * Checks the mission scene end to end. Each test calls Program.Open to store the level numbers and
 * build the scene. It then drives the gameplay handler through its public methods, key presses and
 * whole frames, and asserts on which objects are active, texts, time scale, PlayerPrefs and ammo.
 * Sound, vibration, ad and billing effects are checked by counting the console lines they write,
 * captured in one StringWriter per test instance. Time passes only through Engine.Run and
 * Engine.Frame at 0.02 s a frame, so every wait is a whole number of frames.
 */
using System;
using System.IO;
using System.Linq;
using Invector.CharacterController;
using Invector.ItemManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the mission scene, and the branches those jobs rest on. Each builds the scene
/// with the start's own method and drives the handler through its public methods, keys and frames;
/// sounds, vibration and ad requests are read from the lines the stand-ins write.
/// </summary>
public class MissionTests {
    /// <summary>
    /// Never cleared during a test, so counts add up across reopened scenes within one test.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// An unlocked value of 0 means "same as the level". Output is redirected before the scene is
    /// built, so the lines written while it starts are captured too.
    /// </summary>
    Gameplay_Script_Handler Open(int level, int unlocked = 0) {
        Console.SetOut(log);
        Program.Open(level, unlocked == 0 ? level : unlocked);
        return Gameplay_Script_Handler.gsh;
    }

    /// <summary>
    /// Counts lines containing the text anywhere, so "Sound: stop" also matches a stop line that
    /// names a clip.
    /// </summary>
    int Count(string text) => log.ToString().Split('\n').Count(line => line.Contains(text));
    /// <summary>
    /// Child n is level n, because BuildMission adds Level 0 to Level 10 in order.
    /// </summary>
    static GameObject Level(int n) => Gameplay_Script_Handler.gsh.totalLevels_Parent.transform.GetChild(n).gameObject;
    /// <summary>
    /// Null while the player or its equipPoint is inactive.
    /// </summary>
    static vShooterWeapon PlayerWeapon => Gameplay_Script_Handler.gsh.ShooterThirdPerson.GetComponentInChildren<vShooterWeapon>();
    static Text Counter => Gameplay_Script_Handler.gsh.EnemiesCounter.transform.GetChild(0).GetChild(0).GetComponent<Text>();
    /// <summary>
    /// A time scale below 0.001 counts as stopped.
    /// </summary>
    static bool Frozen => Time.timeScale < 0.001f;
    static int Unlocked => PlayerPrefs.GetInt(MyGameConstants.unlockedLevelPref, 1);

    [Fact]
    public void MissionStart_ShowsTheLevelsObjectiveAfterTwoSecondsOfLoading() {
        // Open has already run two frames, so the handler's Start is done.
        var h = Open(4);
        Assert.True(Level(4).activeSelf);
        Assert.False(Level(3).activeSelf);
        Assert.Equal(1, Count("Sound: play gpSound (loop)"));
        Assert.Equal(1, Count("Ads: logScreen User started playing : 4"));
        Assert.Equal(1, Count("Ads: hideBanner"));
        // 1.9 s is 95 frames, which stays under the two seconds of loading. The next 0.2 s, 10
        // frames, crosses it.
        Engine.Run(1.9f);
        Assert.True(h.loadingScreenObject.activeSelf);
        Assert.False(h.objective_dailoug.activeSelf);
        Engine.Run(0.2f);
        Assert.False(h.loadingScreenObject.activeSelf);
        Assert.True(h.objective_dailoug.activeSelf);
        Assert.Equal("Objective of level 4", h.objectives.text);
        Assert.Same(Level(4).GetComponent<LevelViewModel_Handler>(), h.returnCurrentLevelViewModel());
    }

    [Fact]
    public void PlayerSetup_ShooterLevelArmsThePlayer() {
        var h = Open(6);
        Assert.Equal(new Vector3(6, 0, 6), h.ShooterThirdPerson.transform.position);
        // A shooter level sets 250 health, against 200 on level 5 in the next test.
        Assert.Equal(250, h.ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth);
        Assert.False(h.ActionButtons.activeSelf);
        Assert.True(h.ShootButtons.activeSelf);
        Assert.True(h.ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled);
        Assert.True(h.ShooterThirdPerson.GetComponent<vItemManager>().enabled);
        // No weapon is cached right after the start. The test expects it only after two seconds.
        Assert.Null(h.Weapon);
        Engine.Run(2.1f);
        Assert.Same(PlayerWeapon, h.Weapon);
    }

    [Fact]
    public void PlayerSetup_OtherLevelsHideTheirButtons() {
        var h = Open(5);
        Assert.Equal(200, h.ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth);
        Assert.False(h.ShootButtons.activeSelf);
        Assert.False(h.ShootButtons.transform.GetChild(2).gameObject.activeSelf);
        Assert.True(h.ActionButtons.activeSelf);
        Assert.False(h.ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled);

        h = Open(1);
        Assert.Equal(new Vector3(1, 0, 1), h.ShooterThirdPerson.transform.position);
        Assert.False(h.Joystick.activeSelf);
        Assert.False(h.WalkButton.activeSelf);
        Assert.False(h.FreezeSprintButton.activeSelf);
    }

    [Fact]
    public void CutsceneLevel_ShowsTheObjectivesOnlyAfterTheCutscene() {
        var h = Open(1);
        // The helicopter is child 1 of level 1, as BuildMission placed it.
        GameObject heli = Level(1).transform.GetChild(1).gameObject;
        Engine.Run(2.1f);
        Assert.True(heli.activeSelf);
        Assert.False(h.objective_dailoug.activeSelf);
        // Five seconds matches the cutSceneLength that BuildMission gives level 1.
        Engine.Run(5);
        Assert.True(h.objective_dailoug.activeSelf);
        Assert.Equal("Objective of level 1", h.objectives.text);
        h.Ok_dailoug_pressed();
        Assert.False(heli.activeSelf);
    }

    [Fact]
    public void ObjectiveDismissed_ReleasesTheEnemiesAndHidesTheButtonsFor2Seconds() {
        var h = Open(3);
        Engine.Run(2.1f);
        h.Ok_dailoug_pressed();
        Assert.True(h.EnemiesLevelWise[3].activeSelf);
        Assert.False(h.EnemiesLevelWise[2].activeSelf);
        Assert.False(h.objective_dailoug.activeSelf);
        Assert.True(h.TutorialJoystick.activeSelf);
        Assert.False(h.gp_1.activeSelf);
        // 2.1 s is 105 frames, just past the two seconds the buttons stay hidden.
        Engine.Run(2.1f);
        Assert.True(h.gp_1.activeSelf);

        h = Open(2);
        Engine.Run(2.1f);
        h.Ok_dailoug_pressed();
        Assert.True(h.Tutorial.activeSelf);
        Assert.False(h.TutorialJoystick.activeSelf);
    }

    [Fact]
    public void Kills_CountThenCompleteAfterTheGenericCutsceneAtHalfSpeed() {
        var h = Open(3);
        h.Update_Target(2, 5);
        Assert.Equal("2 / 5", Counter.text);
        Assert.False(h.GenericCutscene.activeSelf);
        h.Update_Target(5, 5);
        Assert.True(h.GenericCutscene.activeSelf);
        // From here each frame adds 0.5 × 0.02 = 0.01 to Time.time. The 215 frames of Run(4.3)
        // move scaled time 2.15 s, and the 110 frames of Run(2.2) add 1.1 s more.
        Assert.Equal(0.5f, Time.timeScale);
        Engine.Run(4.3f);
        Assert.Equal(0.5f, Time.timeScale);
        Engine.Run(2.2f);
        Assert.True(h.level_complete.activeSelf);
    }

    [Fact]
    public void Kills_OnLevels4And5ShowTheSecondaryObjectiveAndLevel1IgnoresThem() {
        var h = Open(4);
        h.Update_Target(3, 3);
        Assert.True(h.BombCutSceneTrigger.activeSelf);
        Assert.Equal("Secondary objective of level 4", h.objectives.text);
        // Three seconds pass without level_complete, because these kills lead to the secondary
        // objective instead.
        Engine.Run(3);
        Assert.False(h.level_complete.activeSelf);

        h = Open(5);
        h.Update_Target(3, 3);
        Assert.True(h.SecretDocument.activeSelf);
        Assert.False(h.BombCutSceneTrigger.activeSelf);
        Assert.Equal("Secondary objective of level 5", h.objectives.text);

        h = Open(1);
        h.Update_Target(3, 3);
        // Level 1 leaves the counter text unset, so it stays null.
        Assert.Null(Counter.text);
        Engine.Run(3);
        Assert.False(h.level_complete.activeSelf);
    }

    [Fact]
    public void LevelComplete_UnlocksTheNextLevelThenFreezesTimeForOneAd() {
        var h = Open(2);
        h.PlayerNoPotion();
        Engine.Run(2.1f);
        Assert.True(h.level_complete.activeSelf);
        Assert.False(Level(2).activeSelf);
        // Completing level 2 while level 2 is the highest unlocked raises the unlocked level to 3.
        Assert.Equal(3, Unlocked);
        Assert.Equal(1, Count("Handheld: vibrate"));
        Assert.Equal(1, Count("Sound: play levelComplete"));
        // A fail request after completion is expected to show nothing.
        h.level_fail_dailoug();
        Assert.False(h.level_fail.activeSelf);
        Assert.False(Frozen);
        // 1.8 s is 90 frames, the wait before time freezes and one interstitial is asked for.
        Engine.Run(1.8f);
        Assert.True(Frozen);
        Assert.Equal(1, Count("showAd(2)"));
    }

    [Fact]
    public void LevelComplete_OfAnEarlierLevelUnlocksNothing() {
        // Unlocked 5 is above level 2, so completion must leave it at 5.
        var h = Open(2, 5);
        h.level_complete_test = true;
        Engine.Frame();
        Assert.True(h.level_complete.activeSelf);
        Assert.Equal(5, Unlocked);
    }

    [Fact]
    public void LevelFail_HappensOnceAndBlocksCompletion() {
        var h = Open(3);
        // The coroutine runs to its first yield here. The dialog is expected between 2.9 s and 3.1
        // s later.
        h.StartCoroutine(h.LevelFailDelayed());
        Engine.Run(2.9f);
        Assert.False(h.level_fail.activeSelf);
        Engine.Run(0.2f);
        Assert.True(h.level_fail.activeSelf);
        Assert.Equal(1, Count("Handheld: vibrate"));
        h.level_fail_dailoug();
        h.level_complete_dailoug();
        Assert.False(h.level_complete.activeSelf);
        Assert.Equal(3, Unlocked);
        Engine.Run(1.8f);
        Assert.True(Frozen);
        Assert.Equal(1, Count("Sound: play levelFail"));
        Assert.Equal(1, Count("showAd(2)"));
    }

    [Fact]
    public void Pause_BackKeyPausesAndResumeBringsPlayBack() {
        var h = Open(2);
        // The same key press and frame that the "back" command sends.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.True(h.pause_dailoug.activeSelf);
        Assert.Equal(1, Count("Sound: pause gpSound"));
        Assert.False(h.gp_1.activeSelf);
        Assert.False(Frozen);
        // 1.3 s is 65 frames, past the 1.2 s after which the ad freezes time.
        Engine.Run(1.3f);
        Assert.True(Frozen);
        Assert.Equal(1, Count("showAd(3)"));
        h.resume_game_play();
        Assert.False(h.pause_dailoug.activeSelf);
        Assert.True(h.gp_1.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Count("Sound: resume gpSound"));

        // A resume before the 1.2 seconds are up keeps time running and asks for no ad.
        h.pause_game_play();
        // 0.5 s is 25 frames, short of 1.2 s, so resuming here is expected to cancel the freeze
        // and the ad.
        Engine.Run(0.5f);
        h.resume_game_play();
        Engine.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Count("showAd(3)"));
    }

    [Fact]
    public void Leaving_RestartReloadsTheMissionAndNextAndHomeLoadTheMenu() {
        var h = Open(3);
        h.restart_game_play();
        // A frame is needed because a scene load happens only at the end of one.
        Engine.Frame();
        Assert.NotSame(h, Gameplay_Script_Handler.gsh);
        Assert.Equal(Program.missionScene, SceneManager.GetActiveScene().buildIndex);
        // Two, because the log holds the first start and the reload.
        Assert.Equal(2, Count("Sound: play gpSound (loop)"));
        Gameplay_Script_Handler.gsh.next_button_pressed();
        Engine.Frame();
        Assert.Equal("Yes", PlayerPrefs.GetString("Coming_From_GP", ""));
        // Exactly one stop line: leaving for the menu stops the result sound once.
        Assert.Equal(1, Count("Sound: stop"));
        Assert.Equal(Program.menuScene, SceneManager.GetActiveScene().buildIndex);

        // Reopening restores the mission scene after the menu load above.
        h = Open(3);
        h.home();
        Engine.Frame();
        Assert.Equal(Program.menuScene, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void Store_FreezesTimeWhileOpenAndClosingBringsPlayBack() {
        var h = Open(2);
        h.StoreOpened();
        Assert.True(h.StoreDialog.activeSelf);
        Assert.True(Frozen);
        h.CloseStore();
        Assert.False(h.StoreDialog.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(h.gp_1.activeSelf);
        Assert.Equal(1, Count("Sound: resume gpSound"));
    }

    [Fact]
    public void RewardedVideo_GrantsTheAmmoOnceAfterAReload() {
        var h = Open(3);
        // The weapon of the first scene. After the reload a new one replaces it, and this one
        // should keep 0 ammo.
        vShooterWeapon before = PlayerWeapon;
        h.restart_game_play();
        // 0.1 s is 5 frames, enough to carry out the load and send Start to the new scene.
        Engine.Run(0.1f);
        h = Gameplay_Script_Handler.gsh;
        h.StoreOpened();
        h.RewardedVideoShow();
        Assert.Equal(30, PlayerWeapon.ammo);
        Assert.Equal(0, before.ammo);
        Assert.False(h.StoreButton.activeSelf);
        Assert.False(h.InAppScreen.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AmmoPacks_AnswerUnpaidSoOnlyAPaidAnswerAddsAmmo() {
        var h = Open(2);
        h.StoreOpened();
        // Billing answers unpaid at once, so the store closes and nothing is added.
        h.OneFiftyButton();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Count("150 Ammos InApp Canceled"));
        Assert.Equal(0, PlayerWeapon.ammo);
        // SKUS[4] is "ammo_5000", so a paid answer adds 5000.
        h.PurchaseSuccessful(PELDERIXInAppPurchases.instance.SKUS[4].ID);
        Assert.Equal(5000, PlayerWeapon.ammo);
    }

    [Fact]
    public void RateDialog_NotNowShowsCompleteAndDislikeAsksForFeedback() {
        var h = Open(2);
        // Shown by hand, so the test does not depend on what else would open it.
        h.rate_us_dialoug.SetActive(true);
        h.not_now_rate();
        Assert.False(h.rate_us_dialoug.activeSelf);
        Assert.True(h.level_complete.activeSelf);
        h.DislikeButton();
        // One click sound for each of the two button presses.
        Assert.Equal(2, Count("Sound: play clickSound once"));
        Assert.Equal(1, Count("Ads: logScreen User Rated from Gameplay"));
        Assert.Equal(1, Count("Ads: sendFeedbackEmail"));
    }
}
