using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using Gssoft.Gscad.ApplicationServices.Core;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using Gssoft.Gscad.Runtime;

namespace CADPolecenia
{
    /// <summary>
    /// Holds the Lisp-callable commands; the script sees only the text "OK" or "ERROR" as the
    /// result.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Zewnętrzna funkcja LISP o nazwie NiweletaEXE.
        /// Uruchamia program wskazany w rejestrze i czeka na jego zakończenie.
        /// Wywołując ją w lispie: (NiweletaEXE)
        /// </summary>
        [LispFunction("NiweletaEXE")]
        public ResultBuffer NiweletaEXE(ResultBuffer args)
        {
            // Pobranie obiektu Editor (opcjonalne - pozwala komunikować się z linią poleceń GsCAD)
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                // Odczyt ścieżki EXE z rejestru
                string exePath = GetEXEFile();
                
                // Disposing releases only the process handle; the tool itself is waited for before
                // leaving.
                using (Process p = new Process())
                {
                    // Used as given, so a relative path resolves against the CAD process's working
                    // directory.
                    p.StartInfo.FileName = exePath;

                    // Startujemy proces
                    p.Start();
                    // Czekamy, aż się zakończy
                    p.WaitForExit();
                }

                // Komunikat w CAD-zie np. w stylu debug
                ed.WriteMessage($"\n[RunExternalExe] Proces zakończony.");

                // Zwrócenie wyniku z powrotem do Lispa jako string "OK"
                return new ResultBuffer(new TypedValue((int)LispDataType.Text, "OK"));
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage($"\n[RunExternalExe] Błąd: {ex.Message}");
                // Returned as text, not nil, so scripts must compare the string.
                return new ResultBuffer(new TypedValue((int)LispDataType.Text, "ERROR"));
            }
        }
        private static string GetEXEFile()
        {
            // Path.Combine joins with backslashes and keeps the single trailing one, giving
            // SOFTWARE\DRADEREX\WymianaZBeStCAD\Niweleta under HKEY_CURRENT_USER.
            string subKey = Path.Combine("SOFTWARE\\DRADEREX\\", "WymianaZBeStCAD","Niweleta");

            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(subKey))
            {
                if (rk == null)
                {
                    // A null path is not reported here; Process.Start then throws, so the caller
                    // answers "ERROR".
                    return null;
                }

                try
                {
                    // A value stored as a non-string type also yields null through the as cast.
                    return rk.GetValue("EXEPath") as string;
                }
                catch (System.Exception)
                {
                    // Obsługa wyjątków jeśli nie masz prawa czytać
                    return null;
                }
            }
        }
    }
}
