// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// For --secure: makes a self-signed certificate for 127.0.0.1 and puts it where Mono's HttpListener
// looks for the certificate of a port (~/.config/.mono/httplistener/<port>.cer and <port>.pvk).
using System;
using System.IO;
using System.Security.Cryptography;
using Mono.Security.Authenticode;
using Mono.Security.X509;

namespace EngineServer
{
    internal static class SelfSignedCertificate
    {
        public static void Install(int port)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            Directory.CreateDirectory(dir);
            var rsa = new RSACryptoServiceProvider(2048);
            byte[] serial = Guid.NewGuid().ToByteArray();
            serial[0] &= 0x7F;
            var builder = new X509CertificateBuilder(3)
            {
                SerialNumber = serial,
                IssuerName = "CN=127.0.0.1, O=JalreTec stand-in",
                SubjectName = "CN=127.0.0.1, O=JalreTec stand-in",
                NotBefore = DateTime.UtcNow.AddDays(-1),
                NotAfter = DateTime.UtcNow.AddYears(1),
                SubjectPublicKey = rsa,
                Hash = "SHA256"
            };
            File.WriteAllBytes(Path.Combine(dir, port + ".cer"), builder.Sign(rsa));
            new PrivateKey { RSA = rsa }.Save(Path.Combine(dir, port + ".pvk"));
        }
    }
}
