using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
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

        [Fact]
        public void DoScanWordsKeepsWordsOnAdjacentLinesApart()
        {
            Assert.Equal(new[] { "attack", "now", "gold", "42" }, Words(Ocr.DoScanWords(Draw("Attack now", "Gold 42"))));
        }

        [Fact]
        public void DoScanNumbersReadsDigitsOnlyAndRestoresLetters()
        {
            Assert.Equal(new[] { "42" }, Words(Ocr.DoScanNumbers(Draw("Gold 42"))));
            Assert.Equal(new[] { "gold", "42" }, Words(Ocr.DoScanWords(Draw("Gold 42"))));
        }

        [Fact]
        public void AWordScanKeepsLettersWhileANumberScanWaitsForTheEngine()
        {
            var scanLock = typeof(OCR).GetField("_scanLock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ocr);
            Thread numbers;
            List<string> words;
            lock (scanLock)
            {
                numbers = new Thread(() => Ocr.DoScanNumbers(Draw("Gold 42")));
                numbers.Start();
                while (numbers.ThreadState != ThreadState.WaitSleepJoin)
                    Thread.Sleep(10);
                words = Words(Ocr.DoScanWords(Draw("Gold 42")));
            }
            numbers.Join();
            Assert.Equal(new[] { "gold", "42" }, words);
        }

        [Fact]
        public void DoScanWordsReadsOnlyTheCropAndGivesNothingForACropOutsideTheBitmap()
        {
            Assert.Equal(new[] { "gold", "42" }, Words(Ocr.DoScanWords(Draw("Attack now", "Gold 42"), left: 0, top: 60, right: 400, bottom: 120)));
            Assert.Empty(Ocr.DoScanWords(Draw("Gold 42"), left: 300, top: 0, right: 500, bottom: 60));
        }

        [Fact]
        public void EachScanAddsToTheScanCount()
        {
            var before = Config.TotalScans;
            Ocr.DoScanWords(Draw("Gold 42"));
            Ocr.DoScanWords(Draw("Gold 42"), left: 300, top: 0, right: 500, bottom: 60);
            Assert.Equal(before + 2, Config.TotalScans);
        }

        [Fact]
        public void KeywordsMatchAnyOrAll()
        {
            var screen = new List<string> { "attack", "now" };
            Assert.True(OCR.AnyKeywords(screen, new List<string> { "gold", "now" }));
            Assert.False(OCR.AnyKeywords(screen, new List<string> { "gold" }));
            Assert.True(OCR.AllKeywords(screen, new List<string> { "now", "attack" }));
            Assert.False(OCR.AllKeywords(screen, new List<string> { "now", "gold" }));
        }
    }
}
