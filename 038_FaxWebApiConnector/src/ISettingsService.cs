/*
 * Reads per-user send-job settings, locale info and user settings, optionally with their
 * parameters; saves user settings; and reads feature settings and the system menu.
 */
namespace Fax.WebApi.Connector
{
    public interface ISettingsService
    {
        SendJobSettings GetSendJobSettings(string userId);

        LocaleInfo GetLocaleInfo(string userId);

        UserSettings GetUserSettings(string userId, bool includeParameters);

        void SaveUserSettings(UserSettings settings, string userId);

        FeatureSettings GetFeatures();

        SystemMenu GetSystemMenu(bool isLocalDebug);
    }
}
