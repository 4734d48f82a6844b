namespace TormeLin
{
    /// <summary>
    /// The signed-in user, the OCR factors and the running scan figures that LogPage shows.
    /// </summary>
    public static class Config
    {
        public static string User { get; set; }

        public static int OcrXMultiplier { get; set; } = 3;
        public static int OcrYMultiplier { get; set; } = 3;
        public static int OcrGrayThreshholdWords { get; set; } = 120;

        public static long TotalScans { get; set; }
        public static long TotalContention { get; set; }
        public static long TotalIPT { get; set; }
        public static long TotalRT { get; set; }
        public static long AvgContention { get; set; }
        public static long AvgImageProcessingTime { get; set; }
        public static long AvgRecognitionTime { get; set; }
    }
}
