/*
 * Typed static accessors for localization terms, grouped by category. Each property builds a
 * `"Category/Term"` key and calls `LocalizationManager.GetTranslation` on every read, so it
 * returns the text for the current language rather than a cached value. The nested classes
 * `Skins`, `LocalMultiplayer` and `Match` mirror the categories in the keys.
 */
using I2.Loc;

namespace I2.Loc
{
  /// <summary>
  /// Only a container for the category classes; it holds no state of its own.
  /// </summary>
  public static class ScriptLocalization
  {
    /// <summary>
    /// Terms for the skin picker: its heading and the display name of each shark skin.
    /// </summary>
    public static class Skins
    {
      public static string Txt_SelectYourSkins => LocalizationManager.GetTranslation("Skins/Txt_SelectYourSkins");
      public static string Txt_SharkNameBasking => LocalizationManager.GetTranslation("Skins/Txt_SharkNameBasking");
      public static string Txt_SharkNameBattleScarred => LocalizationManager.GetTranslation("Skins/Txt_SharkNameBattleScarred");
      public static string Txt_SharkNameBull => LocalizationManager.GetTranslation("Skins/Txt_SharkNameBull");
      public static string Txt_SharkNameGoblin => LocalizationManager.GetTranslation("Skins/Txt_SharkNameGoblin");
      public static string Txt_SharkNameHammerhead => LocalizationManager.GetTranslation("Skins/Txt_SharkNameHammerhead");
      public static string Txt_SharkNameJaws => LocalizationManager.GetTranslation("Skins/Txt_SharkNameJaws");
      public static string Txt_SharkNameMechaJaws => LocalizationManager.GetTranslation("Skins/Txt_SharkNameMechaJaws");
      public static string Txt_SharkNameThresher => LocalizationManager.GetTranslation("Skins/Txt_SharkNameThresher");
      public static string Txt_SharkNameTiger => LocalizationManager.GetTranslation("Skins/Txt_SharkNameTiger");
      public static string Txt_SharkNameWhale => LocalizationManager.GetTranslation("Skins/Txt_SharkNameWhale");
    }
    /// <summary>
    /// Terms for local multiplayer: server codes, connection errors, a full lobby and the waiting
    /// or start-match state.
    /// </summary>
    public static class LocalMultiplayer
    {
      public static string Txt_InvalidServerCode => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_InvalidServerCode");
      public static string Txt_ServerNotFound => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_ServerNotFound");
      public static string Txt_ServerCode => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_ServerCode");
      public static string Txt_ServerCreated => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_ServerCreated");
      public static string Btn_StartMatch => LocalizationManager.GetTranslation("LocalMultiplayer/Btn_StartMatch");
      public static string Txt_WaitingForHostToStart => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_WaitingForHostToStart");
      public static string Txt_ConnectionRefused => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_ConnectionRefused");
      public static string Txt_LobbyFull => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_LobbyFull");
      public static string Txt_AttemptingToConnectToServer => LocalizationManager.GetTranslation("LocalMultiplayer/Txt_AttemptingToConnectToServer");
    }
    /// <summary>
    /// Terms used during a match, such as a kill-shot call-out and a player turning into Jaws.
    /// </summary>
    public static class Match
    {
      public static string Txt_HasBecomeJaws => LocalizationManager.GetTranslation("Match/Txt_HasBecomeJaws");
      public static string Txt_KillShot => LocalizationManager.GetTranslation("Match/Txt_KillShot");
    }
  }
}
