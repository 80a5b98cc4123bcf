/*
 * Keeps a most-recent-first list of file paths and stores it under the current user's registry key
 * SOFTWARE\<program name>\LOF as values s1 to s9. The same list appears as clickable items in the
 * given menu. The constructor loads the stored paths and builds the menu. Add and Delete edit the
 * in-memory list, then rewrite the registry and rebuild the menu. Clicks on a path item are handed
 * to MainWindow.RecentFile_Click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;

namespace RusztPalowy
{
    public class LOFManager
    {
        private string nameOfProgram;
        #region Properties
        public List<String> Lista
        {
            get { return this.paths; }
            set { this.paths = value; }
        }
        List<string> paths = new List<string>();
        MenuItem fileMenu;
        MainWindow MW;
        private string registrySubKey;
        #endregion

        #region Public methods
        public LOFManager(MenuItem fileMenu, MainWindow MW, string nameOfProgram)
        {
            this.nameOfProgram = nameOfProgram;

            this.registrySubKey = @"SOFTWARE\" + nameOfProgram + @"\LOF";

            // Reading touches only the registry, so it can run before fileMenu is assigned.
            // RefreshPaths edits fileMenu, so it must come after the assignments.
            ReadPathsFromRegistry();
            this.fileMenu = fileMenu;
            this.MW = MW;
            this.RefreshPaths();
        }

        public void Add(string path)
        {
            // Removes every copy of the path, puts it first and keeps at most 9 entries to match
            // the nine registry slots. For example, with nine paths stored, adding a new one drops
            // the oldest.
            while (paths.Contains(path))
            {
                paths.Remove(path);
            }

            paths.Insert(0, path);
            int x = Math.Min(paths.Count, 9);
            paths = paths.GetRange(0, x);

            this.SavePaths();
            this.RefreshPaths();
        }

        #endregion

        #region Private methods
        private void RefreshPaths()
        {
            int count = 6;
            // The first six menu items are fixed. Everything after them, including the separator
            // added by the previous refresh, is removed before rebuilding, so repeated refreshes
            // do not pile up entries.
            while (fileMenu.Items.Count > count)
            {
                fileMenu.Items.RemoveAt(count);
            }

            Separator sep = new Separator();
            fileMenu.Items.Add(sep);


            foreach (string sciezka in paths)
            {
                MenuItem recentFile = new MenuItem();

                recentFile.Header = sciezka;
                recentFile.Click += new RoutedEventHandler(recentFile_Click);
                fileMenu.Items.Add(recentFile);
            }

        }

        void recentFile_Click(object sender, RoutedEventArgs e)
        {
            this.MW.RecentFile_Click(sender, e);
        }

        private void SavePaths()
        {
            // Blanks all nine slots first so that, after Delete shortens the list, stale paths in
            // higher slots are not read back on the next load.
            ClearPathsInRegistry();
            int lp = 1;

            foreach (string sciezka in paths)
            {
                RegistryKey regMYTab = Registry.CurrentUser.CreateSubKey(registrySubKey);

                if (regMYTab != null)
                {
                    regMYTab.SetValue("s" + lp, sciezka);
                    lp++;
                }
                regMYTab.Close();
            }
        }

        private void ClearPathsInRegistry()
        {
            RegistryKey regMYTab = Registry.CurrentUser.CreateSubKey(registrySubKey);

            if (regMYTab != null)
            {
                for (int i = 1; i < 10; i++)
                {
                    regMYTab.SetValue("s" + i, "");
                }
                regMYTab.Close();
            }
        }

        private void ReadPathsFromRegistry()
        {
            RegistryKey regMYTab = Registry.CurrentUser.OpenSubKey(registrySubKey);
            string value;

            for (int i = 1; i < 10; i++)
            {
                if (regMYTab != null && regMYTab.GetValue("s" + i) != null)
                {
                    value = regMYTab.GetValue("s" + i).ToString();

                    // Paths to files that no longer exist are dropped on load, and so are slots
                    // left blank by ClearPathsInRegistry.
                    if (File.Exists(value))
                        paths.Add(value);
                }
            }
        }


        #endregion

        internal void Delete(string sciezka)
        {
            while (paths.Contains(sciezka))
            {
                paths.Remove(sciezka);
            }

            this.SavePaths();
            RefreshPaths();
        }
    }

    public static class Extensions
    {
        public static void SortObsCol<TSource, TKey>(this System.Collections.ObjectModel.Collection<TSource> source,
        Func<TSource, TKey> keySelector,
        bool reverse)
        {
            List<TSource> sortedList;
            if (reverse)
            {
                // ToList builds the sorted copy before Clear runs, because OrderBy is deferred and
                // would enumerate an already emptied source. Both orderings are stable, so items
                // with equal keys keep their previous relative order.
                sortedList = source.OrderByDescending(keySelector).ToList();
            }
            else
            {
                sortedList = source.OrderBy(keySelector).ToList();
            }

            source.Clear();
            foreach (var sortedItem in sortedList)
            {
                source.Add(sortedItem);
            }
        }
    }
}
