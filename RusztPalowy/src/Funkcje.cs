/*
 * Saves and loads the program's project data and helper files. A binary project file holds two
 * serialized objects, the window's UP followed by its SMWD, and loading reads them back in that
 * order through a binder that admits only known types. Generic XML helpers serialize any type T,
 * and the save helper keeps a backup copy until the write succeeds. Smaller helpers print an XML
 * file's element names and text to the console, read and write semicolon-separated text as nested
 * string lists, and count project files in a directory. Every method except the XML printer, the
 * CSV helpers and the file count reports errors in a message box and a ref flag instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.IO;
using System.Windows;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using System.Xml;

namespace RusztPalowy
{
    static class Funkcje
    {
        #region Zapis/Odczyt - BinaryFormatter
        //Odczyt z pliku 3D.bpr wg https://www.codeproject.com/Articles/485500/Tips-and-Tricks-in-Csharp-about-BinaryFormatter
        //SerializacjaDanychPrzekroju wg http://www.dotnetperls.com/convert-object-byte-array
        public static void LoadFromBinaryFile(string fileName, MainWindow mw, ref bool loadedCorrectly)
        {
            Stream stream = null;
            using (stream = File.OpenRead(fileName))
            {
                try
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter() { Binder = new TypyProjektuBinder() };
                    
                    // The order matters: the window's objects are rebuilt by
                    // UpdateObjectsAfterLoading before SMWD is read, and the two Deserialize calls
                    // must match the two Serialize calls in SaveAsBinaryFile, which writes UP and
                    // then SMWD.
                    mw.UP = (RusztPalowy.Podpora.UstrojPalowy)binaryFormatter.Deserialize(stream);
                    mw.UpdateObjectsAfterLoading();
                    mw.SMWD = (SerializationMWdata)binaryFormatter.Deserialize(stream);
                    // Redraw, validation and change handlers are registered only after both
                    // objects are in place, so they attach to the loaded instances.
                    mw.RegisterObjectsToRedraw();
                    mw.RegisterValidations();
                    mw.RegisterObjectsChanges();
                    MessageBox.Show(TranslationSource.DDD("fo_readingInfo1"), TranslationSource.DDD("fo_readingInfo2"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    loadedCorrectly = true;
                }
                catch (Exception ex)
                {
                    // Any failure, including a type refused by the binder, lands here, and the
                    // window keeps whatever was assigned before the failing step.
                    loadedCorrectly = false;
                    MessageBox.Show(ex.ToString(), TranslationSource.DDD("fo_readingInfo2"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    if (stream != null) stream.Close();
                    stream = null;
                    // Runs after both success and failure, so it hands the current SMWD data to
                    // the window either way.
                    mw.SMWD.PassDeserializeDataToMW();
                }
            }

        }
        //Odczyt pliku projektu wpuszcza tylko typy, z ktorych sklada sie projekt: typy programu i jego bibliotek (LC, CSparse),
        //typy proste, wyliczenia, tablice, kolekcje List, Dictionary i ObservableCollection (z ich porownywarkami) oraz Vector3D.
        //Kazdy inny typ w pliku konczy odczyt wyjatkiem, zanim powstanie jego obiekt.
        private sealed class TypyProjektuBinder : SerializationBinder
        {
            /// <summary>
            /// Builds an assembly-qualified name and resolves it. A name that resolves to null is
            /// refused just like a disallowed type, so the exception stops deserialization before
            /// any object of that type is created.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typ = Type.GetType(typeName + ", " + assemblyName);
                if (typ == null || !Dozwolony(typ))
                    throw new SerializationException("Niedozwolony typ w pliku projektu: " + typeName + ", " + assemblyName);
                return typ;
            }

            /// <summary>
            /// Recursive check. Arrays are judged by their element type, and closed generics by
            /// their definition plus every type argument. For example, Dictionary&lt;string,
            /// List&lt;double&gt;&gt; passes because Dictionary, string, List and double each pass,
            /// but a List of a type from an unlisted assembly fails on its argument.
            /// </summary>
            private static bool Dozwolony(Type typ)
            {
                if (typ.IsArray) return Dozwolony(typ.GetElementType());
                if (typ.IsPrimitive || typ.IsEnum || typ == typeof(string) || typ == typeof(decimal) || typ == typeof(Vector3D)) return true;
                Assembly asm = typ.Assembly;
                // Non-generic types from these three assemblies are accepted without further
                // checks.
                if (asm == typeof(Funkcje).Assembly || asm == typeof(LC_CDM.CDMPunkt).Assembly || asm == typeof(CSparse.Storage.CompressedColumnStorage<double>).Assembly) return true;
                if (!typ.IsGenericType) return false;
                Type def = typ.GetGenericTypeDefinition();
                bool kolekcja = def == typeof(List<>) || def == typeof(Dictionary<,>) || def == typeof(KeyValuePair<,>)
                    || def == typeof(ObservableCollection<>) || def.DeclaringType == typeof(ObservableCollection<>)
                    || (def.Assembly == typeof(object).Assembly && def.Namespace == "System.Collections.Generic" && def.Name.EndsWith("EqualityComparer`1"));
                return kolekcja && Array.TrueForAll(typ.GetGenericArguments(), Dozwolony);
            }
        }
        //Wyjasnienie wyjatku sprawdzane wg http://stackoverflow.com/questions/702030/diagnosing-an-ok-in-outofmemoryexception-creating-a-filestream
        //Wyjatek mozna poboczyc rowniez poprzez zarezerwowanie odpowedniej ilosci wolnej pamieci np. przez zmienna cos = new cosObiekt[ilosc];
        public static void SaveAsBinaryFile(MainWindow mw, string FileName, ref bool savedCorrectly)
        {
            Stream stream = null;
            try
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // FileMode.Create truncates an existing file, and FileShare.None keeps other
                // handles off it while both objects are written.
                using (stream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    binaryFormatter.Serialize(stream, mw.UP);
                    binaryFormatter.Serialize(stream, mw.SMWD);
                }
                MessageBox.Show(TranslationSource.DDD("fo_savingInfo1"), TranslationSource.DDD("fo_fileSaving"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                savedCorrectly = true;
            }
            catch (Exception ex)
            {
                // The flag is false and the full exception text is shown. A partly written file
                // may remain on disk.
                savedCorrectly = false;
                MessageBox.Show(ex.ToString(), TranslationSource.DDD("fo_fileSaving"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (stream != null) stream.Dispose();
                stream = null;
            }
        }
        #endregion
        #region Zapis/Odczyt - XMLSerializer 

        public static void SaveAsXMLFormat<T>(T ObjectToSerialize, string XmlFilename, ref bool savingFileOK)
        {
            // Without an existing target, the backup path stays equal to the target and is never
            // used.
            string tempFilePath = XmlFilename;
            bool exist = false;
            if (File.Exists(XmlFilename))
            {
                exist = true;
                // Swaps the last three characters for "$xml", so "dane.xml" gives the backup
                // "dane.$xml". This assumes the name ends in a three-character extension.
                tempFilePath = tempFilePath.Remove(tempFilePath.Length - 3) + "$xml";
                // The original is copied to the backup and removed before writing, so a failed
                // write can restore it.
                File.Copy(XmlFilename, tempFilePath);
                File.Delete(XmlFilename);
            }
            
            Stream streamWriter = null;
            try
            {
                streamWriter = File.OpenWrite(XmlFilename);

                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(streamWriter, ObjectToSerialize);
                savingFileOK = true;
                if (exist)
                {
                    // The backup is removed only after serialization has finished without an
                    // exception.
                    File.Delete(tempFilePath);
                }
            }
            catch (Exception ex)
            {
                if (exist == true)
                {
                    // The stream must be closed before the partial file can be deleted and the
                    // backup moved back under the original name.
                    if (File.Exists(XmlFilename))
                    {
                        if (streamWriter != null)
                        {
                            streamWriter.Close();
                        }
                        File.Delete(XmlFilename);
                    }
                    File.Move(tempFilePath, XmlFilename);
                }
                MessageBox.Show(ex.ToString(), "BestPalRuszt - serialization XML", MessageBoxButton.OK, MessageBoxImage.Error);
                // savingFileOK is set only on these two paths. Exceptions from the backup copy
                // happen before the try, so they reach the caller and leave the flag untouched.
                savingFileOK = false;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
        }
        public static T LoadFromXMLFile<T>(string XmlFilename, ref bool readingFileOK)
        {
            T returnObject = default(T);
            // An empty or null name returns the default value without changing readingFileOK.
            if (string.IsNullOrEmpty(XmlFilename)) return default(T);
            StreamReader xmlStream = null;

            try
            {
                xmlStream = new StreamReader(XmlFilename);

                XmlSerializer serializer = new XmlSerializer(typeof(T));
                returnObject = (T)serializer.Deserialize(xmlStream);
                readingFileOK = true;
            }
            catch (Exception ex)
            {
                // On failure the method still returns default(T), so callers should check
                // readingFileOK rather than the returned value.
                MessageBox.Show(ex.ToString(), TranslationSource.DDD("fo_dataImport"), MessageBoxButton.OK, MessageBoxImage.Error);
                readingFileOK = false;
            }
            finally
            {
                if (xmlStream != null)
                {
                    xmlStream.Close();
                }
            }
            return returnObject;
        }
        #endregion
        #region Odczyt XML MATLAB
        public static void ReadXMLFile(string xmlFileName)
        {
            //XmlTextReader wg https://www.codeproject.com/Articles/9045/Using-XmlTextReader-to-parse-your-xml-document
            //Usuwanie zbednych spacji
            XmlTextReader textReader = null;
            try
            {
                textReader = new XmlTextReader(xmlFileName);
                // With a null resolver, external resources referenced by the document are not
                // fetched.
                textReader.XmlResolver = null;
                // Whitespace-only nodes are skipped, so only element names and text content reach
                // the console.
                textReader.WhitespaceHandling = WhitespaceHandling.None;
                while (textReader.Read())
                {
                    // End elements, attributes and other node kinds are read but not printed.
                    // Parse errors are not caught here: the reader is closed and the exception
                    // goes to the caller.
                    switch (textReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            Console.Write("<{0}>", textReader.Name);
                            break;
                        case XmlNodeType.Text:
                            Console.Write(textReader.Value);
                            break;
                    }
                }
            }
            finally
            {
                if (textReader != null) textReader.Close();
            }
        }
        #endregion
        #region Odczyt i zapis CSV


        public static List<List<string>> ReadCSVfile(string filePath)
        {
            List<List<string>> lst = new List<List<string>>();
            using (StreamReader reader = new StreamReader(filePath))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Plain split on ';' with no quoting, so "a;b;;c" gives ["a", "b", "", "c"],
                    // and an empty line gives a row holding one empty string.
                    var values = line.Split(';');
                    var lst1 = new List<string>();
                    foreach (var value in values)
                    {
                        lst1.Add(value);
                        

                    }
                    lst.Add(lst1);
                }
            }
            return lst;
        }
        public static void SaveToCSVfile(string filePath, List<List<string>> lstlstStr )
        {
            StringBuilder stb = new StringBuilder();
            foreach (var lst in lstlstStr)
            {
                string joinedByTab = "";
                bool first = true;

                // Joins the row with ';' separators. An empty row produces an empty line. A file
                // written here reads back to the same lists through ReadCSVfile as long as no
                // value contains ';' or a line break.
                foreach (var value in lst)
                {
                    if (first)
                    { joinedByTab = value; first = false; }
                    else
                    { joinedByTab += ";" + value; }

                }
                

                stb.AppendLine(joinedByTab);
            }
            // Overwrites any existing file at the path.
            File.WriteAllText(filePath, stb.ToString());
        }
        #endregion
        #region ANALIZA KATALOGU

        public static int analizeCatalogue(DirectoryInfo di)
        {
            // Counts only files directly in this directory whose names match the project-file
            // pattern. Subdirectories are not searched.
            FileInfo[] fi = di.GetFiles("BPRobl_*.bpr");
            return fi.Length;
        }
        #endregion
    }
}
