// Przykładowy gospodarz zamiast programu CAD (stand-in): ładuje CADPolecenia.dll, szuka metody
// z [LispFunction(nazwa)] i wywołuje ją tak jak program CAD. Użycie: GscadHost.exe NiweletaEXE
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Gssoft.Gscad.ApplicationServices.Core;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.Runtime;

namespace GscadHost
{
    class Program
    {
        static void Main(string[] args)
        {
            Assembly wtyczka = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CADPolecenia.dll"));
            MethodInfo metoda = wtyczka.GetTypes().SelectMany(t => t.GetMethods())
                .First(m => m.GetCustomAttribute<LispFunctionAttribute>()?.GlobalName == args[0]);

            // Jak (NiweletaEXE) w Lispie: bez argumentów.
            var wynik = (ResultBuffer)metoda.Invoke(Activator.CreateInstance(metoda.DeclaringType), new object[] { new ResultBuffer() });

            foreach (string tekst in Application.DocumentManager.MdiActiveDocument.Editor.Wiadomosci)
                Console.WriteLine("Edytor: " + tekst.TrimStart('\n'));
            foreach (TypedValue wartosc in wynik.AsArray())
                Console.WriteLine("Wynik: " + wartosc.Value);
        }
    }
}
