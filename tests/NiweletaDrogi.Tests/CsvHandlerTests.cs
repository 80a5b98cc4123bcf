using System.IO;
using Xunit;

namespace NiweletaDrogi.Tests;

public class CsvHandlerTests
{
    [Fact]
    public void OdczytajCsv_CzytaSekcje_IZapisWracaDoTychSamychDanych()
    {
        string plik = Path.GetTempFileName();
        string plik2 = Path.GetTempFileName();
        try
        {
            File.WriteAllLines(plik, new[]
            {
                "NazwaProjektu;Droga 1;-",
                "xStart;2000;m",
                "xEnd;3000;m",
                "yStart;100.04;m",
                "yEnd;130;m",
                "",
                "[TEREN]",
                "2000;110.5;-",
                "2500;112;-",
                "-",
                "[NIWELETA]",
                "2000;111;111.2",
                "[DODATKOWE]",
                "x;opis",
                "2100;Przepust",
            });

            var dane = CsvHandler.OdczytajCsv(plik);

            Assert.Equal("Droga 1", dane.NazwaProjektu);
            Assert.Equal((2000.0, 3000.0, 100.0, 130.0), (dane.XStart, dane.XEnd, dane.YStart, dane.YEnd));
            Assert.Equal(new[] { (2000.0, 110.5), (2500.0, 112.0) }, dane.TEREN);
            Assert.Equal(new[] { (2000.0, 111.0, 111.2) }, dane.NIWELETA);
            Assert.Equal(new[] { (2100.0, "Przepust") }, dane.DODATKOWE);

            CsvHandler.ZapiszCsv(plik2, dane);
            var odczyt = CsvHandler.OdczytajCsv(plik2);

            Assert.Equal(dane.NazwaProjektu, odczyt.NazwaProjektu);
            Assert.Equal((dane.XStart, dane.XEnd, dane.YStart, dane.YEnd), (odczyt.XStart, odczyt.XEnd, odczyt.YStart, odczyt.YEnd));
            Assert.Equal(dane.TEREN, odczyt.TEREN);
            Assert.Equal(dane.NIWELETA, odczyt.NIWELETA);
            Assert.Equal(dane.DODATKOWE, odczyt.DODATKOWE);
        }
        finally
        {
            File.Delete(plik);
            File.Delete(plik2);
        }
    }
}
