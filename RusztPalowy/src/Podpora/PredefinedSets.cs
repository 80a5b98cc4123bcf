/*
 * Builds a fixed catalogue of 40 pile layouts, from 1x1 up to 4x10. Each layout gets a name and a
 * relative image path derived from its row and column counts.
 */
using System;
using System.Collections.ObjectModel;

namespace RusztPalowy.Podpora
{
    [Serializable]
    public class PredefinedSets
    {
        public ObservableCollection<SingleSet> pileSets { get; set; }

        public PredefinedSets()
        {
            this.pileSets = new ObservableCollection<SingleSet>();
            this.CreatePredefinedSets();
        }

        private void CreatePredefinedSets()
        {
            int MAX_ROW = 4;
            int MAX_COL = 10;

            // Row-major order: 1x1 to 1x10 come first, then 2x1 onward. Counts are 1-based.
            for (int i = 0; i < MAX_ROW; i++)
            {
                for (int j = 0; j < MAX_COL; j++)
                {
                    int r = i + 1;
                    int c = j + 1;
                    SingleSet ss = new SingleSet(r, c);
                    pileSets.Add(ss);
                }
            }
        }
    }

    [Serializable]
    public class SingleSet
    {
        public string Name { get; set; }
        public string ImagePath { get; set; }
        public int nrOfRows { get; set; }
        public int nrOfCols { get; set; }
        public SingleSet(int nrOfRows, int nrOfCols)
        {
            this.nrOfRows = nrOfRows;
            this.nrOfCols = nrOfCols;
            this.Name = $"{nrOfRows}x{nrOfCols}";
            // For 2 rows and 3 columns the name is "2x3" and the image path is
            // ../Resources/UkladyPali/2x3.jpg.
            ImagePath = @"../Resources/UkladyPali/" + Name + ".jpg";
        }
    }
}
