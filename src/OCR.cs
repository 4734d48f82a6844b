using log4net;
using System;
using Emgu.CV;
using System.IO;
using System.Linq;
using System.Reflection;
using Tesseract;
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV.Structure;
using System.Diagnostics;
using System.Collections.Generic;

namespace TormeLin
{
    public class OCR
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //-- Tesseract wants an exclusive object
        private TesseractEngine _tesseract;
        /// <summary>
        /// Serialises scans so only one thread uses the shared engine at a time.
        /// </summary>
        private object _scanLock = new object();

        public OCR()
        {
            Log.Info("Creating tesseract instance");
            _tesseract = new TesseractEngine(@"./tessdata", "eng", EngineMode.LstmOnly);
            _tesseract.DefaultPageSegMode = PageSegMode.SparseText;
        }

        /// <summary>
        /// True limits recognition to digits, space, dot and comma; false restores letters, digits
        /// and common punctuation.
        /// </summary>
        public void SetDigitsMode(bool mode)
        {
            if (mode)
            {
                _tesseract.SetVariable("tessedit_char_blacklist", "!?@#$%&*()<>_-+=/:;'\"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
                _tesseract.SetVariable("tessedit_char_whitelist", " .,0123456789");
            }
            else
            {
                _tesseract.SetVariable("tessedit_char_blacklist", "");
                _tesseract.SetVariable("tessedit_char_whitelist", " !?@#$%&*()<>_-+=/:;'\"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz.,0123456789");
            }
        }

        /// <summary>
        /// Always scans as a single line with the threshold inverted, whatever invert is given.
        /// </summary>
        public List<string> DoScanWord(Bitmap bitmap, string purpose = "General scan", bool
                    applyMask = false, int left = 0, int top = 0, int right = 100, int bottom = 100, bool
                    overrideThresh = false, int overrideVal = 120, bool invert = false)
        {
            return DoScanWords(bitmap, purpose, applyMask, left, top, right, bottom, overrideThresh, overrideVal, true, PageSegMode.SingleLine);
        }

        /// <summary>
        /// Digits mode is on only for this one scan and is switched back afterwards; both switches
        /// hold the scan lock, so other scans never see digits mode.
        /// </summary>
        public List<string> DoScanNumbers(Bitmap bitmap, string purpose = "General scan", bool
                    applyMask = false, int left = 0, int top = 0, int right = 100, int bottom = 100, bool
                    overrideThresh = false, int overrideVal = 120, bool invert = false, PageSegMode psm = PageSegMode.Auto)
        {
            lock (_scanLock)
            {
                SetDigitsMode(true);
                var result = DoScanWords(bitmap, purpose, applyMask, left, top, right, bottom, overrideThresh, overrideVal, invert, psm);
                SetDigitsMode(false);
                return result;
            }
        }

        /// <summary>
        /// Crops, converts to gray, upscales, smooths and thresholds the image, then runs it
        /// through Tesseract. Returns lowercase words; on failure it returns an empty list.
        /// </summary>
        public List<string> DoScanWords(Bitmap bitmap, string purpose = "General scan", bool 
                    applyMask = false, int left = 0, int top = 0, int right = 100, int bottom = 100, bool
                    overrideThresh = false, int overrideVal = 120, bool invert = false, PageSegMode psm = PageSegMode.Auto)
        {   
            Bitmap bm = bitmap;
            var result = new List<string>();
            var perf = new Perf();
            perf.ContentionStart();
            lock (_scanLock)
            {
                perf.ContentionPassed();
                
                Image<Bgr, Byte> bgrImage = null;
                Image<Gray, float> resizedImage = null;
                Image<Gray, float> smoothedImage = null;
                Image<Gray, float> grayImage = null;
                Image<Gray, float> binaryImage = null;
                Bitmap outBitmap = null;

                try
                {
                    // The default 0,0,100,100 means no crop; e.g. 10,20,110,60 takes a 100x40
                    // region starting at (10,20).
                    if (left != 0 || top != 0 || right != 100 || bottom != 100)
                        bm = bm.Clone(new Rectangle(left, top, right - left, bottom - top), bm.PixelFormat);

                    bgrImage = bm.ToImage<Bgr, Byte>();
                    grayImage = bgrImage.Convert<Gray, float>();
                    bgrImage.Dispose();

                    bgrImage = null;
                    // Cubic upscale by the configured factors; e.g. a 50x20 crop with factors 3
                    // and 2 becomes 150x40.
                    resizedImage = grayImage.Resize(bm.Width * Config.OcrXMultiplier, bm.Height * Config.OcrYMultiplier, Emgu.CV.CvEnum.Inter.Cubic, false);
                    grayImage.Dispose();

                    grayImage = null;
                    // The bilateral filter reduces noise while keeping glyph edges sharp before
                    // thresholding.
                    smoothedImage = resizedImage.SmoothBilateral(3, 75, 75);
                    resizedImage.Dispose();

                    resizedImage = null;
                    var thv = Config.OcrGrayThreshholdWords;
                    if (overrideThresh)
                        thv = overrideVal;

                    // Pixels brighter than thv become 255 and the rest 0; inverting swaps the two.
                    if (invert)
                        binaryImage = smoothedImage.ThresholdBinaryInv(new Gray(thv), new Gray(255));
                    else
                        binaryImage = smoothedImage.ThresholdBinary(new Gray(thv), new Gray(255));

                    smoothedImage.Dispose();
                    smoothedImage = null;

                    outBitmap = binaryImage.ToBitmap();
                    binaryImage.Dispose();
                    binaryImage = null;

                    // An in-memory TIFF turns the bitmap into a Pix that Tesseract can read.
                    var memStream = new MemoryStream();
                    outBitmap.Save(memStream, System.Drawing.Imaging.ImageFormat.Tiff);
                    var byts = memStream.ToArray();
                    memStream.Close();
                    memStream.Dispose();
                    outBitmap.Dispose();
                    outBitmap = null;

                    var pix = Pix.LoadTiffFromMemory(byts);

                    perf.ScanStart();

                    var page = _tesseract.Process(pix, psm);
                    // Spaces and newlines both end a word, so words on adjacent lines stay apart;
                    // repeated separators yield empty entries.
                    result = new string((page.GetText()?.ToLowerInvariant() ?? "").Where(c => char.IsLetterOrDigit(c) || c == ' ' || c == '\n').ToArray()).Split(' ', '\n').ToList();
                    page.Dispose();

                    perf.ScanFinished();

                    pix.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Error("OCR EXCEPTION: " + ex.Message);
                }
                finally
                {
                    // Frees the cropped copy and whatever intermediate image an exception left alive.
                    // Each step sets a variable to null once it is disposed, so nothing is freed twice.
                    if (bgrImage != null)
                        bgrImage.Dispose();
                    if (resizedImage != null)
                        resizedImage.Dispose();
                    if (smoothedImage != null)
                        smoothedImage.Dispose();
                    if (grayImage != null)
                        grayImage.Dispose();
                    if (binaryImage != null)
                        binaryImage.Dispose();
                    if (outBitmap != null)
                        outBitmap.Dispose();
                    if (bm != bitmap)
                        bm.Dispose();
                }
                perf.Done();
                return result;
            }
        }

        /// <summary>
        /// Matches are exact and case-sensitive, so keywords should be lowercase to match the scan
        /// output.
        /// </summary>
        public static bool AnyKeywords(List<string> screenWords, List<string> keywords)
        {
            return screenWords.Any(keywords.Contains);
        }

        /// <summary>
        /// An empty keyword list gives true.
        /// </summary>
        public static bool AllKeywords(List<string> screenWords, List<string> keywords)
        {
            return keywords.All(screenWords.Contains);
        }

        /// <summary>
        /// Times a single scan. Time spent neither waiting for the lock nor recognising counts as
        /// image processing; e.g. 500 ms total, 100 waiting and 300 recognising leaves 100.
        /// </summary>
        class Perf
        {
            private Stopwatch _w = new Stopwatch();
            private long _cs;
            private long _cf;
            private long _contention;
            private long _ss;
            private long _sf;
            private long _scanTime;

            public Perf()
            {
                _w.Start();
            }

            public void ContentionStart()
            {
                _cs = _w.ElapsedMilliseconds;
            }

            public void ContentionPassed()
            {
                _cf = _w.ElapsedMilliseconds;
                _contention = _cf - _cs;
            }

            public void ScanStart()
            {
                _ss = _w.ElapsedMilliseconds;
            }

            public void ScanFinished()
            {
                _sf = _w.ElapsedMilliseconds;
                _scanTime += _sf - _ss;
            }

            public void Done()
            {
                var done = _w.ElapsedMilliseconds;
                _w.Stop();
                Config.TotalScans += 1;
                Config.TotalContention += _contention;
                Config.TotalIPT += done - _contention - _scanTime; 
                Config.TotalRT += _scanTime;

                // Long division truncates the averages to whole milliseconds.
                Config.AvgContention = Config.TotalContention / Config.TotalScans;
                Config.AvgImageProcessingTime = Config.TotalIPT / Config.TotalScans;
                Config.AvgRecognitionTime = Config.TotalRT / Config.TotalScans;
            }
        }
    }
}
