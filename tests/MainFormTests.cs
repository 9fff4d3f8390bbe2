/*
 * Drives MainForm through its internal controls the way a user would, then checks both the
 * displayed list texts and the shared Global model. NewForm empties Global.Layers and
 * Global.ProjectAttributes before building each form, so every test starts from an empty template.
 * It also shows the form so that its controls exist before events are raised. The tests cover
 * adding, editing and removing layers and attributes, and a save to a temporary file followed by
 * an open in a fresh form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SwMapsTemplateBuilder;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        static MainForm NewForm()
        {
            Global.Layers = new List<Layer>();
            Global.ProjectAttributes = new List<string[]>();
            var form = new MainForm();
            form.Show();
            return form;
        }

        static string[] Listed(MainForm form)
        {
            // Each entry's ToString, which is the text the ListBox displays.
            return form.layerList.Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        [Fact]
        public void AddLayerListsAndSelectsEachNewLayer()
        {
            using (var form = NewForm())
            {
                form.addLayerButton.PerformClick();
                form.addLayerButton.PerformClick();

                // New layers are numbered in order and listed as name, feature type and GPS until
                // Drawn is set.
                Assert.Equal(new[] { "Layer 1 (Point, GPS)", "Layer 2 (Point, GPS)" }, Listed(form));
                // The add button selects the layer it adds, so the editors show the second layer.
                Assert.Same(Global.Layers[1], form.layerList.SelectedItem);
                Assert.Equal("Layer 2", form.layerName.Text);
            }
        }

        [Fact]
        public void EditingTheFieldsChangesTheSelectedLayerAndItsListText()
        {
            using (var form = NewForm())
            {
                form.addLayerButton.PerformClick();
                form.addLayerButton.PerformClick();
                // The first layer is made fully transparent before it is selected, so the last
                // assertion can check that the colour button shows it opaque.
                Global.Layers[0].Color = Color.Transparent;
                // Selecting the layer fills the editors while showing is set, so only the
                // assignments below write to the model.
                form.layerList.SelectedIndex = 0;

                form.layerName.Text = "Roads";
                form.featureType.SelectedItem = "Line";
                // Filled Circle is one of the names the point shape combo offers after conversion.
                form.pointShape.SelectedItem = "Filled Circle";
                form.lineWidth.Value = 7;
                form.drawn.Checked = true;

                Layer layer = Global.Layers[0];
                Assert.Equal(new object[] { "Roads", "Line", "Filled Circle", 7, true },
                    new object[] { layer.Name, layer.FeatureType, layer.PointShape, layer.LineWidth, layer.Drawn });
                // Only the edited layer's list text changes; setting Drawn turns GPS into Drawn in
                // that text.
                Assert.Equal(new[] { "Roads (Line, Drawn)", "Layer 2 (Point, GPS)" }, Listed(form));
                Assert.Equal(255, form.colorButton.BackColor.A);
            }
        }

        [Fact]
        public void RemoveLayerFreesItsNameAndDoesNothingWithoutASelection()
        {
            using (var form = NewForm())
            {
                form.addLayerButton.PerformClick();
                form.addLayerButton.PerformClick();
                form.layerList.SelectedIndex = 0;
                form.removeLayerButton.PerformClick();
                // With the selection cleared, the second click must leave the list and the model
                // as they are.
                form.layerList.SelectedIndex = -1;
                form.removeLayerButton.PerformClick();

                Assert.Equal(new[] { "Layer 2 (Point, GPS)" }, Listed(form));
                Assert.Single(Global.Layers);
                form.addLayerButton.PerformClick();
                // The removed layer's name is reused for the next layer, even though that layer
                // goes at the end of the list.
                Assert.Equal("Layer 1", Global.Layers[1].Name);
            }
        }

        [Fact]
        public void AttributeEditorsFillTheSelectedLayersAttribute()
        {
            using (var form = NewForm())
            {
                form.addLayerButton.PerformClick();
                form.addAttributeButton.PerformClick();
                form.attributeName.Text = "Surface";
                form.dataType.Text = "Options";
                // The empty line and the spaces-only line between the two choices must be dropped.
                form.choices.Text = "Asphalt\r\n\r\n  \r\nGravel\r\n";

                var attribute = Assert.Single(Global.Layers[0].Attributes);
                Assert.Equal("Surface (Options)", attribute.ToString());
                Assert.Equal(new[] { "Asphalt", "Gravel" }, attribute.Choices);
                Assert.Equal("Surface (Options)", form.attributeList.Items[0].ToString());
                form.removeAttributeButton.PerformClick();
                Assert.Empty(Global.Layers[0].Attributes);
                Assert.Empty(form.attributeList.Items);
            }
        }

        [Fact]
        public void SaveTakesTheGridAndOpenInANewFormShowsItAllAgain()
        {
            // A fresh temporary file, which SaveTemplate writes the template into.
            string path = Path.GetTempFileName();
            using (var form = NewForm())
            {
                form.addLayerButton.PerformClick();
                form.addLayerButton.PerformClick();
                // Adding selects the new layer, so Drawn and the attribute below both go to the
                // second layer.
                form.drawn.Checked = true;
                form.addAttributeButton.PerformClick();
                form.choices.Text = "a\r\nb";
                form.projectGrid.Rows.Add("Surveyor", "Ann");
                form.projectGrid.Rows.Add("Region", "North");
                // Saving copies the grid rows into Global.ProjectAttributes, without the new-row
                // placeholder, as the next assertion checks.
                form.SaveTemplate(path);
                Assert.Equal(new[] { new[] { "Surveyor", "Ann" }, new[] { "Region", "North" } }, Global.ProjectAttributes);
            }

            // NewForm empties Global again, so anything the second form shows must come from the
            // file.
            using (var form = NewForm())
            {
                form.OpenTemplate(path);

                Assert.Equal(new[] { "Layer 1 (Point, GPS)", "Layer 2 (Point, Drawn)" }, Listed(form));
                // Opening selects the first layer and shows it.
                Assert.Equal("Layer 1", form.layerName.Text);
                form.layerList.SelectedIndex = 1;
                // An attribute left unedited keeps the name Attribute and the type Text.
                Assert.Equal("Attribute (Text)", Assert.Single(form.attributeList.Items.Cast<object>()).ToString());
                form.attributeList.SelectedIndex = 0;
                Assert.Equal(new[] { "a", "b" }, form.choices.Lines);
                Assert.Equal(new[] { "Surveyor", "Ann", "Region", "North" },
                    form.projectGrid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Where(row => !row.IsNewRow)
                        .SelectMany(row => new[] { row.Cells[0].Value, row.Cells[1].Value }));
            }
            File.Delete(path);
        }
    }
}
