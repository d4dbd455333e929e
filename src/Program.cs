/*
 * Installs a fixed list of embedded certificates into the local machine stores: the first into the
 * trusted root store, the rest into the intermediate authority store. Main runs one batch method,
 * which calls the installer once per resource and then waits for a key press. A failure is printed
 * and the next certificate is still tried.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace RootCertInstaller
{
    class Program
    {

        static void Main(string[] args)
        {
            InstallAll2018();
        }

        /// <summary>
        /// Parses the bytes, adds the certificate to the store opened read-write, and prints the
        /// outcome; every exception is caught here, so the caller never sees one.
        /// </summary>
        static void Install(byte[] certData, StoreName storeName, StoreLocation storeLocation, string name)
        {
            try
            {
                if (certData != null)
                {
                    var cert = new X509Certificate2(certData);
                    var store = new X509Store(storeName, storeLocation);
                    store.Open(OpenFlags.ReadWrite);
                    store.Add(cert);
                    store.Close();
                    Console.WriteLine(name + " Certificate Installed Successfully.");
                }
                else
                {
                    // Sends a missing resource through the same catch, so it prints the same
                    // failure message as any other error.
                    throw new Exception("Certificate Data NULL!");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(name + " Certificate Installation Failed. " + ex.Message);
            }
        }

        static void InstallAll2018()
        {
            Install(RootCertInstaller.Properties.Resources.Root_CA_Bangladesh_2018, StoreName.Root, StoreLocation.LocalMachine, "Root CA Bangladesh 2018");
            // These go into CertificateAuthority rather than Root, so they act as intermediates
            // instead of trust anchors.
            Install(RootCertInstaller.Properties.Resources.Zalrinia_CA_2018, StoreName.CertificateAuthority, StoreLocation.LocalMachine, "Zalrinia_CA_2018");
            Install(RootCertInstaller.Properties.Resources.Zalrinia_Sub_CA_for_Class_1_Certificate_2018, StoreName.CertificateAuthority, StoreLocation.LocalMachine, "Zalrinia_Sub_CA_for_Class_1_Certificate2018");
            Install(RootCertInstaller.Properties.Resources.Zalrinia_Sub_CA_for_Class_2_Certificate_2018, StoreName.CertificateAuthority, StoreLocation.LocalMachine, "Zalrinia_Sub_CA_for_Class_2_Certificate2018");
            Install(RootCertInstaller.Properties.Resources.Zalrinia_Sub_CA_for_Class_3_Certificate_2018, StoreName.CertificateAuthority, StoreLocation.LocalMachine, "Zalrinia_Sub_CA_for_Class_3_Certificate2018");
            Install(RootCertInstaller.Properties.Resources.Zalrinia_Sub_CA_for_Class_2_eSign_2018, StoreName.CertificateAuthority, StoreLocation.LocalMachine, "Zalrinia_Sub_CA_for_Class_2_esign_Certificate2018");
            // Keeps the console open so the results can be read.
            Console.ReadKey();
        }
    }
}
