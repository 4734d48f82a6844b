/*
 * Turns the raw output of a YOLO-style detection model, read through ML.NET column mappings, into
 * labelled boxes in image pixels. GetResults walks 25200 candidate rows and drops those whose
 * objectness is at or below the score threshold. It scales the remaining rows' 640x640 model
 * coordinates to the image size and picks each row's best class. ApplyNMS then keeps the
 * highest-confidence boxes, dropping any that overlap an already kept box by more than the IoU
 * threshold, up to a result limit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.ML.Data;

namespace TormeLin
{
    public class YoloPrediction
    {
        /// <summary>
        /// Flat buffer of 25200 rows of 85 values; since the stride is classes.Length + 5, rows
        /// line up only when 80 class names are passed.
        /// </summary>
        [VectorType(1, 25200, 85)]
        [ColumnName("output0")] public float[] Output { get; set; }
        [ColumnName("width")] public float ImageWidth { get; set; }
        [ColumnName("height")] public float ImageHeight { get; set; }

        public List<YoloResult> GetResults(string[] classes, int maxResultsLimit=10, float scoreThreshold = .5f, float nmsThreshold = .5f)
        {
            var numClasses = classes.Length;
            var stride = numClasses + 5;
            var naturalImageWidth = 640f;
            var naturalImageHeight = 640f;
            // Model coordinates are in 640x640 space, and dividing by the ratio rescales them. For
            // a 1280-wide image ratioX is 0.5, so xc 320 with width 100 gives x1 = 270 / 0.5 = 540
            // and x2 = 740.
            var ratioX = naturalImageWidth / ImageWidth;
            var ratioY = naturalImageHeight / ImageHeight;
            var pred = Output;
            var results = new List<YoloResult>();
            for (var box_offset = 0; box_offset < 25200; box_offset++)
            {
                var arrayIndexBase = stride * box_offset;
                // Row layout: centre x, centre y, width, height, objectness, then one score per
                // class.
                if (pred[arrayIndexBase + 4] <= scoreThreshold) continue;
                float xc = pred[arrayIndexBase];
                float yc = pred[arrayIndexBase + 1];
                float width = pred[arrayIndexBase + 2];
                float height = pred[arrayIndexBase + 3];
                int x1 = (int)((xc - width / 2) / ratioX);
                int y1 = (int)((yc - height / 2) / ratioY);
                int x2 = (int)((xc + width / 2) / ratioX);
                int y2 = (int)((yc + height / 2) / ratioY);
                var maxConf = pred[arrayIndexBase + 5];
                var maxConfidenceClass = 0;
                var area = (x2 - x1) * (y2 - y1);
                // The strict comparison keeps the lower class index on ties; the reported
                // Confidence is this class score, not multiplied by objectness.
                for (var i = 1; i < numClasses; i++)
                {
                    var classConf = pred[arrayIndexBase + 5 + i];
                    if (classConf <= maxConf) continue;
                    maxConf = classConf;
                    maxConfidenceClass = i;
                }
                var res = new YoloResult()
                {
                    CenterX = (int)(xc/ratioX),
                    CenterY = (int)(yc/ratioY),
                    X1 = x1,
                    X2 = x2,
                    Y1 = y1,
                    Y2 = y2,
                    Area = area,
                    ClassColor = _classColors[maxConfidenceClass % _classColors.Length],
                    Confidence = maxConf,
                    Label = classes[maxConfidenceClass]
                };
                results.Add(res);
            }
            return ApplyNMS(results, maxResultsLimit, nmsThreshold);
        }
        /// <summary>
        /// Greedy non-maximum suppression over the boxes sorted by descending Confidence, with
        /// activeCellFlags indexed by sorted position. Each still-active box is kept and suppresses
        /// later boxes whose IoU with it is above the threshold. It stops after maxResultsLimit
        /// kept boxes, and an empty input gives an empty list.
        /// </summary>
        private List<YoloResult> ApplyNMS(List<YoloResult> boxes, int maxResultsLimit, float nmsThreshold)
        {
            var res = new List<YoloResult>();
            var boxCount = boxes.Count;
            bool[] activeCellFlags = boxes.Select(b => true).ToArray();
            var sortedBoxes = boxes.Select((b, i) => new { Box = b, Index = i })
                .OrderByDescending(b => b.Box.Confidence).ToList();
            for (var i = 0; i < boxes.Count; i++)
            {
                if (activeCellFlags[i] == true)
                {
                    var boxA = sortedBoxes[i].Box;
                    res.Add(boxA);
                    if (res.Count >= maxResultsLimit) break;
                    for(var j =i+1; j<boxes.Count; j++)
                    {
                        if (activeCellFlags[j] == true)
                        {
                            var boxB = sortedBoxes[j].Box;
                            if (IntersectionOverUnion(boxA, boxB) > nmsThreshold)
                            {
                                activeCellFlags[j] = false;
                                // boxCount counts boxes not yet suppressed; once it reaches zero
                                // both loops end early.
                                boxCount--;
                                if (boxCount <= 0 ) break;
                            }
                        }
                    } // end j
                    if (boxCount <= 0) break;
                }            
            } // end i
            return res;

        }

        private float IntersectionOverUnion(YoloResult resA, YoloResult resB)
        {
            // Boxes with zero or negative area give IoU 0. Two 10x10 boxes offset by 5 in x
            // intersect in 50 with a union of 150, giving about 0.33; for disjoint boxes Math.Max
            // clamps the intersection to 0.
            if (resA.Area <= 0 || resB.Area <=0) return 0f;
            var intersectionX1 = Math.Max(resA.X1, resB.X1);
            var intersectionY1 = Math.Max(resA.Y1, resB.Y1);
            var intersectionX2 = Math.Min(resA.X2, resB.X2);
            var intersectionY2 = Math.Min(resA.Y2, resB.Y2);
            var intersectionArea = Math.Max(intersectionY2 - intersectionY1, 0) * Math.Max(intersectionX2 - intersectionX1, 0);
            // The integer intersection is divided by a float sum, so the result is a fractional
            // ratio rather than an integer quotient.
            return intersectionArea / (resA.Area + resB.Area - intersectionArea);
        }

        /// <summary>
        /// The class index modulo 21 picks the colour, so class 21 reuses Khaki.
        /// </summary>
        private static Color[] _classColors =
        {
            Color.Khaki ,Color.Fuchsia, Color.Silver, Color.RoyalBlue, Color.Green, Color.DarkOrange,
            Color.Purple, Color.Gold, Color.Red, Color.Aquamarine, Color.Lime, Color.AliceBlue, Color.Sienna,
            Color.Orchid, Color.Tan, Color.LightPink, Color.Yellow, Color.HotPink, Color.OliveDrab, Color.SandyBrown, Color.DarkTurquoise
        };
    }

    public class YoloResult
    {
        public int CenterX, CenterY, X1, Y1, X2, Y2;
        public float Area;
        public string Label;
        public Color ClassColor;
        public float Confidence;
    }
}
