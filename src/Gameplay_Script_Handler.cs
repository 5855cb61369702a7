/*
 * Runs one gameplay scene: on wake it collects the level objects under one parent and turns on the
 * one whose child index equals the saved current level. After a two-second loading screen it shows
 * that level's objective or starts its cutscene. Start then places the player and picks health,
 * HUD and controls by level number, and dismissing the objective turns on that level's enemies.
 * Kill counts, pause, store, ad rewards and purchase callbacks all drive Time.timeScale and one
 * shared complete-or-fail flag, so only the first of level complete or level fail shows its
 * dialog, then slows time and requests an ad.
 */
using Invector.CharacterController;
using Invector.ItemManager;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Gameplay_Script_Handler : MonoBehaviour,IGSSInAppPurchases {
    // Objectives

    [Header("### Objective Screen ###")]
    public GameObject objective_dailoug;
    public Text objectives;
    public bool showingPrimaryObjectives;

    // Ui Buttons
    [Header("### Assign Gameplay Button ###")]
    public GameObject gp_1;
    public GameObject gp_2;
    public GameObject gp_3;

    /// <summary>
    /// Turned on by Update_Target on levels 4 and 10 once the kill count reaches the total.
    /// </summary>
    public GameObject BombCutSceneTrigger;

    [Header("### Loading Screen ###")]
    public GameObject loadingScreenObject;
    [Header("### Level Paused Dialoug ###")]
    public GameObject pause_dailoug;
    /// <summary>
    /// Holds the running pause coroutine so resume_game_play can stop it before it slows time and
    /// requests the pause ad.
    /// </summary>
    IEnumerator pauseTimer;
    [Header("### Level Failed Dialoug ###")]
    public GameObject level_fail;
    [Header("### Level Complete Dialoug ###")]
    public GameObject level_complete;

    /// <summary>
    /// Revealed by Update_Target on level 5 once the kill count reaches the total.
    /// </summary>
    public GameObject SecretDocument;
    
    // Level Auto Initialize Variables

    [Header("-- No need to assign levels here automatically assigned on runtime --")]
    [Header("### Total Levels in Scene ###")]
    [SerializeField]
    private GameObject[] totalLevels;
    /// <summary>
    /// Each direct child is one level, and Awake copies them into totalLevels in child order. A
    /// level number is used as the index directly, so level 3 is the fourth child.
    /// </summary>
    public GameObject totalLevels_Parent;
    // Enemies active levelwise

    public GameObject[] EnemiesLevelWise;

    /// <summary>
    /// Used only by Delayed_LevelComplete on levels 3, 6 and 8, after its first child is moved to
    /// the player's pose.
    /// </summary>
    public GameObject GenericCutscene;
    [Header("### Other Gameplay Variables ###")]
    // Variables 
    public bool level_complete_or_fail_event;
    /// <summary>
    /// Set by showAds so the end-of-level ad is requested at most once per scene load.
    /// </summary>
    public bool displayAdsOnce;
    /// <summary>
    /// Inspector test switches: LateUpdate clears each one before opening its dialog, so setting
    /// one fires a single complete or fail.
    /// </summary>
    public bool level_complete_test;
    public bool level_fail_test;
    public GameObject rate_us_dialoug;
    public int selectedLevel_Prefs;
    public int unlockedLevel_Prefs;

    /// <summary>
    /// Set in Awake; Update_Target reads selectedLevel_Prefs through it.
    /// </summary>
    public static Gameplay_Script_Handler gsh;
    public GameObject CF2Canvas;
    public GameObject ShooterThirdPerson;
    public GameObject ThirdPersonCamera;
    public GameObject AimCanvas;
    public GameObject CrossHAirCanvas;
    public GameObject ThirdPersonUI;

    public GameObject ShootButtons;
    public GameObject ActionButtons;

    public GameObject JumpButton;
    public GameObject Joystick;
    public GameObject WalkButton;
    public GameObject SprintRFPS;

    public GameObject EnemiesCounter;
    public GameObject Map;
    public GameObject Gun;

    public GameObject StoreDialog;

    public GameObject FreezeSprintButton;
    public bool SprintLockedChecker = false;

    public bool IsFreezed = false;

    public bool IsWalk = false;

    public bool IsSprintRFPs = false;
    
    /// <summary>
    /// Stays unset until ReferencingCurrentWeapon finishes, two scaled seconds after Start, and
    /// only on levels that start that coroutine.
    /// </summary>
    public vShooterWeapon Weapon;
    public GameObject Tutorial;
    public GameObject TutorialJoystick;

    public GameObject InAppScreen;
    public GameObject StoreButton;
    

    /// <summary>
    /// Runs before Start, so totalLevels and selectedLevel_Prefs are ready for Start and
    /// loadScreenDisplay. Only the chosen level object is activated; the others keep their scene
    /// state.
    /// </summary>
    private void Awake() {
        gsh = this;

        // Waiting Handler    
        PlayerPrefs.SetInt("Coming_From_OtherScene",1);

        // Sized from the live child count, so adding or removing level children needs no inspector
        // change.
        totalLevels = new GameObject[totalLevels_Parent.transform.childCount];

        for(int i =0; i < totalLevels_Parent.transform.childCount;i++) {
            totalLevels[i] = totalLevels_Parent.transform.GetChild(i).gameObject;
        }

        // Calling Sound Player



        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.playMusic_Sound(SoundManager_Script._instance.gpSound);
            SoundManager_Script._instance.gameObject.GetComponent<AudioListener>().enabled = true;
        }


        // Assigning levels from referencing Game handler
        selectedLevel_Prefs = PlayerPrefs.GetInt(MyGameConstants.currentLevelPref, 1);

        
        Debug.Log("Hide Banner and Log Screen Event Call Sent");
        ConsoliPELDERIXUtills.logScreen("User started playing : " + selectedLevel_Prefs);
        ConsoliPELDERIXUtills.hideBanner();


        unlockedLevel_Prefs = PlayerPrefs.GetInt(MyGameConstants.unlockedLevelPref, 1);

        // Time Scaler
        Time.timeScale = 1;


        PlayerPrefs.SetInt("ChartBoastPart", 1);


        // A level number above the child count skips activation, leaving every level object as the
        // scene has it.
        if (selectedLevel_Prefs <= totalLevels.Length) {
            loadNextLevel(selectedLevel_Prefs);
        }

        // The loading coroutine, not Awake, decides between the objective dialog and the level's
        // cutscene.
        StartCoroutine(loadScreenDisplay());
    }

    private void OnEnable() {
        // Paired with the unsubscribe in OnDisable so a disabled or destroyed handler no longer
        // receives rewarded-video events.
        ConsoliAds.onRewardedVideoAdShownEvent += GiveReward;
    }

    private void OnDisable() {
        ConsoliAds.onRewardedVideoAdShownEvent -= GiveReward;
    }
    /// <summary>
    /// Each level branch places the player at child 0 of its level object and sets health and
    /// controls. Levels 3, 4, 6, 8 and 10 get the shooting setup: joystick on, action buttons off,
    /// TargetScript and vItemManager enabled, and a delayed weapon lookup. Levels 2, 5, 7 and 9
    /// hide the joystick and shoot buttons. Level 1 only hides the joystick, freeze-sprint and walk
    /// buttons and skips ButtonActivations.
    /// </summary>
    private void Start() {

        if(selectedLevel_Prefs == 1)
        {
            // The spawn point is the first child of the level object, and its rotation is copied
            // along with its position.
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            Joystick.SetActive(false);
            FreezeSprintButton.SetActive(false);
            WalkButton.SetActive(false);
        }

        if(selectedLevel_Prefs == 2)
        {
            // maxHealth by level: 2 is 400, 3 is 350, 6 is 250, 4, 7, 9 and 10 are 300, and 5 and
            // 8 are 200.
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 400;
            ButtonActivations();
            Joystick.SetActive(false);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ShootButtons.SetActive(false);
            ShootButtons.transform.GetChild(2).gameObject.SetActive(false);
        }

        else if (selectedLevel_Prefs == 3)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 350;
            // The coroutine waits two scaled seconds before it fills Gun and Weapon, so neither is
            // set while this branch finishes.
            StartCoroutine(ReferencingCurrentWeapon());
            ButtonActivations();
            Joystick.SetActive(true);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ActionButtons.SetActive(false);
            Debug.Log("Here Too");
            ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled = true;
            ShooterThirdPerson.GetComponent<vItemManager>().enabled = true;
        }

        else if (selectedLevel_Prefs == 4)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 300;
            StartCoroutine(ReferencingCurrentWeapon());
            ButtonActivations();
            Joystick.SetActive(true);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ActionButtons.SetActive(false);
            Debug.Log("Here Too");
            ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled = true;
            ShooterThirdPerson.GetComponent<vItemManager>().enabled = true;
        }

        else if (selectedLevel_Prefs == 5)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 200;
            ButtonActivations();
            Joystick.SetActive(false);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ShootButtons.SetActive(false);
            ShootButtons.transform.GetChild(2).gameObject.SetActive(false);
        }

        else if (selectedLevel_Prefs == 6)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 250;
            StartCoroutine(ReferencingCurrentWeapon());
            ButtonActivations();
            Joystick.SetActive(true);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ActionButtons.SetActive(false);
            Debug.Log("Here Too");
            ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled = true;
            ShooterThirdPerson.GetComponent<vItemManager>().enabled = true;
        }

        else if (selectedLevel_Prefs == 7)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 300;
            ButtonActivations();
            Joystick.SetActive(false);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ShootButtons.SetActive(false);
            ShootButtons.transform.GetChild(2).gameObject.SetActive(false);
        }
        else if (selectedLevel_Prefs == 8)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 200;
            StartCoroutine(ReferencingCurrentWeapon());
            ButtonActivations();
            Joystick.SetActive(true);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ActionButtons.SetActive(false);
            Debug.Log("Here Too");
            ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled = true;
            ShooterThirdPerson.GetComponent<vItemManager>().enabled = true;
        }
        else if (selectedLevel_Prefs == 9)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 300;
            ButtonActivations();
            Joystick.SetActive(false);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ShootButtons.SetActive(false);
            ShootButtons.transform.GetChild(2).gameObject.SetActive(false);
        }
        else if (selectedLevel_Prefs == 10)
        {
            ShooterThirdPerson.GetComponent<vThirdPersonController>().maxHealth = 300;
            StartCoroutine(ReferencingCurrentWeapon());
            ButtonActivations();
            Joystick.SetActive(true);
            ShooterThirdPerson.transform.position = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.position;
            ShooterThirdPerson.transform.rotation = totalLevels_Parent.transform.GetChild(selectedLevel_Prefs).GetChild(0).transform.rotation;
            ActionButtons.SetActive(false);
            Debug.Log("Here Too");
            ShooterThirdPerson.GetComponent<TacticalAI.TargetScript>().enabled = true;
            ShooterThirdPerson.GetComponent<vItemManager>().enabled = true;
        }


    }

    /// <summary>
    /// Waits two scaled seconds, then finds the active object named equipPoint anywhere in the
    /// scene and keeps the first vShooterWeapon on it or its children.
    /// </summary>
    IEnumerator ReferencingCurrentWeapon()
    {
        yield return new WaitForSeconds(2f);
        Gun = GameObject.Find("equipPoint");
        Weapon = Gun.GetComponentInChildren<vShooterWeapon>();
    }


    /// <summary>
    /// Turns on the third-person player, its camera and the aim, crosshair, HUD, enemy counter and
    /// map objects. Levels 2 to 10 call it from Start.
    /// </summary>
    public void ButtonActivations()
    {
        Debug.Log("Here");
        CF2Canvas.SetActive(true);
        ShooterThirdPerson.SetActive(true);
        ThirdPersonCamera.SetActive(true);
        AimCanvas.SetActive(true);
        CrossHAirCanvas.SetActive(true);
        ThirdPersonUI.SetActive(true);
        EnemiesCounter.SetActive(true);
        Map.SetActive(true);

    }
    /// <summary>
    /// The level number is the array index, so level 1 activates totalLevels[1] and totalLevels[0]
    /// is never activated here.
    /// </summary>
    void loadNextLevel(int levelNumber) {
        totalLevels[levelNumber].SetActive(true);
    }

    /// <summary>
    /// Undoes StoreOpened: restores normal time, resumes gameplay music and shows the three
    /// gameplay buttons.
    /// </summary>
    public void CloseStore()
    {
        StoreDialog.SetActive(false);
        Time.timeScale = 1;
        if (SoundManager_Script._instance != null)
        {
            SoundManager_Script._instance.gp_Sound_Resume();
        }
        show_all_game_play_buttons();
    }


    /// <summary>
    /// The two-second wait uses scaled time, which Awake has just reset to 1. Levels with
    /// containsCutScene then start the level's own cutscene coroutine instead of the objective
    /// dialog. That coroutine runs on this handler, so it stops if this handler is disabled.
    /// </summary>
    IEnumerator loadScreenDisplay() {

        loadingScreenObject.SetActive(true);

        yield return new WaitForSeconds(2);
        loadingScreenObject.SetActive(false);
        if (!totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().containsCutScene) {
            showPrimaryObjectives();
        }
        else {
            StartCoroutine(totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().cutSceneInitilized());
        }

    }

    void initializeObjective_Text() {
        objectives.text = totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().objectiveText;
        objective_dailoug.SetActive(true);
        // Only the primary path sets this flag, and its OK press clears it, so only that press
        // hides the gameplay buttons for 2 seconds.
        showingPrimaryObjectives = true;
    }
    void initializeObjective_Text(int objectiveIndex) {
        // objectiveIndex indexes the level's secObjective list, and both shown callers pass 0.
        objectives.text = totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().secObjective[objectiveIndex];
        objective_dailoug.SetActive(true);
    }

    /// <summary>
    /// Returns the LevelViewModel_Handler on the current level object, found by the same
    /// level-number index.
    /// </summary>
    public LevelViewModel_Handler returnCurrentLevelViewModel() {
        return totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>();
    }
    public void showPrimaryObjectives() {
        initializeObjective_Text();
    }

    public void showSecondaryObjectives(int objectiveIndex) {
        initializeObjective_Text(objectiveIndex);
    }


    /// <summary>
    /// Unity also reports the Android back key as Escape, so back opens the pause dialog too.
    /// </summary>
    private void LateUpdate() {

        if (Input.GetKeyDown(KeyCode.Escape)) {
            pause_game_play();
        }

        if (level_complete_test) {
            level_complete_test = false;
            level_complete_dailoug();
        }

        if (level_fail_test) {
            level_fail_test = false;
            level_fail_dailoug();
        }
    }

   


    /// <summary>
    /// Shows the fail dialog three scaled seconds after the call. The shared result flag still
    /// blocks it if level complete fired first.
    /// </summary>
    public IEnumerator LevelFailDelayed() {
        yield return new WaitForSeconds(3f);
        level_fail_dailoug();
    }


    // Rate From Dialoug Box on Complete
    public void rateUSButton() {
    }

    /// <summary>
    /// Plays the click, logs the event and opens the feedback email through the utility class.
    /// </summary>
    public void DislikeButton() {

        if(SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }


        ConsoliPELDERIXUtills.logScreen("User Rated from Gameplay");
        ConsoliPELDERIXUtills.sendFeedbackEmail();

    }


    /// <summary>
    /// gp_1 to gp_3 are always toggled together in this class.
    /// </summary>
    public void hide_all_game_play_buttons() {
        gp_1.SetActive(false);
        gp_2.SetActive(false);
        gp_3.SetActive(false);
    }

    public void show_all_game_play_buttons() {
        gp_1.SetActive(true);
        gp_2.SetActive(true);
        gp_3.SetActive(true);
    }

    /// <summary>
    /// Handles OK on both the primary and the secondary objective dialog. Each press turns on the
    /// level's enemy group, indexed by level number like totalLevels, and reruns the level step.
    /// Level 1 with a cutscene calls OKObjective on the CuTsceneHeli of the level's second child.
    /// Level 2 shows the tutorial, and level 3 shows the joystick tutorial.
    /// </summary>
    public void Ok_dailoug_pressed() {

        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }

        EnemiesLevelWise[selectedLevel_Prefs].SetActive(true);

        objective_dailoug.SetActive(false);

        if (selectedLevel_Prefs == 1)
        {
            if (totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().containsCutScene)
            {
                totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().transform.GetChild(1).GetComponent<CuTsceneHeli>().OKObjective();
                Debug.Log("InIt");
            }
        }
        else if (selectedLevel_Prefs == 2)
        {
            Tutorial.SetActive(true);

        }
        else if (selectedLevel_Prefs == 3)
        {

            TutorialJoystick.SetActive(true);
        }




        if (showingPrimaryObjectives) {
            showingPrimaryObjectives = false;
            StartCoroutine(disable_game_play_buttons_on_start(2f));
        }
       


    }

    /// <summary>
    /// Uses scaled time, so if time is slowed during the wait the buttons stay hidden longer.
    /// </summary>
    IEnumerator disable_game_play_buttons_on_start(float disable_time) {
        hide_all_game_play_buttons();
        yield return new WaitForSeconds(disable_time);
        show_all_game_play_buttons();
    }

    /// <summary>
    /// A scale of 0.0000001 rather than 0 keeps time barely moving. A 2-second scaled wait would
    /// take about 20,000,000 real seconds, so scaled timers stay frozen until CloseStore, a store
    /// button, a purchase callback or GiveReward sets the scale back to 1.
    /// </summary>
    public void StoreOpened()
    {
        if (SoundManager_Script._instance != null)
        {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Stop();
        }
        hide_all_game_play_buttons();
        Time.timeScale = 0.0000001f;

        StoreDialog.SetActive(true);

        
    }



    /// <summary>
    /// The dialog appears at once, but time keeps running for 1.2 seconds before
    /// delayedTimeScaler_Pause slows it and requests the pause ad.
    /// </summary>
    public void pause_game_play() {

        if (SoundManager_Script._instance != null)
        {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Stop();
        }
        hide_all_game_play_buttons();
        // Assigns pauseTimer in the same expression so resume_game_play can stop this exact
        // coroutine.
        StartCoroutine(pauseTimer = delayedTimeScaler_Pause());
        pause_dailoug.SetActive(true);

    }

    /// <summary>
    /// Writes killed / total into the enemy counter, for example 7 / 12, and ignores level 1
    /// entirely. The level only reacts when killed equals total. Levels 4 and 10 turn on the bomb
    /// cutscene trigger and show secondary objective 0, level 5 reveals the secret document and
    /// shows the same objective, and the other levels start the delayed completion. A count that
    /// jumps past total never matches.
    /// </summary>
    public void Update_Target(int killed,int total)
    {
        if(gsh.selectedLevel_Prefs != 1)
        {
            EnemiesCounter.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = killed + " / " + total;
            if (killed == total)
            {

                if (selectedLevel_Prefs != 4 && selectedLevel_Prefs != 5 && selectedLevel_Prefs != 10) 
                {
                   StartCoroutine(Delayed_LevelComplete());
                }
                else if(selectedLevel_Prefs == 4 || selectedLevel_Prefs == 10)
                {
                    BombCutSceneTrigger.SetActive(true);
                    gsh.showSecondaryObjectives(0);
                } 
                else if(selectedLevel_Prefs == 5)
                {
                    SecretDocument.SetActive(true);
                    gsh.showSecondaryObjectives(0);
                }

            }
        }

    }

    /// <summary>
    /// Starts the same completion sequence as clearing all enemies.
    /// </summary>
    public void PlayerNoPotion()
    {
        StartCoroutine(Delayed_LevelComplete());
    }

    /// <summary>
    /// For levels 3, 6 and 8, the generic cutscene's first child takes the player's position and
    /// rotation. It plays at half speed for 2.2 scaled seconds, about 4.4 real seconds, and then
    /// speed returns to 1. Every level then waits 2 more seconds, hides the freeze-sprint button
    /// and calls level_complete_dailoug, which does nothing if a result already showed.
    /// </summary>
    public IEnumerator Delayed_LevelComplete()
    {

        if (selectedLevel_Prefs == 3 || selectedLevel_Prefs == 8 || selectedLevel_Prefs == 6)
        {
            GenericCutscene.transform.GetChild(0).transform.position = ShooterThirdPerson.transform.position;
            GenericCutscene.transform.GetChild(0).transform.rotation = ShooterThirdPerson.transform.rotation;
            GenericCutscene.SetActive(true);
            Time.timeScale = 0.5f;
            yield return new WaitForSeconds(2.2f);
            Time.timeScale = 1f;
        }

        yield return new WaitForSeconds(2f);
        Debug.Log("LevelComplete");
        FreezeSprintButton.SetActive(false);
        level_complete_dailoug();
    }

    IEnumerator delayedTimeScaler_Pause () {
        yield return new WaitForSeconds(1.2f);
        // Runs 1.2 seconds after pause, unless resume_game_play stopped it first.
        Time.timeScale = 0.0000001f;

        Debug.Log("Interstitial Call Sent Now Show Ad = Pause Interstitial");
        // This request passes 3, while showAds passes 2 for the end-of-level request.
        ConsoliPELDERIXUtills.showAd(3);
    }

    /// <summary>
    /// Stops the pending pause coroutine first, so resuming within 1.2 seconds of pausing cancels
    /// both the slowdown and the ad request.
    /// </summary>
    public void resume_game_play() {

        if (SoundManager_Script._instance != null)
        {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Resume();
        }

        StopCoroutine(pauseTimer);
        show_all_game_play_buttons();
        Time.timeScale = 1f;
        pause_dailoug.SetActive(false);
    }

    /// <summary>
    /// Time.timeScale is global and survives scene loads, so it is reset to 1 before the current
    /// scene reloads by build index.
    /// </summary>
    public void restart_game_play() {

        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }

        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Resets time the same way, then loads the scene at build index 1.
    /// </summary>
    public void home() {

        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }

        Time.timeScale = 1;
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Swaps the rate dialog for the level-complete dialog.
    /// </summary>
    public void not_now_rate() {

        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }

        rate_us_dialoug.SetActive(false);
        level_complete.SetActive(true);
    }

    /// <summary>
    /// level_complete_or_fail_event is shared with level_complete_dailoug, so whichever runs first
    /// wins, and later calls of either do nothing until the scene reloads. This path stops the
    /// music, plays the fail sound, hides the buttons, vibrates and shows the fail dialog. It then
    /// deactivates the current level object and the sound manager's AudioListener before the
    /// delayed slowdown.
    /// </summary>
    public void level_fail_dailoug() {

        if (!level_complete_or_fail_event) {

            ConsoliPELDERIXUtills.logScreen("User Failed LevelNo : " + selectedLevel_Prefs);

            Debug.Log("LevFailhere");
            level_complete_or_fail_event = true;

            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gp_Sound_Stop();
                SoundManager_Script._instance.levelFail_Or_CompleteSound(SoundManager_Script._instance.levelFail);
            }



            hide_all_game_play_buttons();


            Handheld.Vibrate();


            level_fail.SetActive(true);
            // Deactivating the level object also deactivates everything under it, including its
            // spawn point and any cutscene it holds.
            totalLevels[selectedLevel_Prefs].SetActive(false);

            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gameObject.GetComponent<AudioListener>().enabled = false;
            }

            StartCoroutine(delayedTimeScaler_CompleteFail());
        }
    }

    /// <summary>
    /// Shares the one-shot result flag with level_fail_dailoug and follows the same sound,
    /// vibration, dialog and slowdown sequence, with the unlock step added first.
    /// </summary>
    public void level_complete_dailoug() {

        if (!level_complete_or_fail_event) {

            Debug.Log("LevFailhere");
            level_complete_or_fail_event = true;
            ConsoliPELDERIXUtills.logScreen("User Completed LevelNo : " + selectedLevel_Prefs);

            // Unlocked Levels

            if (PlayerPrefs.GetInt(MyGameConstants.currentLevelPref, 1) == PlayerPrefs.GetInt(MyGameConstants.unlockedLevelPref, 1)) {
                // Unlocks only when the saved current level equals the saved unlocked level.
                // Finishing level 3 with unlocked 3 stores 4, while replaying level 2 with
                // unlocked 4 changes nothing. Both values are read from PlayerPrefs, not from the
                // fields.
                PlayerPrefs.SetInt(MyGameConstants.unlockedLevelPref, PlayerPrefs.GetInt(MyGameConstants.unlockedLevelPref, 1) + 1);
                unlockedLevel_Prefs = PlayerPrefs.GetInt(MyGameConstants.unlockedLevelPref, 1);
            }


            Handheld.Vibrate();

            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gp_Sound_Stop();
                SoundManager_Script._instance.levelFail_Or_CompleteSound(SoundManager_Script._instance.levelComplete);
            }

            hide_all_game_play_buttons();
            level_complete.SetActive(true);

            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gameObject.GetComponent<AudioListener>().enabled = false;
            }

            totalLevels[selectedLevel_Prefs].SetActive(false);

            StartCoroutine(delayedTimeScaler_CompleteFail());
        }

    }

    /// <summary>
    /// Lets the result dialog and sound run for 1.7 scaled seconds, then nearly freezes time and
    /// requests the end-of-level ad once.
    /// </summary>
    IEnumerator delayedTimeScaler_CompleteFail() {

        yield return new WaitForSeconds(1.7f);
        Time.timeScale = 0.0000001f;

        showAds();
    }

    /// <summary>
    /// Only requests the video. The reward comes from GiveReward when the ad library raises its
    /// shown event.
    /// </summary>
    public void RewardedVideoShow()
    {
        ConsoliPELDERIXUtills.showRewardedVideo();
    }

    /// <summary>
    /// Runs for every rewarded-video shown event while this handler is enabled. It restores normal
    /// time, adds 30 ammo to the first vShooterWeapon under the player, resumes the music and hides
    /// the store button and the in-app screen.
    /// </summary>
    public void GiveReward()
    {
        Time.timeScale = 1;
        ShooterThirdPerson.GetComponentInChildren<vShooterWeapon>().AddAmmo(30);
        if (SoundManager_Script._instance != null)
        {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Resume();
        }
        StoreButton.SetActive(false);
        InAppScreen.SetActive(false);

    }


    /// <summary>
    /// Leaves flags in PlayerPrefs for the scene at build index 1 and loads it. Unlike restart and
    /// home, it does not reset Time.timeScale.
    /// </summary>
    public void next_button_pressed() {


        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.Stop_levelFail_Or_CompleteSound();
        }

        PlayerPrefs.SetString("Coming_From_GP", "Yes");
        PlayerPrefs.SetInt("ChartBoastPart", 0);
        SceneManager.LoadScene(1);
    }


    /// <summary>
    /// The flag makes repeated calls within one scene load request the ad only once.
    /// </summary>
    void showAds() {
        if (!displayAdsOnce) {
            displayAdsOnce = true;
            PlayerPrefs.SetInt("ChartBoastPart", 1);
            Debug.Log("Interstitial Call Sent Now Show Ad = Gameplay(Fail/Complete) Interstitial");
            ConsoliPELDERIXUtills.showAd(2);
        }
    }

    /// <summary>
    /// Passes this handler as the IGSSInAppPurchases callback target, so the result arrives in
    /// PurchaseFailed or PurchaseSuccessful.
    /// </summary>
    public void handlerIAPItem(string id)
    {
        PELDERIXInAppPurchases.PurchaseItem(id, this);
    }

    /// <summary>
    /// Only SKU slots 2, 3 and 4 are checked. Each match restores normal time, and any other ID is
    /// ignored.
    /// </summary>
    public void PurchaseFailed(string Id)
    {
        if (PELDERIXInAppPurchases.instance.SKUS[2].ID.Equals(Id))
        {
            Time.timeScale = 1;
            Debug.Log("######################## 150 Ammos InApp Canceled ###########################");
        }

        if (PELDERIXInAppPurchases.instance.SKUS[3].ID.Equals(Id))
        {
            Time.timeScale = 1;
            Debug.Log("######################## 250 Ammos InApp Canceled ###########################");
        }

        if (PELDERIXInAppPurchases.instance.SKUS[4].ID.Equals(Id))
        {
            Time.timeScale = 1;
            Debug.Log("######################## 5000 Ammos InApp Canceled ###########################");
        }
    }

    /// <summary>
    /// Slot 2 grants 150 ammo, slot 3 grants 250 and slot 4 grants 5000, each to the first
    /// vShooterWeapon under the player. Each slot is checked on its own and restores normal time.
    /// </summary>
    public void PurchaseSuccessful(string Id)
    {
        if (Id.Equals(PELDERIXInAppPurchases.instance.SKUS[2].ID))
        {
            ConsoliPELDERIXUtills.logScreen("150 Ammos In Apps Purchased Successfully");
            ShooterThirdPerson.GetComponentInChildren<vShooterWeapon>().AddAmmo(150);
            Time.timeScale = 1;

        }

        if (Id.Equals(PELDERIXInAppPurchases.instance.SKUS[3].ID))
        {
            ConsoliPELDERIXUtills.logScreen("250 Ammos In Apps Purchased Successfully");
            ShooterThirdPerson.GetComponentInChildren<vShooterWeapon>().AddAmmo(250);
            Time.timeScale = 1;

        }

        if (Id.Equals(PELDERIXInAppPurchases.instance.SKUS[4].ID))
        {
            ConsoliPELDERIXUtills.logScreen("5000 In Apps Purchased Successfully");
            ShooterThirdPerson.GetComponentInChildren<vShooterWeapon>().AddAmmo(5000);
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Resumes the music, starts the purchase for SKU slot 2, hides the store button and restores
    /// normal time at once, before the purchase result arrives.
    /// </summary>
    public void OneFiftyButton()
    {
        if (SoundManager_Script._instance != null)
        {

            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Resume();
        }

        handlerIAPItem(PELDERIXInAppPurchases.instance.SKUS[2].ID);
        StoreButton.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Same sequence as OneFiftyButton, for SKU slot 3.
    /// </summary>
    public void TwoFiftyButton()
    {
        if (SoundManager_Script._instance != null)
        {

            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Resume();
        }

        handlerIAPItem(PELDERIXInAppPurchases.instance.SKUS[3].ID);
        StoreButton.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Same sequence as OneFiftyButton, for SKU slot 4.
    /// </summary>
    public void FiveThousandButton()
    {
        if (SoundManager_Script._instance != null)
        {

            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Resume();
        }

        handlerIAPItem(PELDERIXInAppPurchases.instance.SKUS[4].ID);
        StoreButton.SetActive(false);
        Time.timeScale = 1;
    }

}
