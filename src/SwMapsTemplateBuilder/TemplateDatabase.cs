/*
 * Loads and saves a template stored in an SQLite file, moving rows from four tables into the
 * shared Global.Layers and Global.ProjectAttributes lists and back. The constructor opens the file
 * and ensures the tables exist. LoadTemplate replaces the global lists with the table contents.
 * SaveTemplate empties the tables and rewrites them from those lists. Two static maps translate
 * point shapes between stored upper-case names and display names. Dispose closes the connection
 * and ignores any error from doing so.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.Windows.Forms;

namespace SwMapsTemplateBuilder
{
    class TemplateDatabase : IDisposable
    {
        SQLiteConnection db;

        public TemplateDatabase(string path)
        {
            db = new SQLiteConnection(path);
            // create the tables if they don't exist
            db.CreateTable<DbAndroidMetadata>();
            db.CreateTable<DbAttributeFields>();
            db.CreateTable<DbDataLayers>();
            db.CreateTable<DbProjectAttributes>();
        }

        /// <summary>
        /// Turns a stored shape name into its display name; an unknown or null value gives null.
        /// </summary>
        public static string ToPointShape(string dbPointShape)
        {
            switch (dbPointShape)
            {
                case "CIRCLE":
                    return "Circle";
                case "SQUARE":
                    return "Square";
                case "TRIANGLE":
                    return "Triangle";
                case "CIRCLE_FILL":
                    return "Filled Circle";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does the reverse of ToPointShape; a display name outside the four known ones gives null,
        /// which SaveTemplate then stores as point_shape.
        /// </summary>
        public static string ToDbPointShape(string pointShape)
        {
            switch (pointShape)
            {
                case "Circle":
                    return "CIRCLE";
                case "Square":
                    return "SQUARE";
                case "Triangle":
                    return "TRIANGLE";
                case "Filled Circle":
                    return "CIRCLE_FILL";
                default:
                    return null;
            }
        }

        public void LoadTemplate()
        {
            // New lists are created first, so loading replaces what was in memory instead of
            // merging with it.
            Global.Layers = new List<Layer>();
            Global.ProjectAttributes = new List<string[]>();


            foreach (var dbLayer in db.Table<DbDataLayers>())
            {
                Layer layer = new Layer(dbLayer.name);
                layer.FeatureType = dbLayer.data_type;
                layer.PointShape = ToPointShape(dbLayer.point_shape);
                // Only the colour column that matches the feature type is read; for any other
                // data_type, Color is not set here.
                switch (dbLayer.data_type)
                {
                    case "Point": layer.Color = System.Drawing.Color.FromArgb(dbLayer.point_color); break;
                    case "Line": layer.Color = System.Drawing.Color.FromArgb(dbLayer.line_color); break;
                    case "Polygon": layer.Color = System.Drawing.Color.FromArgb(dbLayer.polygon_color); break;
                }
                layer.LineWidth = dbLayer.line_width;
                // Line width is clamped to 1..8, so a stored 0 becomes 1 and 12 becomes 8.
                if (layer.LineWidth < 1) { layer.LineWidth = 1; }
                if (layer.LineWidth > 8) { layer.LineWidth = 8; }
                layer.Drawn = (dbLayer.drawn != 0);
                Global.Layers.Add(layer);
            }

            foreach (var dbAtt in db.Table<DbAttributeFields>())
            {
                // Attributes are attached by layer name. A row whose item_layer matches no loaded
                // layer is dropped, and when layer names repeat, the first match gets the
                // attribute.
                var layer = Global.Layers.Where(x => x.Name == dbAtt.item_layer).FirstOrDefault();
                if (layer != null)
                {
                    Attribute att = new Attribute();
                    att.Name = dbAtt.field;
                    att.DataType = dbAtt.data_type;
                    // Choices are stored as one string joined by "||". Empty entries are removed,
                    // so "a||||b" gives two choices.
                    att.Choices = dbAtt.field_choices.Split(new string[] {"||"}, StringSplitOptions.RemoveEmptyEntries).ToList();
                    layer.Attributes.Add(att);
                }
            }

            foreach (var dbAtt in db.Table<DbProjectAttributes>())
            {
                var newAtt = new string[2];
                newAtt[0] = dbAtt.attr;
                newAtt[1] = dbAtt.value;
                // A project attribute with a null or empty name or value is skipped.
                if (newAtt[0] != null && newAtt[0] != "" && newAtt[1] != null && newAtt[1] != "")
                {
                    Global.ProjectAttributes.Add(newAtt);
                }
            }
        }

        public void SaveTemplate()
        {
            // Every table is cleared first, so the file holds only the current in-memory state;
            // android_metadata is emptied and not refilled.
            db.DeleteAll<DbAndroidMetadata>();
            db.DeleteAll<DbAttributeFields>();
            db.DeleteAll<DbDataLayers>();
            db.DeleteAll<DbProjectAttributes>();

            db.Execute("PRAGMA user_version = 4");

            foreach (var layer in Global.Layers)
            {
                DbDataLayers l = new DbDataLayers();
                l.data_type = layer.FeatureType;
                l.drawn = (layer.Drawn ? 1 : 0);
                l.label_field = "(NO LABEL)";
                // The same ARGB value goes into all three colour columns, so whichever one
                // LoadTemplate reads by feature type returns the layer's colour.
                l.line_color = layer.Color.ToArgb();
                l.line_width = layer.LineWidth;
                l.name = layer.Name;
                l.point_color = layer.Color.ToArgb();
                l.point_shape = ToDbPointShape(layer.PointShape);
                l.polygon_color = layer.Color.ToArgb();
                db.Insert(l);
                
                foreach (var attribute in layer.Attributes)
                {
                    DbAttributeFields a = new DbAttributeFields();
                    a.item_layer = layer.Name;
                    a.data_type = attribute.DataType;
                    a.field = attribute.Name;
                    a.field_choices = "";
                    foreach (var choice in attribute.Choices)
                    {
                        // For example, [a, b, c] becomes "a||b||c", which LoadTemplate splits on
                        // the same separator.
                        if (a.field_choices != "") { a.field_choices += "||"; } // separator
                        a.field_choices += choice;
                    }

                    db.Insert(a);
                }
            }

            // These rows are written as they are, without the empty-value check that LoadTemplate
            // applies; id comes from AutoIncrement.
            foreach (var pa in Global.ProjectAttributes)
            {
                DbProjectAttributes a = new DbProjectAttributes();
                a.attr = pa[0];
                a.value = pa[1];
                db.Insert(a);
            }
        }

        public void Dispose()
        {
            // Errors from Close are swallowed, so Dispose never throws from here.
            try
            {
                db.Close();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Row classes map to tables through the Table attribute, and their property names serve as
    /// column names.
    /// </summary>
    [Table("android_metadata")]
    class DbAndroidMetadata
    {
        public string locale { get; set; }
    }

    [Table("attribute_fields")]
    class DbAttributeFields
    {
        public string item_layer { get; set; }
        public string field { get; set; }
        public string data_type { get; set; }
        public string field_choices { get; set; }
    }

    [Table("data_layers")]
    class DbDataLayers
    {
        public string name { get; set; }
        public string data_type { get; set; }
        public string point_shape { get; set; }
        public int point_color { get; set; }
        public int line_color { get; set; }
        public int polygon_color { get; set; }
        public int line_width { get; set; }
        public int drawn { get; set; }
        public string label_field { get; set; }
    }

    [Table("project_attributes")]
    class DbProjectAttributes
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string attr { get; set; }
        public string value { get; set; }
    }
}
