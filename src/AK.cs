/// <summary>
/// Gives readable names to fixed uint identifiers, grouped by kind in nested classes: events, one
/// switch group with its member values, game parameters, banks, busses and aux busses. Callers pass
/// a field such as AK.EVENTS.PLAY_DISSOLVE wherever an identifier number is wanted, so the number
/// never has to be written inline. No member holds logic or instance state; every entry is a public
/// static uint whose initializer is a plain literal, so no field reads another and declaration
/// order has no effect on any value. The nested classes act only as namespaces, and the full path
/// names the kind of each identifier.
/// </summary>
public class AK
{
    /// <summary>
    /// Holds one field per event; most names begin with PLAY_ or STOP_, and one entry has neither
    /// prefix. These are static fields, not const, so they can't be used as case labels in a switch
    /// statement; compare them with if/else, or copy them into a dictionary when a lookup by number
    /// is needed. Being neither const nor readonly, each is assignable from any code, and a new
    /// value is seen by every later read. A method that receives only the uint can't tell which
    /// field it came from, so keep the name with it when logging.
    /// </summary>
    public class EVENTS
    {
        /// <summary>
        /// The uint type matters here: many values, such as this one at 3980075133, are larger than
        /// int.MaxValue (2147483647). An unchecked cast to int wraps it to 3980075133 - 4294967296
        /// = -314892163, and a checked cast throws OverflowException, so store, compare and pass
        /// these values as uint all the way through.
        /// </summary>
        public static uint PLAY_AFF_BEAUTIFUL_JONATHAN = 3980075133;
        public static uint PLAY_AFF_BEAUTIFUL_PENELOPE = 1235865370;
        /// <summary>
        /// Each pairing of a phrase and a name suffix in the PLAY_AFF_ entries is its own field
        /// with its own number rather than a phrase plus a parameter, so a new pairing needs a new
        /// field.
        /// </summary>
        public static uint PLAY_AFF_HOW_COULD_DENYA = 337251608;
        public static uint PLAY_AFF_HOW_COULD_KAREN = 1071438804;
        public static uint PLAY_AFF_HOW_COULD_LIDIA = 88388546;
        public static uint PLAY_AFF_HOW_COULD_PENELOPE = 25216861;
        public static uint PLAY_AFF_LOVE_DENYA = 2690092504;
        public static uint PLAY_AFF_LOVE_JORDAN = 3991575519;
        public static uint PLAY_AFF_MISS_LIDIA = 3751472618;
        public static uint PLAY_COUNTER_CLICK_COUNTDOWN = 4050006599;
        public static uint PLAY_DISSOLVE = 4046041991;
        /// <summary>
        /// Each of the four PLAY_ER_ fields has a STOP_ER_ field with the same rest of the name
        /// further down. That STOP_ field carries a different number, so stopping one of these
        /// takes its STOP_ field, not the PLAY_ value sent again.
        /// </summary>
        public static uint PLAY_ER_AIR_CONTITIONNING = 2287944486;
        public static uint PLAY_ER_ELETRICAL_TRANSFORMER_BUZZ = 1977054637;
        public static uint PLAY_ER_ELETRICAL_TRANSFORMER_HUM = 3669383044;
        public static uint PLAY_ER_P1_ROOMTONE = 2252266483;
        /// <summary>
        /// Of the PLAY_GEN_ entries, only PLAY_GEN_NAVPOINT_HIGHLIGHT_LOOP has a STOP_ field with a
        /// matching name; the other GEN entries have no STOP_ counterpart in this table.
        /// </summary>
        public static uint PLAY_GEN_CAMERA_RESET_CENTER = 2387562498;
        public static uint PLAY_GEN_CAMERA_ROTATE = 3323730532;
        public static uint PLAY_GEN_EXIT_BUTTON_APPEARS = 224171289;
        public static uint PLAY_GEN_EXIT_BUTTON_PRESSED = 3789572421;
        public static uint PLAY_GEN_IPAD_INPUT_ERROR = 3924579221;
        public static uint PLAY_GEN_IPAD_TOUCH_SELECT = 369832558;
        public static uint PLAY_GEN_ITEM_DROP = 3281884786;
        public static uint PLAY_GEN_ITEM_GRAB = 2309822223;
        public static uint PLAY_GEN_NAVIGATION_POINT_SELECT = 2174740473;
        public static uint PLAY_GEN_NAVPOINT_HIGHLIGHT_LOOP = 4102081634;
        public static uint PLAY_GEN_OBJECT_PUT_BACK = 1940807550;
        public static uint PLAY_GEN_OBJECT_TAKE = 1498572592;
        /// <summary>
        /// It sorts after the PLAY_GEN_ entries even though its name also starts with GEN; because
        /// declaration order affects no value, a new entry may be inserted at any position.
        /// </summary>
        public static uint PLAY_GENERAL_UI_BUTTON = 3645533398;
        public static uint PLAY_INGAME_MUSIC = 347845317;
        /// <summary>
        /// All four PLAY_LB_ entries have a matching STOP_LB_ field below.
        /// </summary>
        public static uint PLAY_LB_CASTLE_LIBRARY_AMB = 346378766;
        public static uint PLAY_LB_CHIMNEY_DRAFT = 2566155548;
        public static uint PLAY_LB_GRAMOPHONE_NOISE_IDLE_LOOP = 2879745622;
        public static uint PLAY_LB_WIND_WHISTLING = 12972235;
        /// <summary>
        /// PLAY_LBO_HEXSPHERE_OPEN has no STOP_ field, while the pulse loop and the single hex move
        /// each have one.
        /// </summary>
        public static uint PLAY_LBO_HEXSPHERE_OPEN = 730927957;
        public static uint PLAY_LBO_HEXSPHERE_PULSE_LOOP = 3083979037;
        public static uint PLAY_LBO_SINGLE_HEX_MOVE = 1825819892;
        /// <summary>
        /// All three PLAY_LIMBO_ entries have matching STOP_LIMBO_ fields.
        /// </summary>
        public static uint PLAY_LIMBO_AMBIENCE = 1935103660;
        public static uint PLAY_LIMBO_AMBIENT_MUSIC = 2558688800;
        public static uint PLAY_LIMBO_MUSIC = 2383884805;
        /// <summary>
        /// None of the PLAY_MEM_ entries has a STOP_ counterpart in this table.
        /// </summary>
        public static uint PLAY_MEM_CLASS_BULLIES_GIRL = 3432546414;
        public static uint PLAY_MEM_CLASS_TEACHER = 1868635107;
        public static uint PLAY_MEM_CRIB_MOM_DAD = 2815727828;
        public static uint PLAY_MEM_GARAGE_GOT_IT = 959658396;
        public static uint PLAY_MEM_GARAGE_TIMELAPSE = 2867421248;
        public static uint PLAY_MEM_LAB_BIRTH = 1843998551;
        public static uint PLAY_MEM_LAB_ESCAPE = 809097989;
        public static uint PLAY_MEM_LAB_LONELY = 522813057;
        public static uint PLAY_MEM_LAB_RORSCHACH_SUN = 850288236;
        public static uint PLAY_MEM_RORSCHACH_HOPE = 622929748;
        /// <summary>
        /// Has a matching STOP_NEON_LIGHT_LOOP below.
        /// </summary>
        public static uint PLAY_NEON_LIGHT_LOOP = 3785657640;
        /// <summary>
        /// All five PLAY_OF_ entries have matching STOP_OF_ fields below.
        /// </summary>
        public static uint PLAY_OF_COMPUTER_SPEAKER_HISS = 2959558887;
        public static uint PLAY_OF_COMPUTER_TOWER_FAN = 296433935;
        public static uint PLAY_OF_DESK_LAMP_BUZZ = 446150992;
        public static uint PLAY_OF_OFFICE_AMBIENCE = 1164099151;
        public static uint PLAY_OF_WATER_DISTRIBUTOR_GLUG = 3498836059;
        /// <summary>
        /// All four PLAY_OT_ entries have matching STOP_OT_ fields below.
        /// </summary>
        public static uint PLAY_OT_AIR_WHISTLING_DRAFTS = 2413340735;
        public static uint PLAY_OT_HEART_MONITOR = 3790805725;
        public static uint PLAY_OT_HOSPITAL_AMBIENCE = 2917229219;
        public static uint PLAY_OT_SURGEON_LAMPS = 3939606899;
        public static uint PLAY_PANEL_OPENING = 1707233089;
        public static uint PLAY_PEV_AI_BOOT_CHIME = 4107952158;
        /// <summary>
        /// The PZ prefixes here run from PZ1 to PZ6, and none of these entries has a STOP_
        /// counterpart. SWITCHES.MUSIC_PROGRESSION.SWITCH lists only PZ1, PZ2 and PZ3, and nothing
        /// in this file links those member values to these event fields.
        /// </summary>
        public static uint PLAY_PZ1_KP_BUTTON_PRESS = 4075080496;
        public static uint PLAY_PZ1_KP_BUTTON_PRESS_ENTER = 8735239;
        public static uint PLAY_PZ2_SWITCHES_FLIP_SWITCH = 3270821476;
        public static uint PLAY_PZ2_SWITCHES_LIGHT_OFF = 4137669022;
        public static uint PLAY_PZ2_SWITCHES_LIGHT_ON = 296354080;
        public static uint PLAY_PZ3_B_BALANCE_DIAL_LOCK_IN_PLACE = 1787148394;
        public static uint PLAY_PZ3_B_BALANCE_MOVEMENT = 1517959723;
        public static uint PLAY_PZ3_B_GRAB_WEIGHT = 3430776032;
        public static uint PLAY_PZ3_B_PLACE_WEIGHT_SCALE_LARGE = 4164629408;
        public static uint PLAY_PZ3_B_PLACE_WEIGHT_SCALE_SMALL = 105323192;
        public static uint PLAY_PZ4_CAC_ARROWS_COLLIDE = 1956315544;
        public static uint PLAY_PZ4_CAC_MOVE_ARROW_CLICK = 1706144725;
        public static uint PLAY_PZ4_CAC_RING_COMPLETE = 1457818499;
        public static uint PLAY_PZ5_BOIL_FLAME = 1202319778;
        public static uint PLAY_PZ5_BOIL_LIQUID_INTENSITY_FLUXUATES = 1499657983;
        public static uint PLAY_PZ5_BOIL_PRESSURE_RELEASE = 4133187970;
        public static uint PLAY_PZ5_BOIL_SMALL_LIGHT_SHORT_BUZZ = 263504624;
        public static uint PLAY_PZ5_BOIL_TURN_VALVE_DECREASE = 301593870;
        public static uint PLAY_PZ5_BOIL_TURN_VALVE_INCREASE = 2642157046;
        public static uint PLAY_PZ6_DIAL_TURN_CLICK = 1573396042;
        public static uint PLAY_PZ6_PROJECTOR_FAN_LOOP = 121141806;
        public static uint PLAY_PZ6_XMAS_LIGHTS_FLICKER = 1656481129;
        public static uint PLAY_SILENCE = 2807572219;
        public static uint PLAY_SONG_MEGAN = 3771697808;
        public static uint PLAY_SONG_SPIDER_SEBREE = 342018764;
        public static uint PLAY_SONG_TWINKLE_JONATHAN = 515977284;
        /// <summary>
        /// Has a matching STOP_TEST_BEEP_LOOP below.
        /// </summary>
        public static uint PLAY_TEST_BEEP_LOOP = 2850136426;
        /// <summary>
        /// Voice-line fields from here down to PLAY_VO_VIDE_04 follow
        /// PLAY_VO_&lt;set&gt;_&lt;nn&gt;, with nn padded to two digits and counting up from 01
        /// with no gaps in any set. The fields are not an array, so code that picks a line by index
        /// has to map index n to the name with n padded to two digits, either through reflection or
        /// through a hand-written table.
        /// </summary>
        public static uint PLAY_VO_GAME_01 = 2836012586;
        public static uint PLAY_VO_GLITCH_RDM = 2340626743;
        /// <summary>
        /// PLAY_VO_LSCN_07_ALT is a separate field with its own number beside PLAY_VO_LSCN_07. Code
        /// stepping through 01 to 08 by index reaches only the plain 07 and has to pick the _ALT
        /// entry by name.
        /// </summary>
        public static uint PLAY_VO_LSCN_01 = 4075613648;
        public static uint PLAY_VO_LSCN_02 = 4075613651;
        public static uint PLAY_VO_LSCN_03 = 4075613650;
        public static uint PLAY_VO_LSCN_04 = 4075613653;
        public static uint PLAY_VO_LSCN_05 = 4075613652;
        public static uint PLAY_VO_LSCN_06 = 4075613655;
        public static uint PLAY_VO_LSCN_07 = 4075613654;
        public static uint PLAY_VO_LSCN_07_ALT = 2694816302;
        public static uint PLAY_VO_LSCN_08 = 4075613657;
        /// <summary>
        /// Set sizes differ: LVL1 has 14 lines, LVL2 15, LVL3 8, LVL4 7, LVL5 17, LVL6 9, LVL7 11,
        /// LVL8 11, LVL9 15, LVL10 7, LVL11 11 and LVL12 9. Code that picks a line from a level by
        /// index must bound the index by that level's count; for example PLAY_VO_LVL3_09 does not
        /// exist, because LVL3 stops at 08.
        /// </summary>
        public static uint PLAY_VO_LVL1_01 = 3700150761;
        public static uint PLAY_VO_LVL1_02 = 3700150762;
        public static uint PLAY_VO_LVL1_03 = 3700150763;
        public static uint PLAY_VO_LVL1_04 = 3700150764;
        public static uint PLAY_VO_LVL1_05 = 3700150765;
        public static uint PLAY_VO_LVL1_06 = 3700150766;
        public static uint PLAY_VO_LVL1_07 = 3700150767;
        public static uint PLAY_VO_LVL1_08 = 3700150752;
        public static uint PLAY_VO_LVL1_09 = 3700150753;
        public static uint PLAY_VO_LVL1_10 = 3716928347;
        public static uint PLAY_VO_LVL1_11 = 3716928346;
        public static uint PLAY_VO_LVL1_12 = 3716928345;
        public static uint PLAY_VO_LVL1_13 = 3716928344;
        public static uint PLAY_VO_LVL1_14 = 3716928351;
        public static uint PLAY_VO_LVL2_01 = 1492172636;
        public static uint PLAY_VO_LVL2_02 = 1492172639;
        public static uint PLAY_VO_LVL2_03 = 1492172638;
        public static uint PLAY_VO_LVL2_04 = 1492172633;
        public static uint PLAY_VO_LVL2_05 = 1492172632;
        public static uint PLAY_VO_LVL2_06 = 1492172635;
        public static uint PLAY_VO_LVL2_07 = 1492172634;
        public static uint PLAY_VO_LVL2_08 = 1492172629;
        public static uint PLAY_VO_LVL2_09 = 1492172628;
        public static uint PLAY_VO_LVL2_10 = 1475395050;
        public static uint PLAY_VO_LVL2_11 = 1475395051;
        public static uint PLAY_VO_LVL2_12 = 1475395048;
        public static uint PLAY_VO_LVL2_13 = 1475395049;
        public static uint PLAY_VO_LVL2_14 = 1475395054;
        public static uint PLAY_VO_LVL2_15 = 1475395055;
        public static uint PLAY_VO_LVL3_01 = 3011043923;
        public static uint PLAY_VO_LVL3_02 = 3011043920;
        public static uint PLAY_VO_LVL3_03 = 3011043921;
        public static uint PLAY_VO_LVL3_04 = 3011043926;
        public static uint PLAY_VO_LVL3_05 = 3011043927;
        public static uint PLAY_VO_LVL3_06 = 3011043924;
        public static uint PLAY_VO_LVL3_07 = 3011043925;
        public static uint PLAY_VO_LVL3_08 = 3011043930;
        public static uint PLAY_VO_LVL4_01 = 3074631710;
        public static uint PLAY_VO_LVL4_02 = 3074631709;
        public static uint PLAY_VO_LVL4_03 = 3074631708;
        public static uint PLAY_VO_LVL4_04 = 3074631707;
        public static uint PLAY_VO_LVL4_05 = 3074631706;
        public static uint PLAY_VO_LVL4_06 = 3074631705;
        public static uint PLAY_VO_LVL4_07 = 3074631704;
        public static uint PLAY_VO_LVL5_01 = 2993297397;
        public static uint PLAY_VO_LVL5_02 = 2993297398;
        public static uint PLAY_VO_LVL5_03 = 2993297399;
        public static uint PLAY_VO_LVL5_04 = 2993297392;
        public static uint PLAY_VO_LVL5_05 = 2993297393;
        public static uint PLAY_VO_LVL5_06 = 2993297394;
        public static uint PLAY_VO_LVL5_07 = 2993297395;
        public static uint PLAY_VO_LVL5_08 = 2993297404;
        public static uint PLAY_VO_LVL5_09 = 2993297405;
        public static uint PLAY_VO_LVL5_10 = 3010074983;
        public static uint PLAY_VO_LVL5_11 = 3010074982;
        public static uint PLAY_VO_LVL5_12 = 3010074981;
        public static uint PLAY_VO_LVL5_13 = 3010074980;
        public static uint PLAY_VO_LVL5_14 = 3010074979;
        public static uint PLAY_VO_LVL5_15 = 3010074978;
        public static uint PLAY_VO_LVL5_16 = 3010074977;
        public static uint PLAY_VO_LVL5_17 = 3010074976;
        public static uint PLAY_VO_LVL6_01 = 217201288;
        public static uint PLAY_VO_LVL6_02 = 217201291;
        public static uint PLAY_VO_LVL6_03 = 217201290;
        public static uint PLAY_VO_LVL6_04 = 217201293;
        public static uint PLAY_VO_LVL6_05 = 217201292;
        public static uint PLAY_VO_LVL6_06 = 217201295;
        public static uint PLAY_VO_LVL6_07 = 217201294;
        public static uint PLAY_VO_LVL6_08 = 217201281;
        public static uint PLAY_VO_LVL6_09 = 217201280;
        public static uint PLAY_VO_LVL7_01 = 2262613887;
        public static uint PLAY_VO_LVL7_02 = 2262613884;
        public static uint PLAY_VO_LVL7_03 = 2262613885;
        public static uint PLAY_VO_LVL7_04 = 2262613882;
        public static uint PLAY_VO_LVL7_05 = 2262613883;
        public static uint PLAY_VO_LVL7_06 = 2262613880;
        public static uint PLAY_VO_LVL7_07 = 2262613881;
        public static uint PLAY_VO_LVL7_08 = 2262613878;
        public static uint PLAY_VO_LVL7_09 = 2262613879;
        public static uint PLAY_VO_LVL7_10 = 2279391441;
        public static uint PLAY_VO_LVL7_11 = 2279391440;
        public static uint PLAY_VO_LVL8_01 = 178666410;
        public static uint PLAY_VO_LVL8_02 = 178666409;
        public static uint PLAY_VO_LVL8_03 = 178666408;
        public static uint PLAY_VO_LVL8_04 = 178666415;
        public static uint PLAY_VO_LVL8_05 = 178666414;
        public static uint PLAY_VO_LVL8_06 = 178666413;
        public static uint PLAY_VO_LVL8_07 = 178666412;
        public static uint PLAY_VO_LVL8_08 = 178666403;
        public static uint PLAY_VO_LVL8_09 = 178666402;
        public static uint PLAY_VO_LVL8_10 = 161888824;
        public static uint PLAY_VO_LVL8_11 = 161888825;
        public static uint PLAY_VO_LVL9_01 = 3845072929;
        public static uint PLAY_VO_LVL9_02 = 3845072930;
        public static uint PLAY_VO_LVL9_03 = 3845072931;
        public static uint PLAY_VO_LVL9_04 = 3845072932;
        public static uint PLAY_VO_LVL9_05 = 3845072933;
        public static uint PLAY_VO_LVL9_06 = 3845072934;
        public static uint PLAY_VO_LVL9_07 = 3845072935;
        public static uint PLAY_VO_LVL9_08 = 3845072936;
        public static uint PLAY_VO_LVL9_09 = 3845072937;
        public static uint PLAY_VO_LVL9_10 = 3861850515;
        public static uint PLAY_VO_LVL9_11 = 3861850514;
        public static uint PLAY_VO_LVL9_12 = 3861850513;
        public static uint PLAY_VO_LVL9_13 = 3861850512;
        public static uint PLAY_VO_LVL9_14 = 3861850519;
        public static uint PLAY_VO_LVL9_15 = 3861850518;
        /// <summary>
        /// Sets follow numeric order, so LVL10 comes after LVL9 and not after LVL1 as a plain
        /// string sort would put it. The level number in the name has no leading zero, unlike the
        /// line number.
        /// </summary>
        public static uint PLAY_VO_LVL10_01 = 1410815947;
        public static uint PLAY_VO_LVL10_02 = 1410815944;
        public static uint PLAY_VO_LVL10_03 = 1410815945;
        public static uint PLAY_VO_LVL10_04 = 1410815950;
        public static uint PLAY_VO_LVL10_05 = 1410815951;
        public static uint PLAY_VO_LVL10_06 = 1410815948;
        public static uint PLAY_VO_LVL10_07 = 1410815949;
        public static uint PLAY_VO_LVL11_01 = 1512938708;
        public static uint PLAY_VO_LVL11_02 = 1512938711;
        public static uint PLAY_VO_LVL11_03 = 1512938710;
        public static uint PLAY_VO_LVL11_04 = 1512938705;
        public static uint PLAY_VO_LVL11_05 = 1512938704;
        public static uint PLAY_VO_LVL11_06 = 1512938707;
        public static uint PLAY_VO_LVL11_07 = 1512938706;
        public static uint PLAY_VO_LVL11_08 = 1512938717;
        public static uint PLAY_VO_LVL11_09 = 1512938716;
        public static uint PLAY_VO_LVL11_10 = 1496161122;
        public static uint PLAY_VO_LVL11_11 = 1496161123;
        public static uint PLAY_VO_LVL12_01 = 1594273121;
        public static uint PLAY_VO_LVL12_02 = 1594273122;
        public static uint PLAY_VO_LVL12_03 = 1594273123;
        public static uint PLAY_VO_LVL12_04 = 1594273124;
        public static uint PLAY_VO_LVL12_05 = 1594273125;
        public static uint PLAY_VO_LVL12_06 = 1594273126;
        public static uint PLAY_VO_LVL12_07 = 1594273127;
        public static uint PLAY_VO_LVL12_08 = 1594273128;
        public static uint PLAY_VO_LVL12_09 = 1594273129;
        /// <summary>
        /// The ONB set runs without gaps from 01 to 40, forty fields.
        /// </summary>
        public static uint PLAY_VO_ONB_01 = 1255370809;
        public static uint PLAY_VO_ONB_02 = 1255370810;
        public static uint PLAY_VO_ONB_03 = 1255370811;
        public static uint PLAY_VO_ONB_04 = 1255370812;
        public static uint PLAY_VO_ONB_05 = 1255370813;
        public static uint PLAY_VO_ONB_06 = 1255370814;
        public static uint PLAY_VO_ONB_07 = 1255370815;
        public static uint PLAY_VO_ONB_08 = 1255370800;
        public static uint PLAY_VO_ONB_09 = 1255370801;
        public static uint PLAY_VO_ONB_10 = 1272148395;
        public static uint PLAY_VO_ONB_11 = 1272148394;
        public static uint PLAY_VO_ONB_12 = 1272148393;
        public static uint PLAY_VO_ONB_13 = 1272148392;
        public static uint PLAY_VO_ONB_14 = 1272148399;
        public static uint PLAY_VO_ONB_15 = 1272148398;
        public static uint PLAY_VO_ONB_16 = 1272148397;
        public static uint PLAY_VO_ONB_17 = 1272148396;
        public static uint PLAY_VO_ONB_18 = 1272148387;
        public static uint PLAY_VO_ONB_19 = 1272148386;
        public static uint PLAY_VO_ONB_20 = 1288925982;
        public static uint PLAY_VO_ONB_21 = 1288925983;
        public static uint PLAY_VO_ONB_22 = 1288925980;
        public static uint PLAY_VO_ONB_23 = 1288925981;
        public static uint PLAY_VO_ONB_24 = 1288925978;
        public static uint PLAY_VO_ONB_25 = 1288925979;
        public static uint PLAY_VO_ONB_26 = 1288925976;
        public static uint PLAY_VO_ONB_27 = 1288925977;
        public static uint PLAY_VO_ONB_28 = 1288925974;
        public static uint PLAY_VO_ONB_29 = 1288925975;
        public static uint PLAY_VO_ONB_30 = 1305703665;
        public static uint PLAY_VO_ONB_31 = 1305703664;
        public static uint PLAY_VO_ONB_32 = 1305703667;
        public static uint PLAY_VO_ONB_33 = 1305703666;
        public static uint PLAY_VO_ONB_34 = 1305703669;
        public static uint PLAY_VO_ONB_35 = 1305703668;
        public static uint PLAY_VO_ONB_36 = 1305703671;
        public static uint PLAY_VO_ONB_37 = 1305703670;
        public static uint PLAY_VO_ONB_38 = 1305703673;
        public static uint PLAY_VO_ONB_39 = 1305703672;
        public static uint PLAY_VO_ONB_40 = 1322481252;
        /// <summary>
        /// The VID set runs without gaps from 01 to 60, sixty fields, and is distinct from the VIDB
        /// and VIDE sets that follow.
        /// </summary>
        public static uint PLAY_VO_VID_01 = 3154873635;
        public static uint PLAY_VO_VID_02 = 3154873632;
        public static uint PLAY_VO_VID_03 = 3154873633;
        public static uint PLAY_VO_VID_04 = 3154873638;
        public static uint PLAY_VO_VID_05 = 3154873639;
        public static uint PLAY_VO_VID_06 = 3154873636;
        public static uint PLAY_VO_VID_07 = 3154873637;
        public static uint PLAY_VO_VID_08 = 3154873642;
        public static uint PLAY_VO_VID_09 = 3154873643;
        public static uint PLAY_VO_VID_10 = 3171651221;
        public static uint PLAY_VO_VID_11 = 3171651220;
        public static uint PLAY_VO_VID_12 = 3171651223;
        public static uint PLAY_VO_VID_13 = 3171651222;
        public static uint PLAY_VO_VID_14 = 3171651217;
        public static uint PLAY_VO_VID_15 = 3171651216;
        public static uint PLAY_VO_VID_16 = 3171651219;
        public static uint PLAY_VO_VID_17 = 3171651218;
        public static uint PLAY_VO_VID_18 = 3171651229;
        public static uint PLAY_VO_VID_19 = 3171651228;
        public static uint PLAY_VO_VID_20 = 3121318364;
        public static uint PLAY_VO_VID_21 = 3121318365;
        public static uint PLAY_VO_VID_22 = 3121318366;
        public static uint PLAY_VO_VID_23 = 3121318367;
        public static uint PLAY_VO_VID_24 = 3121318360;
        public static uint PLAY_VO_VID_25 = 3121318361;
        public static uint PLAY_VO_VID_26 = 3121318362;
        public static uint PLAY_VO_VID_27 = 3121318363;
        public static uint PLAY_VO_VID_28 = 3121318356;
        public static uint PLAY_VO_VID_29 = 3121318357;
        public static uint PLAY_VO_VID_30 = 3138095951;
        public static uint PLAY_VO_VID_31 = 3138095950;
        public static uint PLAY_VO_VID_32 = 3138095949;
        public static uint PLAY_VO_VID_33 = 3138095948;
        public static uint PLAY_VO_VID_34 = 3138095947;
        public static uint PLAY_VO_VID_35 = 3138095946;
        public static uint PLAY_VO_VID_36 = 3138095945;
        public static uint PLAY_VO_VID_37 = 3138095944;
        public static uint PLAY_VO_VID_38 = 3138095943;
        public static uint PLAY_VO_VID_39 = 3138095942;
        public static uint PLAY_VO_VID_40 = 3087763190;
        public static uint PLAY_VO_VID_41 = 3087763191;
        public static uint PLAY_VO_VID_42 = 3087763188;
        public static uint PLAY_VO_VID_43 = 3087763189;
        public static uint PLAY_VO_VID_44 = 3087763186;
        public static uint PLAY_VO_VID_45 = 3087763187;
        public static uint PLAY_VO_VID_46 = 3087763184;
        public static uint PLAY_VO_VID_47 = 3087763185;
        public static uint PLAY_VO_VID_48 = 3087763198;
        public static uint PLAY_VO_VID_49 = 3087763199;
        public static uint PLAY_VO_VID_50 = 3104540777;
        public static uint PLAY_VO_VID_51 = 3104540776;
        public static uint PLAY_VO_VID_52 = 3104540779;
        public static uint PLAY_VO_VID_53 = 3104540778;
        public static uint PLAY_VO_VID_54 = 3104540781;
        public static uint PLAY_VO_VID_55 = 3104540780;
        public static uint PLAY_VO_VID_56 = 3104540783;
        public static uint PLAY_VO_VID_57 = 3104540782;
        public static uint PLAY_VO_VID_58 = 3104540769;
        public static uint PLAY_VO_VID_59 = 3104540768;
        public static uint PLAY_VO_VID_60 = 3054207888;
        /// <summary>
        /// VIDB has three lines and VIDE four; each is a set of its own and does not continue VID's
        /// numbering.
        /// </summary>
        public static uint PLAY_VO_VIDB_01 = 2236122291;
        public static uint PLAY_VO_VIDB_02 = 2236122288;
        public static uint PLAY_VO_VIDB_03 = 2236122289;
        public static uint PLAY_VO_VIDE_01 = 152174846;
        public static uint PLAY_VO_VIDE_02 = 152174845;
        public static uint PLAY_VO_VIDE_03 = 152174844;
        public static uint PLAY_VO_VIDE_04 = 152174843;
        /// <summary>
        /// STOP_ALL and STOP_VO_ALL name no single subject. Like every other entry, this table
        /// gives them only a number, so what either one halts can't be read from here; check that
        /// before using either in place of a specific STOP_ field.
        /// </summary>
        public static uint STOP_ALL = 452547817;
        /// <summary>
        /// The STOP_ entries, 28 in all counting STOP_ALL and STOP_VO_ALL, repeat the rest of a
        /// PLAY_ name under a different number. No PLAY_ value is reused for stopping, so starting
        /// and stopping something always takes two separate fields.
        /// </summary>
        public static uint STOP_ER_AIR_CONTITIONNING = 1629597132;
        public static uint STOP_ER_ELETRICAL_TRANSFORMER_BUZZ = 3103792407;
        public static uint STOP_ER_ELETRICAL_TRANSFORMER_HUM = 2254293166;
        public static uint STOP_ER_P1_ROOMTONE = 3433797017;
        public static uint STOP_GEN_NAVPOINT_HIGHLIGHT_LOOP = 2361173968;
        public static uint STOP_INGAME_MUSIC = 733894047;
        public static uint STOP_LB_CASTLE_LIBRARY_AMB = 2685813176;
        public static uint STOP_LB_CHIMNEY_DRAFT = 1819280678;
        public static uint STOP_LB_GRAMOPHONE_NOISE_IDLE_LOOP = 3638700708;
        public static uint STOP_LB_WIND_WHISTLING = 211608625;
        public static uint STOP_LBO_HEXSPHERE_PULSE_LOOP = 1183829011;
        public static uint STOP_LBO_SINGLE_HEX_MOVE = 2078828462;
        public static uint STOP_LIMBO_AMBIENCE = 2018339394;
        public static uint STOP_LIMBO_AMBIENT_MUSIC = 1075945114;
        public static uint STOP_LIMBO_MUSIC = 3339177803;
        public static uint STOP_NEON_LIGHT_LOOP = 4233145538;
        public static uint STOP_OF_COMPUTER_SPEAKER_HISS = 1263192081;
        public static uint STOP_OF_COMPUTER_TOWER_FAN = 3873100381;
        public static uint STOP_OF_DESK_LAMP_BUZZ = 342811138;
        public static uint STOP_OF_OFFICE_AMBIENCE = 3921044337;
        public static uint STOP_OF_WATER_DISTRIBUTOR_GLUG = 3598904909;
        public static uint STOP_OT_AIR_WHISTLING_DRAFTS = 1932253825;
        public static uint STOP_OT_HEART_MONITOR = 3332112419;
        public static uint STOP_OT_HOSPITAL_AMBIENCE = 1402946065;
        public static uint STOP_OT_SURGEON_LAMPS = 2221426861;
        public static uint STOP_TEST_BEEP_LOOP = 646803528;
        public static uint STOP_VO_ALL = 2815909649;
        /// <summary>
        /// The only EVENTS entry with neither a PLAY_ nor a STOP_ prefix, so code that sorts events
        /// by prefix has to handle it as a case of its own.
        /// </summary>
        public static uint VID2D_ENDING = 3281608066;
    } // EVENTS

    /// <summary>
    /// Nests one class per switch group, and MUSIC_PROGRESSION is the only one. A group class holds
    /// its own GROUP value next to a SWITCH class of member values, so a new group would be a
    /// sibling class with the same shape.
    /// </summary>
    public class SWITCHES 
    {
        public class MUSIC_PROGRESSION 
        {
            /// <summary>
            /// Identifies the group itself, not any member. It is kept apart from the member values
            /// in SWITCH so that the two kinds can't be confused by name.
            /// </summary>
            public static uint GROUP = 1466645290;
            public class SWITCH
            {
                /// <summary>
                /// There are four member values: PZ1, PZ2, PZ3 and RED_BUTTON. They mean something
                /// only together with GROUP above, so pass both when selecting one.
                /// </summary>
                public static uint PZ1 = 897009780;
                public static uint PZ2 = 897009783;
                public static uint PZ3 = 897009782;
                public static uint RED_BUTTON = 3860044865;
            } // SWITCH
        } // MUSIC_PROGRESSION
    } // SWITCHES

    /// <summary>
    /// Three of the four names end in _VOL_CONTROL, one each for MUSIC, SFX and VO;
    /// STRESS_1MIN_LEFT is the only one without that suffix.
    /// </summary>
    public class GAME_PARAMETERS
    {
        public static uint MUSIC_VOL_CONTROL = 890283690;
        public static uint SFX_VOL_CONTROL = 2401269298;
        public static uint STRESS_1MIN_LEFT = 395556369;
        public static uint VO_VOL_CONTROL = 216381596;
    } // GAME_PARAMETERS

    /// <summary>
    /// One entry per bank: INIT, MUS, SFX and VO. MUS, SFX and VO also appear in bus names, but the
    /// numbers differ, so a bank value can't stand in for a bus value.
    /// </summary>
    public class BANKS
    {
        public static uint INIT = 1355168291;
        public static uint MUS = 712897226;
        public static uint SFX = 393239870;
        public static uint VO = 1534528548;
    } // BANKS

    public class BUSSES
    {
        /// <summary>
        /// The four _2D_ names begin with an underscore because a C# identifier can't begin with a
        /// digit. Code that turns field names back into text has to drop that underscore.
        /// </summary>
        public static uint _2D_MUS = 131993227;
        public static uint _2D_SFX = 3940806919;
        public static uint _2D_UI = 1049427100;
        public static uint _2D_VO_AI = 2285857392;
        /// <summary>
        /// The remaining four of the eight BUSSES entries have names that need no leading
        /// underscore.
        /// </summary>
        public static uint AMBISONICS_BUS = 3539010900;
        public static uint MASTER_AUDIO_BUS = 3803692087;
        public static uint MASTER_SECONDARY_BUS = 805203703;
        public static uint ROOM_EFFECTS_BUS = 334729776;
    } // BUSSES

    /// <summary>
    /// Kept apart from BUSSES, so a value taken from here is never among the eight BUSSES entries;
    /// all four names end in _FOA.
    /// </summary>
    public class AUX_BUSSES
    {
        public static uint AMB_FOA = 3217904580;
        public static uint MUSIC_FOA = 2780933557;
        public static uint SFX_FOA = 581891869;
        public static uint VO_VID_FOA = 3775155203;
    } // AUX_BUSSES

} // AK
