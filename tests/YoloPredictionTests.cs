using TormeLin;
using Xunit;

namespace ObdaLin.Tests
{
    public class YoloPredictionTests
    {
        private static void Box(float[] output, int index, float xc, float yc, float width, float height, float score, params float[] classScores)
        {
            new[] { xc, yc, width, height, score }.CopyTo(output, 7 * index);
            classScores.CopyTo(output, 7 * index + 5);
        }

        [Fact]
        public void GetResultsScalesLabelsAndDropsTheWeakerOverlappingBox()
        {
            var output = new float[25200 * 7];
            Box(output, 0, 320, 320, 100, 100, 0.9f, 0.2f, 0.8f);
            Box(output, 1, 330, 320, 100, 100, 0.9f, 0.3f, 0.7f);
            Box(output, 2, 100, 100, 40, 40, 0.4f, 0.9f, 0.1f);
            Box(output, 3, 500, 100, 40, 20, 0.9f, 0.95f, 0.1f);
            var prediction = new YoloPrediction { Output = output, ImageWidth = 1280, ImageHeight = 320 };

            var results = prediction.GetResults(new[] { "enemy", "gold" });

            Assert.Equal(2, results.Count);
            Assert.Equal("enemy", results[0].Label);
            Assert.Equal(0.95f, results[0].Confidence);
            Assert.Equal(new[] { 960, 45, 1040, 55 }, new[] { results[0].X1, results[0].Y1, results[0].X2, results[0].Y2 });
            Assert.Equal("gold", results[1].Label);
            Assert.Equal(new[] { 640, 160, 540, 135, 740, 185 }, new[] { results[1].CenterX, results[1].CenterY, results[1].X1, results[1].Y1, results[1].X2, results[1].Y2 });
            Assert.Single(prediction.GetResults(new[] { "enemy", "gold" }, maxResultsLimit: 1));
        }
    }
}
