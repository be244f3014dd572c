/*
 * Offers two licensing routes: one online call, or a stepwise path that reads the serial number,
 * fetches license text online, writes it to a file and imports that file.
 */
using Trimble.Csi.Licensing;

namespace Trimble12d 
{
    public static class Licensing {
        public static void LicenseOnline() {
            Trimble.Csi.Licensing.LicenseManager.LicenseOnline();
        }

        public static void StepByStepLicensing(string tempFileName) {
            var serialNumber = Trimble.Csi.Licensing.LicenseManager.GetSerialNumber();
            var licenseText = Trimble.Csi.Licensing.LicenseManager.FetchLicenseOnline(serialNumber);
            using (var sw = System.IO.File.CreateText(tempFileName)) {
                sw.Write(licenseText);
                sw.Close();
            }
            // The import runs after the using block has closed the writer, so the whole license
            // text is on disk when it is read.
            Trimble.Csi.Licensing.LicenseManager.ImportLicense(tempFileName, true);
        }
    }
}
