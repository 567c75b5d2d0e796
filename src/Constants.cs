/*
 * Holds the game's shared fixed values: level-structure keys, scene and puzzle names, short
 * multiplayer property keys, video file names, event and tag strings, and a table of the surfaces
 * each puzzle may be placed on, which PuzzleXSurface.SuportedSurface queries. It also picks the
 * interface language. InitializeLanguage chooses a default from the device language when no
 * preference is stored and applies it to the I2 localization manager. UpdateLanguage only rewrites
 * the stored preference. Whenever either method writes a language, it writes either French(Canada)
 * or English(US).
 */
using System;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Common exact values that are used in the game/app.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Pairs a puzzle with the surfaces it may be placed on. surfaces is an array, so a default
    /// value of this struct holds null and SuportedSurface would throw on it; every entry in
    /// PuzzleXSurfaceList sets it.
    /// </summary>
    public struct PuzzleXSurface
    {
        public Puzzles puzzle;
        public PuzzleSurfaces[] surfaces;

        /// <summary>
        /// Linear search of surfaces for an exact enum match, returning false for an empty array;
        /// for the Keypad entry, Floor and Wall give true and any other surface false.
        /// </summary>
        public bool SuportedSurface(PuzzleSurfaces aSurface)
        {
            for (int i = 0; i < surfaces.Length; i++)
            {
                if (surfaces[i] == aSurface)
                {
                    return true;
                }
            }
            return false;
        }
    }

    #region GameStructure

    public const int MIN_KARMA_POINTS = -50;
    public const int KARMA_POINTS_ROOM_WINDOW = 10;
    public const float ROTATION_FACTOR = 5f;

    // Level structure constants
    public const string LEVEL = "Level";
    /// <summary>
    /// Being const, these values are inlined at each use when callers are compiled, so a changed
    /// value takes effect only in rebuilt code.
    /// </summary>
    public const string RANDOMSEED = "RandomSeed";
    public const string PUZZLES = "Puzzles";
    public const string CREATOR_ID = "CreatorId";

    // Scenes
    public const string ELECTRICAL_SCENE = "Electrical";
    public const string OFFICE_SCENE = "Office";
    public const string OPERATION_THEATRE_SCENE = "Operation_Theater";
    public const string HOTEL_LIBRARY_SCENE = "Calvet_Library";
    public const string LIMBO_SCENE = "Limbo_Reboot";
    public const string TEST_SCENE = "Sandbox"; // Usage only for testing, do not use in the actual game flow
    public const string LOBBY_DEV_SCENE = "LobbyDev";

    // Puzzle Names
    public const string PUZZLEKEYPAD = "PuzzleKeypad";
    public const string PUZZLELIGHTS = "PuzzleLights";
    public const string PUZZLEBOILER = "PuzzleBoiler";
    public const string PUZZLEBALANCE = "PuzzleBalance";
    public const string PUZZLEFLOWPANELS = "PuzzleFlowPanels";
    public const string PUZZLESLIDINGBLOCKS = "PuzzleSlidingBlocks";
    public const string INSTRUCTIONRELAY = "PuzzleInstructionRelay";
    public const string PUZZLEJIGSAW = "PuzzleJigsaw";
    public const string PUZZLESUSERNAMEPASSWORD = "PuzzleUsernamePassword";
    public const string PUZZLEXRAY = "PuzzleXRay";
    public const string PUZZLECHESTCRESTS = "PuzzleChestCrests";
    public const string PUZZLEOFFICEXMAS = "PuzzleOfficeXmas";

    #endregion

    #region Multiplayer

    /// <summary>
    /// Multiplayer keys are two to four characters long and no two in this region share a value;
    /// the constant names are the only description of what each key holds.
    /// </summary>
    public const string TIME_PROPERTY = "TI";
    public const string PRIVATE_PROPERTY = "PR";
    public const string DEVELOPER_PROPERTY = "DEV";
    public const string GAMEBEGUN_PROPERTY = "ST";
    public const string KARMA_POINTS = "KP";
    public const string KARMA_POINTS_OTHER_PLAYER = "KPOP";
    public const string SESSION_COUNT = "SC";

    // Master and partner tags
    public const string MASTER_NAME = "MN";
    public const string PARTNER_NAME = "PN";
    public const string MASTER_ID = "MI";
    public const string PARTNER_ID = "PI";
    public const string VOICE_SERVER_ADDRESS = "VSA";

    // Save states
    public const string MASTER_LAST_LEVEL = "MLL";
    public const string PARTNER_LAST_LEVEL = "PLL";

    // Pause states
    public const string PAUSE_STATUS = "PS";

    #endregion

    #region VPVs

    // Story PEV's
    public const string STORY_PEV_1 = "MEM_Crib_Mom_Dad.mp4";
    /// <summary>
    /// Videos are referenced by file name with the .mp4 extension, and the names are kept exactly
    /// as written, including the lower-case Aff_ prefix of AFF_PEV_5 and the SONG_ prefix of three
    /// entries.
    /// </summary>
    public const string STORY_PEV_2 = "MEM_Class_Bullies_Girl.mp4";
    public const string STORY_PEV_3 = "MEM_Class_Teacher.mp4";
    public const string STORY_PEV_4 = "MEM_Garage_Timelapse.mp4";
    public const string STORY_PEV_5 = "MEM_Garage_Got_It.mp4";
    public const string STORY_PEV_6 = "MEM_Lab_Birth.mp4";
    public const string STORY_PEV_7 = "MEM_Lab_Rorschach_Sun.mp4";
    public const string STORY_PEV_8 = "MEM_Lab_Lonely.mp4";
    public const string STORY_PEV_9 = "MEM_Lab_Rorschach_Hope.mp4";
    public const string STORY_PEV_10 = "MEM_Lab_Escape.mp4";
    public const string STORY_PEV_11 = "End_Game_Video.mp4";

    // Story Level Advancement PEV's
    public const string AFF_PEV_1 = "AFF_Beautiful_Penelope.mp4";
    public const string AFF_PEV_2 = "AFF_Beautiful_Jonathan.mp4";
    public const string AFF_PEV_3 = "AFF_Miss_Lidia.mp4";
    public const string AFF_PEV_4 = "AFF_How_Could_Karen.mp4";
    public const string AFF_PEV_5 = "Aff_How_Could_Lidia.mp4";
    public const string AFF_PEV_6 = "SONG_Spider_Sebree.mp4";
    public const string AFF_PEV_7 = "AFF_How_Could_Denya.mp4";
    public const string AFF_PEV_8 = "AFF_Love_Denya.mp4";
    public const string AFF_PEV_9 = "SONG_Twinkle_Jonathan.mp4";
    public const string AFF_PEV_10 = "AFF_How_Could_Penelope.mp4";
    public const string AFF_PEV_11 = "AFF_Love_Jordan.mp4";
    public const string AFF_PEV_12 = "SONG_Bday_Megan.mp4";

    #endregion

    #region Puzzle Borrowers

    public const string PUZZLE_KEYPAD_INFOPAD_SPAWNPOINT_TAG = "PuzzleKeyPadInfoPadSpawnPoint";
    public const string PUZZLE_KEYPAD_KEYPAD_SPAWNPOINT_TAG = "PuzzleKeyPadKeyPadSpawnPoint";

    // Touch Swipe in Circle Properties
    public const string TOUCHSWIPEINCIRCLE_PROPERTY_SELECTION_EVENT = "OnTouchSwipeItemSelected";
    public const string TOUCHSWIPEINCIRCLE_PROPERTY_DROP_EVENT = "OnTouchSwipeItemDropped";

    #endregion

    #region String Consts

    /// <summary>
    /// Only Keypad allows two surfaces, Floor and Wall. LightSwitches allows only Wall, and the
    /// other ten puzzles allow only Floor. The field is static readonly, so the array reference is
    /// fixed, but its entries and their surfaces arrays can still be changed at run time.
    /// </summary>
    public static readonly PuzzleXSurface[] PuzzleXSurfaceList =
    {
        new PuzzleXSurface { puzzle = Puzzles.Keypad, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor, PuzzleSurfaces.Wall } },
        new PuzzleXSurface { puzzle = Puzzles.Balance, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.LightSwitches, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Wall } },
        new PuzzleXSurface { puzzle = Puzzles.Boiler, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.FlowPanels, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.SlidingBlocks, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.InstructionRelay, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.Jigsaw, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.UsernamePassword, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.XRay, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.ChestCrests, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } },
        new PuzzleXSurface { puzzle = Puzzles.OfficeXmas, surfaces = new PuzzleSurfaces[] { PuzzleSurfaces.Floor } }
    };

    // Focusable property events
    public const string FOCUSABLEPROPERTY_ENTER_EVENT = "OnFocusEnter";
    public const string FOCUSABLEPROPERTY_EXIT_EVENT = "OnFocusExit";
    public const string FOCUSABLEPROPERTY_ENTER_EVENT_EXTENDED = "OnFocusEnter_Extended";
    public const string FOCUSABLE_PROPERTY_EXIT_EVENT_EXTENDED = "OnFocusExit_Extended";

    // Transitions
    public const string LAUNCH_TRANSITION_1 = "LaunchTransition1";
    public const string LAUNCH_TRANSITION_2 = "LaunchTransition2";
    public const string LAUNCH_TRANSITION_3 = "LaunchTransition3";

    // Navigation Point
    public const string ON_NAV_POINT_REACHED = "OnNavigationPointReached";

    // Puzzle Management
    public const string PUZZLE_START = "PuzzleStart";
    public const string PUZZLE_END = "PuzzleEnd";

    // Puzzle Touch Interaction
    public const string PUZZLE_LIGHTS_INTERACTED = "PuzzleLightsInteracted";

    // Level failed!
    public const string LEVEL_FAILED = "LevelFailed";

    #endregion

    /// <summary>
    /// With no stored preference, the device language name decides: SystemLanguage.French gives
    /// "French", which contains French, so French(Canada) is stored, while SystemLanguage.German
    /// gives English(US). A stored preference, whatever its value, is left as is.
    /// </summary>
    public static void InitializeLanguage()
    {
        string deviceLanguage = Application.systemLanguage.ToString();
        if (string.IsNullOrEmpty(Preferences.Language))
        {
            Logger.Log(deviceLanguage, Logger.LogMessageType.Normal);
            if (deviceLanguage.Contains("French"))
            {
                Preferences.Language = "French(Canada)";
            }
            else
            {
                Preferences.Language = "English(US)";
            }
        }
        // Saved on every call, including when no preference was written.
        PlayerPrefs.Save();

        // The language is applied only if the localization manager has it; otherwise its current
        // language stays unchanged.
        if (LocalizationManager.HasLanguage(Preferences.Language, true, true))
        {
            LocalizationManager.CurrentLanguage = Preferences.Language;
        }
    }

    /// <summary>
    /// Rewrites the stored preference only and does not set LocalizationManager.CurrentLanguage.
    /// The comparison is exact and case-sensitive, so passing "French" while "French(Canada)" is
    /// stored writes and saves French(Canada) again. _language must not be null, since Equals is
    /// called on it.
    /// </summary>
    public static void UpdateLanguage(string _language)
    {
        if (!_language.Equals(Preferences.Language))
        {
            // Any name containing French maps to French(Canada), and every other name maps to
            // English(US).
            if (_language.Contains("French"))
            {
                Preferences.Language = "French(Canada)";
            }
            else
            {
                Preferences.Language = "English(US)";
            }
            PlayerPrefs.Save();
        }
    }
}
