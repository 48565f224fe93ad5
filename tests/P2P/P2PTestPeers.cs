/*
 * Prepares peer-to-peer delivery tests. The embedded password-protected PKCS#12 data is written to
 * a folder, and the public certificate is exported next to it as a .cer file. Both paths are then
 * recorded in the transmitter's registry key under HKEY_LOCAL_MACHINE, which needs write access
 * there. FreePort gets a loopback TCP port that the operating system assigned to a short-lived
 * listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using AlraVia.Orca.P2PDelivery.Transmitter.Configuration;
using AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool;
using Microsoft.Win32;

namespace Fax.Suite.Tests.P2P
{
    /// <summary>
    /// A test fax system's certificate (self-signed, test only) and the transmitter's settings pointing at it.
    /// </summary>
    internal static class P2PTestPeers
    {
        /// <summary>
        /// Kept as base64 text so the file can be written byte for byte at run time.
        /// </summary>
        private const string TestPfx = "MIIJUQIBAzCCCRcGCSqGSIb3DQEHAaCCCQgEggkEMIIJADCCA7cGCSqGSIb3DQEHBqCCA6gwggOkAgEAMIIDnQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQIXb8pVV9Nj/8CAggAgIIDcMAynDMIcpmkJY4HWsyq773CYC+Jf0wqyhyBUUBkPMtsHaOXbjPfZPSndkogDfPabkHuuPXd9Y8Inc7T4+RqgxKOkAW33KdOvv7U8xwfnFeRgIXLirZ9B1kK8m7r3x/VS30NkqeORimAYnbSbh7ES7pv9l2ZyrC9sPiZAxPyUuSjdvYZ51N5Rg2PWkyeJbQNhgojHLg+1TaBMMvPGZljT9x12fFigIHagwPm2IMU5oaTu8pXaqBS0wnVFbtOK/8q6vqsV9CyT9384F3G5BgGFY/Z5c1qLB/clRQAm9Wj7bM0vvA0mCCSbI2bRmlJHwAHLPkcKjykivt89b3ny6+jBW3ljkrGXlB/SspU5aajszXJGd3Ft5U7YP/6Kigk620EiIn04lY9yQ510hDrlRxvLTyqWTZGDgVpxF8ju+0E7O/uu9co7Mvw8ju4ArnVQdSSWq/avqduV4Xf5VEweaoF4dH+3aLQ4VZCfIWtU0BVjLYQXNJOMEPnX2NuMQwbctGvqHK3rc2JXNyTqRE0+5HecweIWnZ198+au+t4e5GPO+c61COE0wLzg3BJ+QCFx+a5Wt7tcWPL+nbiCtVmldoeXyy16mY6G6PvFds/hueDVuDz7cFkb6p3slIzn+of0W04hehucY2IqmYheYcLw0ntzBsYCL2n/Mr+06kfFx7oz57DGRnrtEhzfBb5eneULmjHdjViQ0BD4nXyIGkHnElLU8ytANFDmlWolAnwxg2FAHTKEVMr+BPQUN/u/YzoQCPw9NNbaaIf82JodNnuW4EyCFZBKijC5UmCEypznEIUzhBSCzoTZC+aMwxkDrqCXVllrgn+RFvGYuHy1Np0jVuOY8o7WH7f6GpvQQC7/lGR+P6o74G1gwGb6CMLu1gFlRv6scb+XrXbJIGok6M3hlTzFmPN4ox9qAYqX/u2V/L+Nhi1qqpcblbWt8CXGI68kf7RhDtinxgBjSvCKuv/xeYBO9QOzAU1w/iI5EI2OY2bOmOu/LDNJkpKuEuxRB3knGQAhpGo33fy+uArzTh/iyRP3bPQVevOu8nxN/hbVc47H7kvRtH25T7JEvhRaqsPz1b83MgwNtLiK5JYEFurBvNO2HunAQfRu1XBib7nLFEINBkRlB7VGh+edVsSxEguSnEKDWcPIWs/EVFTfbdwMAOr6WwwggVBBgkqhkiG9w0BBwGgggUyBIIFLjCCBSowggUmBgsqhkiG9w0BDAoBAqCCBO4wggTqMBwGCiqGSIb3DQEMAQMwDgQItX5OBdv2J4sCAggABIIEyCQfPrkW5nz/U91s5TXfsGZ5QbpJy7MEWvoecm2SfEfHnlhTbWBasPE4iOTHGMvUwqFoLY6t6h71uEHxlN8ZSCiaT2bpU7gxBqq+ExGTORcwivqB3tvPsorW3FSObzDA2Kl6sKFBa0UYlVPpGB1qE7gfClSDFHk2HqB07I2P23eHPpSzuWdD7NJ2TkiQ+3KvJDcO3QYVVE4vSWk+ta8JcjFkjXeIfBp6q2MzBVkUaQOqdFWEIPOwjqrGRpgK0NjjlE8Ytx0tCLINgd9ubeRsXb5LsAB4dI3xH7HQM1Y3MApud/itTavBGsc7eD+MnaYm8Ksw0J4OGk5DOwG4/EmRAo2Upm66os8NpmnJqv2rUsGdpZLEEFvUN4TYtXkaxXNjj+llGZmsqYMvY2OYOjDeqQ0aPXzLK4j/843Jms5Zc7i61GDc+VtdySkCJa4vvG/DacHKu1lWHfnEcCv0aU+1ofoaC7nVxZLCEW/b13yDQ4yzB9AsjCmrpKSMIEbC5G1ryirNafuF6qh5mck+y9RekxYisnZR4HJAVXYJrCVM/Xvug1GxwhSabbMb3FdvKdpSdXEa9pX7U3u7JqMeNPmoCJQiQTbuB43lLr4Eun9x93ZeWNP1N68qGwgB+/UvlVnceC0Y4YPBiRDUcMbyaFrLVR2/VEfHNQQd8M4FoKWHcGTSYfmE/KdOkN7XDwNhgNwEbLma7kXcHFK0KHEVyZcyQdwd46NOLYR4R8E7te2VFOredqnqYlAKbbT4PYnk5+bMyXSWLjFycij4coq40YCzZeBV61P0VkrhKRJ1+ZgomqllMo5HDX7GPKsGNye7+3unPw0z+H+2T1OhWMl+MAZV4Bg3oWc0rnOzEKZgVrtzzts+2GibVF8ky3QEFIzTRC7lyjFw0ob8lM7TSAoJ/e5G+Gfyojjai6fXpaHAxzsivsmr/YuJnWyVBYDmZWk7OG0yPfUq0ufloJ5QE3KCdg2A2rjGA9XvM8Jo0/o7nXqRr4hrfvFCd9rX7lvg3aJuwcIdhXkqmJwYHV1QH1aFGhojaYcgxoYP8kQEpKRRNbypP+QMVjYpBOVbWUSg0bXKIaM2YOxgYgoxexS+fu5wEk7B41AwubICA9VQS0VHP3J7+lH7OHZTDb4hvqJCKdjrpnKrg4dPk5Pdt4kEoF17xD0RELdHuwPbQVZtuisxVzbeST6A5gcG4xpgsM6uNSgCx194UsI8VM/NU9nw1hCHzBQXvzTQl2CUiDFSvs0KpSGeWPY6ww2JQnSQFXPC1/a4EB3NIYT5P7VKpDKjn3rI+TUdUgmpdFMHUmOiCBQrPFguEXw/UPI9chLnK0SrEQx6vzjPxLpzpSg+u3Q4KOV7oEuqfuvTpKdL94vaDo1xV/xWv+TIo9cP4Othr/HbVaYt5bq8KTWCMk3qw0hWF73IIE3tQYgDNesJ0SrDk+Soinjq1FhgavQ4rdwZRufnle0ArCFtxGsTEMSWltA1jkKHhNfGXm0IWzVkoDrmo2h3BBYtDhOKxYNAEndBK5iz7Ia0jWQ+lTfffh5pzU7UnaQmo146lvka45fsL0bFMfgb597IcBEFztnoeHBX0v/r7tUCSfbDQ8TwKGVvemJTcmNAZrntxYsevW77KAo+1zElMCMGCSqGSIb3DQEJFTEWBBSXbud9T8DZfspla161Xf2dEe0znTAxMCEwCQYFKw4DAhoFAAQUHtcW+dZC7Xth9VJTkH9kyVRUREwECCcXXmJ0WqOJAgIIAA==";

        /// <summary>
        /// Each call overwrites p2p-test.pfx and p2p-test.cer in folder and points the registry
        /// values at them again; the caller owns folder and the returned certificate.
        /// </summary>
        public static X509Certificate2 Certificate(string folder)
        {
            string pfx = Path.Combine(folder, "p2p-test.pfx"), cer = Path.Combine(folder, "p2p-test.cer");
            File.WriteAllBytes(pfx, Convert.FromBase64String(TestPfx));
            // Loading from the file just written means the registry paths and the returned object
            // come from the same bytes; a wrong password throws CryptographicException.
            var certificate = new X509Certificate2(pfx, "test");
            // RawData is the DER encoding of the certificate alone, so the .cer file holds no
            // private key.
            File.WriteAllBytes(cer, certificate.RawData);
            // CreateSubKey opens the key if it already exists; writing under LocalMachine without
            // sufficient rights throws.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ConfigurationReader.OrcaTransmitterRegistryKey))
            {
                // The client value joins the .pfx path and its password with a | separator; the
                // server value is the bare .cer path.
                key.SetValue(ProxyResourceHelper.RegistrarClientCertificateValue, pfx + "|test");
                key.SetValue(ProxyResourceHelper.RegistrarServerCertificateValue, cer);
            }
            return certificate;
        }

        public static int FreePort()
        {
            // Port 0 asks the operating system for any free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener releases the port so the caller can bind it.
            listener.Stop();
            return port;
        }
    }
}
