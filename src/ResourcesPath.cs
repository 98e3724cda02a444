/// <summary>
/// Holds Resources.Load paths, each built by joining a folder prefix to an asset name with no file
/// extension; PlayButtonSound, for instance, loads its click clip from SfxButtonClick. The three
/// prefixes come first because static field initializers run in textual order. Every path string is
/// fixed when the class is initialized, and the fields are public, static and writable, so a caller
/// can repoint any one, but changing a prefix later leaves the paths built from it unchanged.
/// </summary>
public class ResourcesPath
{
    /// <summary>
    /// Each prefix ends in a slash, so appending a bare name gives a subfolder path, for example
    /// PuzzleComponents/PVPComponent.
    /// </summary>
    public static string PathPuzzleComponent = "PuzzleComponents/"; 
    public static string PathMusic = "Music/"; 
    public static string PathSoundFx = "SoundFx/";

    //Loadable assets for specific game mode
    public static string TutorialPart1Component = PathPuzzleComponent + "TutorialPart1Component";
    /// <summary>
    /// If a prefix were declared below its users it would still be null here, and since null +
    /// string yields the string, this would quietly become PVPComponent with no folder.
    /// </summary>
    public static string PVPComponent = PathPuzzleComponent + "PVPComponent";
    public static string BossType0Component = PathPuzzleComponent + "BossType0Component";
    public static string BossType2Component = PathPuzzleComponent + "BossType2Component";
    public static string WordBossComponent = PathPuzzleComponent + "WordBossComponent";

    //Music Asset
    public static string BgmDefault = PathMusic + "bgm_map1";
    /// <summary>
    /// Resolves to a clip under a folder named Music inside a Resources folder of the project.
    /// </summary>
    public static string BgmTutorial = PathMusic + "bgm_tutorial";
    public static string BgmSplash = PathMusic + "bgm_splash";
    public static string BgmPuzzle = PathMusic + "bgm_puzzle";
    public static string BgmBoss = PathMusic + "bgm_boss";
    public static string BgmBattle = PathMusic + "bgm_battle";

    //Introduction Music
    public static string IntroTutorial = PathMusic + "intro_tutorial";
    /// <summary>
    /// Intro clips share PathMusic with the background tracks, so changing that prefix moves both
    /// groups.
    /// </summary>
    public static string IntroVideo1 = PathMusic + "intro_video_1";
    public static string IntroVideo2 = PathMusic + "intro_video_2";

    //Sound FX
    //Intro Screens
    public static string SfxSelect = PathSoundFx + "sfx_select";
    /// <summary>
    /// Only the string value is looked up, so field names may differ from asset names, as several
    /// below do.
    /// </summary>
    public static string SfxSwipePiece = PathSoundFx + "sfx_swipePiece";
    /// <summary>
    /// Numbered match clips run from 1 to 14 in both field and asset names, with no 0; any code
    /// building these by index must stay in that range.
    /// </summary>
    public static string SfxBasicMatch1 = PathSoundFx + "sfx_basicMatch1";
    public static string SfxBasicMatch2 = PathSoundFx + "sfx_basicMatch2";
    public static string SfxBasicMatch3 = PathSoundFx + "sfx_basicMatch3";
    public static string SfxBasicMatch4 = PathSoundFx + "sfx_basicMatch4";
    public static string SfxBasicMatch5 = PathSoundFx + "sfx_basicMatch5";
    public static string SfxBasicMatch6 = PathSoundFx + "sfx_basicMatch6";
    public static string SfxBasicMatch7 = PathSoundFx + "sfx_basicMatch7";
    public static string SfxBasicMatch8 = PathSoundFx + "sfx_basicMatch8";
    public static string SfxBasicMatch9 = PathSoundFx + "sfx_basicMatch9";
    public static string SfxBasicMatch10 = PathSoundFx + "sfx_basicMatch10";
    public static string SfxBasicMatch11 = PathSoundFx + "sfx_basicMatch11";
    public static string SfxBasicMatch12 = PathSoundFx + "sfx_basicMatch12";
    public static string SfxBasicMatch13 = PathSoundFx + "sfx_basicMatch13";
    public static string SfxBasicMatch14 = PathSoundFx + "sfx_basicMatch14";
    /// <summary>
    /// The asset name is longer than the field name, so renaming the clip file means editing this
    /// string, not the field.
    /// </summary>
    public static string SfxFuryMatch = PathSoundFx + "sfx_furyMatchAubrey";
    /// <summary>
    /// Field and asset differ here as well: the field says Transition, the asset says Start.
    /// </summary>
    public static string SfxFuryModeTransition = PathSoundFx + "sfx_furyModeStart";
    /// <summary>
    /// Loaded once per PlayButtonSound in Awake and handed to AudioManager on each click.
    /// </summary>
    public static string SfxButtonClick = PathSoundFx + "sfx_buttonClick";
    public static string SfxButtonClickUp = PathSoundFx + "sfx_buttonClick_up";
    public static string SfxButtonClickDown = PathSoundFx + "sfx_buttonClick_down";
    public static string SfxClouds = PathSoundFx + "sfx_clouds";
    public static string SfxFightSound = PathSoundFx + "sfx_fightSound";
    public static string SfxFinalBlow = PathSoundFx + "sfx_finalBlow";
    public static string SfxJump = PathSoundFx + "sfx_jump";
    /// <summary>
    /// Popup open and close point to the thingieIn and thingieOut files, so a search for a popup
    /// asset name will not find them.
    /// </summary>
    public static string SfxOpenPopup = PathSoundFx + "sfx_thingieIn";
    public static string SfxClosePopup = PathSoundFx + "sfx_thingieOut";
    public static string SfxCaffeineBuzz = PathSoundFx + "sfx_caffeineBuzz";
    public static string SfxRushModeBegins = PathSoundFx + "sfx_rushModeBegins";
    public static string SfxAchieveStar1 = PathSoundFx + "sfx_achieveStar1";
    public static string SfxAchieveStar2 = PathSoundFx + "sfx_achieveStar2";
    public static string SfxAchieveStar3 = PathSoundFx + "sfx_achieveStar3";
    public static string SfxPvpSend = PathSoundFx + "sfx_pvpSend";
    public static string SfxPvpReceive = PathSoundFx + "sfx_pvpReceive";
    public static string SfxPVPItemReceive = PathSoundFx + "sfx_pvpItemReceive";
    public static string SfxPVPItemSend = PathSoundFx + "sfx_pvpItemSend";
    public static string SfxShadowBlinking = PathSoundFx + "sfx_shadowBlinking";
    /// <summary>
    /// Nothing here marks a clip as looping; a Loop suffix is only part of the asset name.
    /// </summary>
    public static string SfxShadowMovingLoop = PathSoundFx + "sfx_shadowMovingLoop";
    /// <summary>
    /// The asset is named destroyingShadow while the field says DestroyShadow.
    /// </summary>
    public static string SfxDestroyShadow = PathSoundFx + "sfx_destroyingShadow";
    public static string SfxAlarm = PathSoundFx + "sfx_alarm";
    public static string SfxTimer = PathSoundFx + "sfx_timer";
    public static string SfxSpongeDrain = PathSoundFx + "sfx_spongeDrain";
    public static string SfxThingieSlide = PathSoundFx + "sfx_thingieSlide";
    public static string SfxThingieLaugh = PathSoundFx + "sfx_thingieLaugh";
    public static string SfxFeedThingieCombo = PathSoundFx + "sfx_feedThingieCombo";
    public static string SfxQuickSelectOpen = PathSoundFx + "sfx_quickSelectOpen";
    /// <summary>
    /// The asset name is all lower case, sfx_pickup, unlike the field SfxPickUp.
    /// </summary>
    public static string SfxPickUp = PathSoundFx + "sfx_pickup";
    public static string SfxPutDown = PathSoundFx + "sfx_putDown";
    public static string SfxGo = PathSoundFx + "sfx_go";
    public static string SfxReady = PathSoundFx + "sfx_ready";
    public static string SfxRoundWin = PathSoundFx + "sfx_roundWin";
    public static string SfxRoundLose = PathSoundFx + "sfx_roundLose";
    public static string SfxKickHits = PathSoundFx + "sfx_kickHits";
    public static string SfxWinCelebration = PathSoundFx + "sfx_winCelebration";
    public static string SfxWinNotch = PathSoundFx + "sfx_winNotch";
    public static string SfxPointCounter = PathSoundFx + "sfx_pointCounter";
    public static string SfxTapLevel = PathSoundFx + "sfx_tapLevel";
    public static string SfxTapBossLevel = PathSoundFx + "sfx_tapBossLevel";
    /// <summary>
    /// Back and accept buttons use the buttonClose and buttonForward files.
    /// </summary>
    public static string SfxBackButtonClick = PathSoundFx + "sfx_buttonClose";
    public static string SfxAcceptButtonClick = PathSoundFx + "sfx_buttonForward";
    public static string SfxSelectItem = PathSoundFx + "sfx_selectItem";
    public static string SfxSpecialLine = PathSoundFx + "sfx_specialLine";
    public static string SfxSpecialBomb = PathSoundFx + "sfx_specialBomb";
    public static string SfxSpecialCycleBlock = PathSoundFx + "sfx_specialCycleBlock";
    public static string SfxSkillTap = PathSoundFx + "sfx_skillTap";
    public static string SfxComboEnd = PathSoundFx + "sfx_comboEnd";
    public static string SfxElectricityLoop = PathSoundFx + "sfx_electricityLoop";
    public static string SfxCoffeeSip = PathSoundFx + "sfx_coffeeSip";
    public static string SfxReceiveCrystals = PathSoundFx + "sfx_receiveCrystals";
    public static string SfxReceiveFoodMany = PathSoundFx + "sfx_receiveFoodMany";
    public static string SfxMachineLoop = PathSoundFx + "sfx_machineLoop";
    public static string SfxSpinDown = PathSoundFx + "sfx_spinDown";
    public static string SfxBoxImpact = PathSoundFx + "sfx_boxImpact";
    public static string SfxTaDa = PathSoundFx + "sfx_tada";
    public static string SfxNewThingie = PathSoundFx + "sfx_newThingie";
    public static string SfxBlenderLong = PathSoundFx + "sfx_blenderLong";
    public static string SfxBlenderShort = PathSoundFx + "sfx_blenderShort";
    public static string SfxFeedThingie = PathSoundFx + "sfx_feedThingie";
    public static string SfxReceiveFood = PathSoundFx + "sfx_receiveFood";
    /// <summary>
    /// Boss-win star clips spell out One, Two and Three, unlike the numbered SfxAchieveStar1 to 3
    /// above.
    /// </summary>
    public static string SfxOneStarWinBoss = PathSoundFx + "sfx_oneStarWinBoss";
    public static string SfxTwoStarWinBoss = PathSoundFx + "sfx_twoStarWinBoss";
    public static string SfxThreeStarWinBoss = PathSoundFx + "sfx_threeStarWinBoss";
    public static string SfxAddLevelPoints = PathSoundFx + "sfx_addLevelPoints";
    public static string SfxLevelPointsSlide = PathSoundFx + "sfx_levelPointsSlide";
    public static string SfxBallonButtonClose = PathSoundFx + "sfx_ballonButtonClose";
    /// <summary>
    /// New entries follow the same pattern of PathSoundFx plus an asset name without extension.
    /// </summary>
    public static string SfxBallonButtonOpen = PathSoundFx + "sfx_ballonButtonOpen";
}
