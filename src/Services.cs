using I2.Loc;

/// <summary>
/// Looks up localized text by table and id; each tab is an I2 category, so the term is "Tab/Id".
/// </summary>
public static class Services
{
    public enum LocalizationTab { Loading, Dialog, Achievements }

    public static string GetTranslationByID(LocalizationTab tab, string id)
    {
        return LocalizationManager.GetTranslation(tab + "/" + id);
    }
}
