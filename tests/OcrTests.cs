using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TormeLin;
using Xunit;

namespace ObdaLin.Tests
{
    public class OcrTests
    {
        private static readonly OCR Ocr = new OCR();

        private static Bitmap Draw(params string[] lines)
        {
            var bitmap = new Bitmap(400, 60 * lines.Length);
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font("DejaVu Sans", 24))
            {
                g.Clear(Color.White);
                for (var i = 0; i < lines.Length; i++)
                    g.DrawString(lines[i], font, Brushes.Black, 10, 10 + 60 * i);
            }
            return bitmap;
        }

        private static List<string> Words(List<string> scan) => scan.Where(w => w != "").ToList();

        [Fact]
        public void DoScanWordsReadsTheWordsInLowerCase()
        {
            Assert.Equal(new[] { "attack", "now" }, Words(Ocr.DoScanWords(Draw("Attack Now"))));
        }
    }
}
