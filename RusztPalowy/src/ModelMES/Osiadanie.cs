namespace RusztPalowy.ModelMES {
    [System.Serializable]
    public class Osiadanie {
        public int id_wezla_podp { get; set; }

        //siła pionowa przyłożona do podpory, ponieważ można ustawić jakieś osiadanie
        //dla podpory pionowej, lub poziomej
        public double z { get; set; }
        public double y { get; set; }
        public double x { get; set; }

        /// <summary>
        /// A null support leaves id_wezla_podp at -1 and all displacements at zero, so callers can
        /// detect the unbound case.
        /// </summary>
        public Osiadanie(Podpora podpora, double z, double y=0, double x=0) {
            if (podpora != null) {
                this.id_wezla_podp = podpora.wezel.ID;
                this.z = z;
                this.y = y;
                this.x = x;
            }
            else
                this.id_wezla_podp = -1;
        }



    }
}
