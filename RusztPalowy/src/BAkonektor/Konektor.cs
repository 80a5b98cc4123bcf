/*
 * Polls an XML exchange file in the user's Documents\BestAbut folder and hands its deserialized
 * contents to subscribers of UpdateDataFromBA. It can also build that same file from a
 * UstrojPalowy model. CheckIfConnectionFileHasChanged runs the polling loop and compares the
 * file's last write time with lastSaveFileTime. On a change it calls
 * ReadXMLconnectionFileExchangeData, which loads an ExchangeData and raises the event on the WPF
 * dispatcher thread. GiveXMLconnectionFileExchangeData flattens the plate geometry and pile rows
 * into the ExchangeData tree, which Save_TEST_BAfile serializes; every method builds the path from
 * BAfileName, so changing it redirects both reading and writing.
 */
using Microsoft.Win32;
using RusztPalowy.Podpora;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Path = System.IO.Path;

namespace RusztPalowy.BAkonektor
{
    public class Konektor
    {
        public bool connectionON { get; set; }       
        public bool dataIsCurrent { get; set; }
        public string BAfileName { get; set; }
        /// <summary>
        /// Starts with an empty handler so raising it needs no null check; handlers run on the UI
        /// thread because ReadXMLconnectionFileExchangeData raises it through the dispatcher.
        /// </summary>
        public event Action<ExchangeData> UpdateDataFromBA = (ExchangeData exData) => { };

        /// <summary>
        /// Last write time seen by the polling loop; its default DateTime.MinValue differs from any
        /// real file time, so an existing file is read on the first pass.
        /// </summary>
        public DateTime lastSaveFileTime { get; set; }


        public Konektor(int checkingTimeSec, UstrojPalowy UP)
        {          
            // Stored in milliseconds for Task.Delay, e.g. 5 seconds becomes 5000.
            checkingTime = checkingTimeSec*1000;
            BAfileName = "BAtest";
        }

        /// <summary>
        /// Przedział wywoułania metody
        /// </summary>
        public int checkingTime { get; set; }

        /// <summary>
        /// Cykliczna metoda i se chodzi i patrzy się czy pliki w folderze BestAbut się zmieniły
        /// </summary>
        public async Task CheckIfConnectionFileHasChanged(CancellationTokenSource tokenSource)
        {
            CancellationToken token = tokenSource.Token;

            try
            {                
                // Each pass checks the file once and then waits checkingTime; cancellation is
                // noticed either here or inside the delay.
                while (!token.IsCancellationRequested)
                {   
                    // The file checks run on a thread-pool thread and are awaited before the delay
                    // starts, so passes never overlap.
                    await Task.Run(() =>
                    {
                        // Personal resolves to the user's Documents folder on Windows; a missing
                        // folder or file just skips this pass.
                        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BestAbut\\";
                        if (Directory.Exists(folderPath))
                        {
                            string filePath = folderPath + BAfileName + ".xml";
                            if (File.Exists(filePath))
                            {
                                FileInfo plikinfo = new FileInfo(filePath);

                                if (plikinfo != null)
                                {
                                    DateTime czasModyPliku = plikinfo.LastWriteTime;

                                    // Only the timestamp is compared, so any write that changes it
                                    // triggers a read, even if the content is the same.
                                    if (!czasModyPliku.Equals(lastSaveFileTime))
                                    {
                                        // The time is recorded before reading, so a failed load is
                                        // not retried until the file is written again.
                                        lastSaveFileTime = czasModyPliku;
                                        ReadXMLconnectionFileExchangeData();
                                    }
                                }                               
                            }
                        }
                    });                    
                    // Cancelling during the wait throws TaskCanceledException, which derives from
                    // OperationCanceledException and lands in the catch below.
                    await Task.Delay(checkingTime, token);
                }

                // Reached when the loop condition sees cancellation; throwing here sends that exit
                // through the same catch, so both ways of stopping end the same way.
                if (token.IsCancellationRequested) { token.ThrowIfCancellationRequested(); } 
            }
            catch (OperationCanceledException)
            {
                // The method disposes the source it was given, so the caller must not use it again
                // after cancelling.
                tokenSource.Dispose();
            }
        }


        /// <summary>
        /// Zbiera dane płyty fundamentowej oraz rzędów pali do wymiany przez plik XML.
        /// </summary>
        private ExchangeData GiveXMLconnectionFileExchangeData(UstrojPalowy UP)
        {
            // ExchangeData's constructor already creates fundData and pilesData, so the
            // assignments below write straight into them.
            ExchangeData exData = new ExchangeData();

            exData.fundData.B = UP.fundPlate.B;
            exData.fundData.L = UP.fundPlate.L;
            // isQuadrate is true only for TypFund.czworoboczny.
            exData.fundData.isQuadrate = UP.fundPlate.fundType == TypFund.czworoboczny;
            exData.fundData.cLB = UP.fundPlate.cL_B;
            exData.fundData.cLL = UP.fundPlate.cL_L;
            exData.fundData.cPB = UP.fundPlate.cP_B;
            exData.fundData.cPL = UP.fundPlate.cP_L;
            exData.fundData.h1 = UP.fundPlate.h1;
            exData.fundData.h2 = UP.fundPlate.h2;
            exData.fundData.angle = UP.fundPlate.fundAngle;

            foreach (UkladPali pilesSet in UP.pilesSets)
            {
                PilesSetData pileSetD = new PilesSetData();

                pileSetD.nr = pilesSet.nr;

                // mF rows are always exported; all rows of a set go into one flat listOfRows in
                // the order mF, then cL, then cP.
                foreach (RzadPali mFootRow_cL in pilesSet.rowsOfPiles_mF)
                {
                    PilesRowData rowD = new PilesRowData
                    {
                        nr = mFootRow_cL.nr,
                        X0 = mFootRow_cL.X0,
                        Y = mFootRow_cL.Y,
                        dX = mFootRow_cL.dX,
                        nrOfPiles = mFootRow_cL.nrOfPiles
                    };


                    pileSetD.listOfRows.Add(rowD);
                }


                // The cL and cP rows are added only for TypFund.ceowy; for any other plate type
                // they are left out even if the lists hold rows.
                if (UP.fundPlate.fundType == TypFund.ceowy)
                {
                    foreach (RzadPali cLfootRow_cL in pilesSet.rowsOfPiles_cL)
                    {
                        PilesRowData cLrowD = new PilesRowData
                        {
                            nr = cLfootRow_cL.nr,
                            X0 = cLfootRow_cL.X0,
                            Y = cLfootRow_cL.Y,
                            dX = cLfootRow_cL.dX,
                            nrOfPiles = cLfootRow_cL.nrOfPiles
                        };


                        pileSetD.listOfRows.Add(cLrowD);
                    }

                    foreach (RzadPali cPfootRow_cL in pilesSet.rowsOfPiles_cP)
                    {
                        PilesRowData cProwD = new PilesRowData
                        {
                            nr = cPfootRow_cL.nr,
                            X0 = cPfootRow_cL.X0,
                            Y = cPfootRow_cL.Y,
                            dX = cPfootRow_cL.dX,
                            nrOfPiles = cPfootRow_cL.nrOfPiles
                        };


                        pileSetD.listOfRows.Add(cProwD);
                    }
                }

                exData.pilesData.listOfSets.Add(pileSetD);
                // fi gets the same value on every pass of the set loop, so with no pile sets it
                // keeps its default 0.
                exData.pilesData.fi = UP.fi;
            }
           


            return exData;
        }

        /// <summary>
        /// Writes to the same path the polling loop reads; since lastSaveFileTime is not updated
        /// here, a running poll will read the new file back and raise UpdateDataFromBA. If
        /// Documents\BestAbut is missing, nothing is written and no message appears.
        /// </summary>
        private void Save_TEST_BAfile(UstrojPalowy UP)
        {
            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BestAbut\\";

                if (Directory.Exists(folderPath))
                {
                    string filePath = folderPath + BAfileName + ".xml";

                    ExchangeData connectionData = GiveXMLconnectionFileExchangeData(UP);

                    bool successed = false;

                    Funkcje.SaveAsXMLFormat(connectionData, filePath, ref successed);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building or saving the data is shown in a message box instead
                // of propagating.
                MessageBox.Show("Błąd zapisu pliku testowego XML.\t" + ex.Message);
            }
        }

        /// <summary>
        /// Called on the polling loop's thread-pool thread, which is why the event is marshalled to
        /// the dispatcher.
        /// </summary>
        private void ReadXMLconnectionFileExchangeData()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BestAbut\\";

            if (Directory.Exists(folderPath))
            {
                string filePath = folderPath + BAfileName + ".xml";
                bool successed = false;
                // The load result is reported through successed, and nothing is raised unless it
                // is true.
                ExchangeData data = Funkcje.LoadFromXMLFile<ExchangeData>(filePath, ref successed);

                if (successed)
                {
                    // Invoke is synchronous, so the polling task waits until every handler has
                    // finished before it delays again; Application.Current must exist, which ties
                    // this to a running WPF application.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        UpdateDataFromBA(data);
                    })); 
                }
            }
        }
    }

    /// <summary>
    /// Element names in the file come from the XmlElement attributes, not from the property names.
    /// </summary>
    [XmlRoot("ExchangeData")]
    public class ExchangeData
    {
        [XmlElement("fund")]
        public FundData fundData { get; set; } = new FundData();
        [XmlElement("piles")]
        public SetsData pilesData { get;set; } = new SetsData();
    }


    public class FundData
    {
        [XmlElement("isQuadrate")]
        public bool isQuadrate { get; set; }
        [XmlElement("B")]
        public double B { get; set; }
        [XmlElement("L")]
        public double L { get; set; }
        [XmlElement("cLB")]
        public double cLB { get; set; }
        [XmlElement("cLL")]
        public double cLL { get; set; }
        [XmlElement("cPB")]
        public double cPB { get; set; }
        [XmlElement("cPL")]
        public double cPL { get; set; }
        [XmlElement("h1")]
        public double h1 { get; set; }
        [XmlElement("h2")]
        public double h2 { get; set; }
        [XmlElement("angle")]
        public double angle { get; set; }
    }


    public class SetsData
    {
        [XmlElement("fi")]
        public double fi { get; set; }
        /// <summary>
        /// XmlElement on a list makes XmlSerializer write each set as a repeated sets element
        /// directly under piles, with no wrapping element.
        /// </summary>
        [XmlElement("sets")]
        public List<PilesSetData> listOfSets { get; set; } = new List<PilesSetData>();
    }

    public class PilesSetData
    {
        [XmlElement("nr")]
        public int nr { get; set; }

        /// <summary>
        /// Rows likewise appear as repeated rows elements inside each set, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("rows")]
        public List<PilesRowData> listOfRows { get;set; } = new List<PilesRowData>();
    }

    /// <summary>
    /// GiveXMLconnectionFileExchangeData fills it from a RzadPali, copying nr, X0, Y, dX and
    /// nrOfPiles.
    /// </summary>
    public class PilesRowData
    {
        [XmlElement("nr")]
        public int nr { get; set; }
        [XmlElement("X0")]
        public double X0 { get; set; }
        [XmlElement("Y")]
        public double Y { get; set; }
        [XmlElement("dX")]
        public double dX { get; set; }
        [XmlElement("nrOfPiles")]
        public int nrOfPiles { get; set; }
    }
    

    public class LoadsData
    {

    }
}
