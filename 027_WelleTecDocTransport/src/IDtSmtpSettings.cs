/*
 * Declares setters for a message directory and SMTP server, user, password, domain and a flag. It
 * also declares two save calls and a read of dialog values through ref parameters.
 */
namespace WelleTec.DocTransport
{
    public interface IDtSmtpSettings
    {
        void SetUnifiedMessageDirectory(string path);
        void SetSmtpServer(string server);
        void SetSmtpUser(string user);
        void SetSmtpPassword(string password);
        void SetSmtpDomain(string domain);
        void SetSmtpPs(bool postsimple);
        void SaveSettings();
        void Save(string basepath);

        void GetSmtpDialogSettings(string basepath, ref string server, ref string domain, ref string user);
    }
}
