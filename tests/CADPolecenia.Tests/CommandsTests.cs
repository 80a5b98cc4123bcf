using System.Diagnostics;
using System.IO;
using System.Linq;
using Gssoft.Gscad.ApplicationServices.Core;
using Microsoft.Win32;
using Xunit;

namespace CADPolecenia.Tests
{
    // Pod Mono rejestr HKCU leży w plikach (~/.mono/registry), więc klucz jest tu zapisywany naprawdę.
    public class CommandsTests
    {
        private const string Klucz = @"SOFTWARE\DRADEREX\WymianaZBeStCAD\Niweleta";

        [Fact]
        public void NiweletaEXE_UruchamiaProgramZRejestru_CzekaNaKoniec()
        {
            string katalog = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(katalog);
            string skrypt = Path.Combine(katalog, "niweleta.sh");
            string plik = Path.Combine(katalog, "zrobione.txt");
            File.WriteAllText(skrypt, "#!/bin/sh\nsleep 1\necho ok > '" + plik + "'\n");
            Process.Start("chmod", "+x '" + skrypt + "'").WaitForExit();
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(Klucz))
                    rk.SetValue("EXEPath", skrypt);

                var wynik = new Commands().NiweletaEXE(null);

                Assert.Equal("OK", wynik.AsArray().Single().Value);
                Assert.True(File.Exists(plik));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Klucz, false);
                Directory.Delete(katalog, true);
            }
        }

        [Fact]
        public void NiweletaEXE_BezKlucza_ZwracaERROR()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Klucz, false);

            var wynik = new Commands().NiweletaEXE(null);

            Assert.Equal("ERROR", wynik.AsArray().Single().Value);
            Assert.StartsWith("\n[RunExternalExe] Błąd:", Application.DocumentManager.MdiActiveDocument.Editor.Wiadomosci.Last());
        }
    }
}
