/*
 * Models one template layer with its name, attribute list, feature type, point shape, colour and
 * line width. Both constructors start it as a circle point layer with a random colour and line
 * width. The parameterless constructor names it with the lowest free "Layer N", found by scanning
 * Global.Layers, so that list must hold the existing layers first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SwMapsTemplateBuilder
{
    public class Layer
    {
        public string Name { get; set; }
        public List<Attribute> Attributes = new List<Attribute>();
        public string FeatureType { get; set; }
        public string PointShape { get; set; }
        public Color Color { get; set; } = Color.Blue;
        public int LineWidth { get; set; }
        public bool Drawn { get; set; }
        // Constructors
        public Layer()
        {
            this.Name = NextLayerName();
            this.Attributes = new List<Attribute>();
            this.FeatureType = "Point";
            this.PointShape = "Circle";
            this.Color = RandomColor();
            this.LineWidth = RandomLineWidth();
        }

        public Layer(string name)
        {
            this.Name = name;
            this.Attributes = new List<Attribute>();
            this.FeatureType = "Point";
            this.PointShape = "Circle";
            this.Color = RandomColor();
            this.LineWidth = RandomLineWidth();
        }
        public static int RandomLineWidth()
        {
            Random rnd = new Random();
            // The upper bound is exclusive, so widths run from 1 to 8.
            return rnd.Next(1, 9);
        }
        public static Color RandomColor()
        {
            var random = new Random();
            var colours = Enum.GetValues(typeof(KnownColor));
            // Any KnownColor member, system colours included, may be chosen.
            return Color.FromKnownColor((KnownColor)colours.GetValue(random.Next(colours.Length)));
        }
        public static string NextLayerName()
        {
            int layerNumber = 1;
            bool foundName;
            // The scan restarts after each match, so list order doesn't matter: with "Layer 2" and
            // "Layer 1" present, the first pass hits 1, the second hits 2, and the third finds
            // none, returning "Layer 3".
            do
            {
                foundName = false;
                foreach (Layer layer in Global.Layers)
                {
                    if (layer.Name == string.Format("Layer {0}", layerNumber))
                    {
                        foundName = true;
                        layerNumber++;
                        break;
                    }
                }
            } while (foundName);
            return string.Format("Layer {0}", layerNumber);
        }
        public override string ToString()
        {
            string source;
            if (Drawn)
            {
                source = "Drawn";
            }
            else
            {
                source = "GPS";
            }
            // For example, "Layer 1 (Point, GPS)".
            return string.Format("{0} ({1}, {2})", Name, FeatureType, source);
        }

    }
}
