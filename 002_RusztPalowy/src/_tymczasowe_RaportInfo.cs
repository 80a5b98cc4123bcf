namespace RusztPalowy { /* TYMCZASOWE: zastąpi RaportWord/RaportInfo */ public class RaportInfo { public RaportInfo(Grunt.PodlozeGruntowe a, Podpora.UstrojPalowy b, MainWindow c) { } } }
