/// <summary>
/// Holds thirty uint constants, one per named asset file, covering data, configuration, font and
/// sprite image files. Each name is PAK_ followed by the file name and extension, for example
/// PAK_sprite0_png. The class has no methods or state, only these values. Because they are const,
/// the compiler copies each value into every place that uses it, so changing one here takes effect
/// only after the code that uses it is rebuilt.
/// </summary>
class pak
{
    public const uint PAK_gamesprite_dat = 1287756888u;
    public const uint PAK_gameanimation_dat = 3578909927u;
    public const uint PAK_en_dat = 1270655700u;
    public const uint PAK_gamephysics_dat = 568470778u;
    public const uint PAK_gameaudio_dat = 1894606311u;
    public const uint PAK_gameui_dat = 352857165u;
    public const uint PAK_font_flb = 304349909u;
    public const uint PAK_pauseMenu_cfg = 2198801997u;
    public const uint PAK_modeSelect_cfg = 2627491623u;
    public const uint PAK_mainMenu_cfg = 4080962484u;
    public const uint PAK_optionsMenu_cfg = 2552809231u;
    public const uint PAK_resumeScreen_cfg = 2349353081u;
    public const uint PAK_UpsellPopup_cfg = 3432049397u;
    public const uint PAK_GenericPopup_cfg = 4074154711u;
    public const uint PAK_inGameHud_cfg = 1435534844u;
    public const uint PAK_howTo_cfg = 3791736007u;
    public const uint PAK_sprite1_png = 1209995119u;
    public const uint PAK_sprite2_png = 1260326764u;
    public const uint PAK_sprite0_png = 1226772334u;
    public const uint PAK_sprite6_png = 1327435624u;
    public const uint PAK_sprite10_png = 1352712543u;
    public const uint PAK_sprite3_png = 1243549549u;
    public const uint PAK_sprite13_png = 1403044188u;
    public const uint PAK_sprite12_png = 1386266973u;
    public const uint PAK_sprite9_png = 1075777383u;
    public const uint PAK_sprite5_png = 1277103979u;
    public const uint PAK_sprite4_png = 1293881194u;
    public const uint PAK_sprite8_png = 1092554598u;
    public const uint PAK_sprite11_png = 1369489758u;
    public const uint PAK_sprite7_png = 1310658409u;
}
