/*
 * Tests TemplateDatabase through the Global lists it saves from and loads into. One test saves two
 * layers with their attributes and project attributes, clears Global and loads them back. Another
 * writes raw rows into a fresh file with sqlite-net and checks how loading reads colours, widths,
 * flags, shapes, choices, and rows that are orphaned or incomplete. A third checks how
 * Layer.NextLayerName picks the number for a new layer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using SQLite;
using SwMapsTemplateBuilder;
using Xunit;
using Attribute = SwMapsTemplateBuilder.Attribute;

namespace Tests
{
    public class TemplateDatabaseTests
    {
        [Fact]
        public void SaveThenLoadGivesBackLayersAttributesAndProjectAttributes()
        {
            string path = Path.GetTempFileName();
            var roads = new Layer("Roads") { FeatureType = "Line", PointShape = "Square", Color = Color.FromArgb(255, 10, 20, 30), LineWidth = 3, Drawn = true };
            var surface = new Attribute { Name = "Surface", DataType = "Options" };
            surface.Choices.AddRange(new[] { "Asphalt", "Gravel" });
            roads.Attributes.Add(surface);
            roads.Attributes.Add(new Attribute { Name = "Photo", DataType = "Photo" });
            // An alpha of 128 and the highest width, 8, must both come back unchanged.
            var wells = new Layer("Wells") { FeatureType = "Point", PointShape = "Filled Circle", Color = Color.FromArgb(128, 200, 0, 0), LineWidth = 8 };
            Global.Layers = new List<Layer> { roads, wells };
            Global.ProjectAttributes = new List<string[]> { new[] { "Surveyor", "Ann" }, new[] { "Region", "North" } };
            using (var db = new TemplateDatabase(path))
            {
                db.SaveTemplate();
            }
            Global.Layers = new List<Layer>();
            Global.ProjectAttributes = new List<string[]>();

            using (var db = new TemplateDatabase(path))
            {
                db.LoadTemplate();
            }

            Assert.Equal(2, Global.Layers.Count);
            Layer line = Global.Layers[0], point = Global.Layers[1];
            // Colours are compared through ToArgb because Color equality also compares the
            // colour's name and kind, not only its value.
            Assert.Equal(new object[] { "Roads", "Line", "Square", Color.FromArgb(255, 10, 20, 30).ToArgb(), 3, true },
                new object[] { line.Name, line.FeatureType, line.PointShape, line.Color.ToArgb(), line.LineWidth, line.Drawn });
            // Drawn was never set for this layer, so it must load as false.
            Assert.Equal(new object[] { "Wells", "Point", "Filled Circle", Color.FromArgb(128, 200, 0, 0).ToArgb(), 8, false },
                new object[] { point.Name, point.FeatureType, point.PointShape, point.Color.ToArgb(), point.LineWidth, point.Drawn });
            Assert.Equal(new[] { "Surface (Options)", "Photo (Photo)" }, line.Attributes.ConvertAll(a => a.ToString()));
            Assert.Equal(new[] { "Asphalt", "Gravel" }, line.Attributes[0].Choices);
            // An attribute saved without choices loads with an empty list.
            Assert.Empty(line.Attributes[1].Choices);
            Assert.Empty(point.Attributes);
            Assert.Equal(new[] { new[] { "Surveyor", "Ann" }, new[] { "Region", "North" } }, Global.ProjectAttributes);
            File.Delete(path);
        }

        [Fact]
        public void LoadAppliesItsRulesToRowsInTheFile()
        {
            string path = Path.GetTempFileName();
            // Creating and disposing a TemplateDatabase leaves a file with the tables that the raw
            // inserts below need.
            new TemplateDatabase(path).Dispose();
            using (var db = new SQLiteConnection(path))
            {
                db.Insert(new DbDataLayers { name = "P", data_type = "Point", point_shape = "CIRCLE", point_color = 11, line_color = 12, polygon_color = 13, line_width = 0 });
                db.Insert(new DbDataLayers { name = "L", data_type = "Line", point_shape = "STAR", point_color = 21, line_color = 22, polygon_color = 23, line_width = 12, drawn = 5 });
                db.Insert(new DbDataLayers { name = "G", data_type = "Polygon", point_color = 31, line_color = 32, polygon_color = 33, line_width = 4 });
                // The empty pieces between the separators are dropped, leaving the choices a and
                // b.
                db.Insert(new DbAttributeFields { item_layer = "P", field = "Kind", data_type = "Options", field_choices = "a||||b" });
                // This attribute names a layer that does not exist, so it is dropped, and the line
                // and polygon layers stay without attributes.
                db.Insert(new DbAttributeFields { item_layer = "Gone", field = "Lost", data_type = "Text", field_choices = "" });
                // Rows with an empty name or a null value are dropped, leaving only Region.
                db.Insert(new DbProjectAttributes { attr = "", value = "no name" });
                db.Insert(new DbProjectAttributes { attr = "no value", value = null });
                db.Insert(new DbProjectAttributes { attr = "Region", value = "North" });
            }

            using (var db = new TemplateDatabase(path))
            {
                db.LoadTemplate();
            }

            Assert.Equal(new[] { 11, 22, 33 }, Global.Layers.ConvertAll(l => l.Color.ToArgb()));
            Assert.Equal(new[] { 1, 8, 4 }, Global.Layers.ConvertAll(l => l.LineWidth));
            Assert.Equal(new[] { false, true, false }, Global.Layers.ConvertAll(l => l.Drawn));
            // Only the point layer with a known shape keeps one, converted to Circle; the star
            // shape and the missing shape both give null.
            Assert.Equal(new[] { "Circle", null, null }, Global.Layers.ConvertAll(l => l.PointShape));
            Assert.Equal(new[] { "a", "b" }, Assert.Single(Global.Layers[0].Attributes).Choices);
            Assert.Empty(Global.Layers[1].Attributes);
            Assert.Empty(Global.Layers[2].Attributes);
            Assert.Equal(new[] { new[] { "Region", "North" } }, Global.ProjectAttributes);
            File.Delete(path);
        }

        [Fact]
        public void NextLayerNameIsTheLowestFreeNumberInAnyOrder()
        {
            // With 1 and 3 taken, the lowest free number is 2.
            Global.Layers = new List<Layer> { new Layer("Layer 1"), new Layer("Layer 3") };
            Assert.Equal("Layer 2", Layer.NextLayerName());
            // Names that do not follow the numbering and the list's order are ignored: 1, 2 and 4
            // are taken, so 3 is next.
            Global.Layers = new List<Layer> { new Layer("Layer 2"), new Layer("Roads"), new Layer("Layer 1"), new Layer("Layer 4") };
            Assert.Equal("Layer 3", Layer.NextLayerName());
        }
    }
}
