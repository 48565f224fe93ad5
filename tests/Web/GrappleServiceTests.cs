using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Grappler;
using Microsoft.Win32;
using Xunit;

namespace Fax.Suite.Tests.Web
{
    public class GrappleServiceTests
    {
        // The services read the database connection from this registry value; it points at SQL Server's port on
        // this machine, where no server runs.
        private const string ConnectionKey = @"SOFTWARE\WelleTec", ConnectionValue = "ADO SQLConnection";

        [Fact]
        public void ClientsCallTheHostedServicesAndGetWhatTheyReport()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            listener.Stop();
            GrappleServiceAddress.Current = address;

            using (var key = Registry.LocalMachine.CreateSubKey(ConnectionKey))
            {
                var saved = key.GetValue(ConnectionValue);
                key.SetValue(ConnectionValue, "Data Source=127.0.0.1,1433;Initial Catalog=WelleTec;Integrated Security=True;Connect Timeout=2");
                var hosts = GrapplerService.Program.Open(address);
                try
                {
                    // Computed by the service alone.
                    var languages = new GrappleSettingsServiceClient(null).Remote.GetAvailableLanguages();
                    Assert.Equal(11, languages.Count);
                    Assert.Equal("en-US", languages[3].CultureName);

                    // Account, billing codes and contacts reach the database: the run reports the server missing.
                    var account = Fault(() => new GrappleAccountServiceClient(null).Remote.Authenticate(new GrappleLoginInfo { Username = "fax", Password = "secret" }));
                    Assert.Equal("System.Data.Entity.Core.EntityException", account.Type);
                    Assert.Equal("The underlying provider failed on Open.", account.Message);
                    Assert.Equal("System.Data.SqlClient.SqlException", account.InnerException.Type);
                    Assert.Equal(account.Message, Fault(() => new GrappleBillingCodeServiceClient(null).Remote.Get(0, 10)).Message);
                    Assert.Equal(account.Message, Fault(() => new GrappleContactServiceClient(null).Remote.Get("1", null, null, 0, 10, new GrappleContactOrder(), null)).Message);
                    // A name longer than the 18-character contact ID still gets as far as the database.
                    var contact = new GrappleContact { Name = "Alexandra Richardson", Company = "Acme", UserId = "1" };
                    Assert.Equal(account.Type, Record.Exception(() => new GrapplerService.GrappleContactService().Create(contact, "1")).GetType().FullName);

                    // The document service needs the fax server's native library first.
                    var documents = Fault(() => new GrappleDocumentServiceClient(null).Remote.GetSingle("1", false));
                    Assert.Equal("System.DllNotFoundException", documents.Type);
                }
                finally
                {
                    hosts.ForEach(host => host.Close());
                    if (saved != null) key.SetValue(ConnectionValue, saved); else key.DeleteValue(ConnectionValue);
                }
            }
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData(850, 1100)]
        public void TemplateImageIsAWholePngWithOrWithoutASize(int? width, int? height)
        {
            string mediaType;
            var png = new GrapplerService.GrappleTemplateService().GetImage("1", null, null, width, height, out mediaType);
            // A PNG ends with its IEND chunk's checksum, and nothing follows it.
            Assert.Equal(new byte[] { 0xAE, 0x42, 0x60, 0x82 }, png.Skip(png.Length - 4));
        }

        private static ExceptionDetail Fault(Action call)
        {
            return Assert.Throws<FaultException<ExceptionDetail>>(() =>
            {
                // Under Mono the host at times closes a kept-alive connection just after its answer, as the next call
                // goes out on it: that call is reset or aborted, and is made once more on a new connection.
                try { call(); }
                catch (Exception e) when (e is WebException || e is IOException) { call(); }
            }).Detail;
        }
    }
}
