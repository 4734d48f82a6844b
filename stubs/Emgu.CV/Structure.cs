// Stand-in for Emgu CV's colour types, which NuGet does not serve here: only what OCR.cs calls.
namespace Emgu.CV
{
    public interface IColor
    {
        int Dimension { get; }
    }
}

namespace Emgu.CV.Structure
{
    public struct Bgr : IColor
    {
        public int Dimension => 3;
    }

    public struct Gray : IColor
    {
        public Gray(double intensity)
        {
            Intensity = intensity;
        }

        public double Intensity { get; set; }

        public int Dimension => 1;
    }
}

namespace Emgu.CV.CvEnum
{
    public enum Inter
    {
        Cubic = 2
    }
}
