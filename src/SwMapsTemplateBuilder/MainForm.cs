/*
 * Edits the in-memory template held in Global.Layers and Global.ProjectAttributes through four
 * columns: the layer list, the selected layer's fields, that layer's attributes with the selected
 * attribute's fields, and a grid of project attributes. Selection changes go through ShowTemplate,
 * ShowLayer and ShowAttribute, which fill the editors from the model. Each editor's change event
 * goes through Edit, which writes its value straight back to the model. The shared showing flag
 * keeps these two directions apart, so filling an editor never writes to the model. The grid is
 * the exception: its rows reach Global.ProjectAttributes only when SaveTemplate runs.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SwMapsTemplateBuilder
{
    /// <summary>
    /// The main window over Global.Layers and Global.ProjectAttributes; every editor writes back
    /// to the selected layer or attribute as it is changed.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Shared by the open and save dialogs, so both list .swmt files first and can switch to
        /// all files.
        /// </summary>
        const string FileFilter = "Template files (*.swmt)|*.swmt|All files (*.*)|*.*";

        Button openButton = new Button { Text = "Open...", AutoSize = true };
        Button saveButton = new Button { Text = "Save...", AutoSize = true };
        /// <summary>
        /// Controls marked internal are the ones the tests set and read directly, as a user would.
        /// </summary>
        internal ListBox layerList = new ListBox { Dock = DockStyle.Fill };
        internal Button addLayerButton = new Button { Text = "Add layer", AutoSize = true };
        internal Button removeLayerButton = new Button { Text = "Remove layer", AutoSize = true };
        GroupBox layerGroup = new GroupBox { Text = "Layer", Dock = DockStyle.Fill };
        internal TextBox layerName = new TextBox();
        internal ComboBox featureType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        internal ComboBox pointShape = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        internal Button colorButton = new Button { Text = "Colour..." };
        /// <summary>
        /// Line widths are limited to 1 through 8; assigning Value outside that range throws, so
        /// ShowLayer needs each layer's LineWidth to lie within it.
        /// </summary>
        internal NumericUpDown lineWidth = new NumericUpDown { Minimum = 1, Maximum = 8 };
        internal CheckBox drawn = new CheckBox { Text = "Drawn", AutoSize = true };
        GroupBox attributeGroup = new GroupBox { Text = "Attributes", Dock = DockStyle.Fill };
        internal ListBox attributeList = new ListBox { Dock = DockStyle.Fill };
        internal Button addAttributeButton = new Button { Text = "Add attribute", AutoSize = true };
        internal Button removeAttributeButton = new Button { Text = "Remove attribute", AutoSize = true };
        TableLayoutPanel attributeFields = new TableLayoutPanel { Dock = DockStyle.Bottom, ColumnCount = 2, AutoSize = true };
        internal TextBox attributeName = new TextBox();
        /// <summary>
        /// Left editable, unlike the other combo boxes, so a data type can be typed as well as
        /// picked; that is why its edits are read from Text on TextChanged.
        /// </summary>
        internal ComboBox dataType = new ComboBox();
        /// <summary>
        /// Holds one choice per line; blank lines are dropped when the text is written back.
        /// </summary>
        internal TextBox choices = new TextBox { Multiline = true, Height = 100, ScrollBars = ScrollBars.Vertical };
        internal DataGridView projectGrid = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        // Set while the editors are filled from the model, so that their change events write nothing back.
        bool showing;
        /// <summary>
        /// Path of the last file opened or saved, offered as the default name in the save dialog;
        /// it is null until either has happened.
        /// </summary>
        string templatePath;

        public MainForm()
        {
            this.Text = "Template Builder";
            this.ClientSize = new Size(1000, 520);

            featureType.Items.AddRange(new object[] { "Point", "Line", "Polygon" });
            // The raw shape names are converted with TemplateDatabase.ToPointShape, and these
            // converted strings are what the combo offers and what its edits store in
            // Layer.PointShape.
            pointShape.Items.AddRange(new[] { "CIRCLE", "SQUARE", "TRIANGLE", "CIRCLE_FILL" }.Select(TemplateDatabase.ToPointShape).ToArray());
            dataType.Items.AddRange(new object[] { "Text", "Numeric", "Options", "Photo" });
            projectGrid.Columns.Add("Name", "Name");
            projectGrid.Columns.Add("Value", "Value");

            var layerFields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            AddField(layerFields, "Name", layerName);
            AddField(layerFields, "Feature type", featureType);
            AddField(layerFields, "Point shape", pointShape);
            AddField(layerFields, "Colour", colorButton);
            AddField(layerFields, "Line width", lineWidth);
            AddField(layerFields, "", drawn);
            layerGroup.Controls.Add(layerFields);
            AddField(attributeFields, "Name", attributeName);
            AddField(attributeFields, "Data type", dataType);
            AddField(attributeFields, "Choices", choices);
            // Docked controls are laid out in the reverse of the order they are added:
            // attributeFields takes the bottom edge first, the buttons sit above it, and the list,
            // added first with Fill, gets the remaining space.
            attributeGroup.Controls.Add(attributeList);
            attributeGroup.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, Controls = { addAttributeButton, removeAttributeButton } });
            attributeGroup.Controls.Add(attributeFields);
            var layersGroup = new GroupBox { Text = "Layers", Dock = DockStyle.Fill };
            layersGroup.Controls.Add(layerList);
            layersGroup.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, Controls = { addLayerButton, removeLayerButton } });
            var projectGroup = new GroupBox { Text = "Project attributes", Dock = DockStyle.Fill, Controls = { projectGrid } };
            // Four equal columns of 25 percent each; AddRange below places the four groups into
            // them from left to right.
            var columns = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4 };
            for (int i = 0; i < columns.ColumnCount; i++)
            {
                columns.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            }
            columns.Controls.AddRange(new Control[] { layersGroup, layerGroup, attributeGroup, projectGroup });
            this.Controls.Add(columns);
            // Added after the columns, so it is docked first and takes the top strip, leaving the
            // rest to the Fill panel.
            this.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Controls = { openButton, saveButton } });

            openButton.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = FileFilter })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        OpenTemplate(dialog.FileName);
                    }
                }
            };
            saveButton.Click += (s, e) =>
            {
                // Starts from the last opened or saved path, so saving again defaults to the same
                // file.
                using (var dialog = new SaveFileDialog { Filter = FileFilter, DefaultExt = "swmt", FileName = templatePath })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        SaveTemplate(dialog.FileName);
                    }
                }
            };
            layerList.SelectedIndexChanged += (s, e) => ShowLayer();
            addLayerButton.Click += (s, e) =>
            {
                // The new layer is added to the model and the list and then selected, and that
                // selection raises ShowLayer so the editors show it.
                var layer = new Layer();
                Global.Layers.Add(layer);
                layerList.Items.Add(layer);
                layerList.SelectedItem = layer;
            };
            removeLayerButton.Click += (s, e) =>
            {
                var layer = SelectedLayer;
                if (layer != null)
                {
                    // Removing the selected item leaves the list with no selection, so ShowLayer
                    // is called to clear and disable the editors; with nothing selected the click
                    // changes nothing.
                    Global.Layers.Remove(layer);
                    layerList.Items.Remove(layer);
                    ShowLayer();
                }
            };
            // Each layer editor writes through Edit, which does nothing while ShowLayer is filling
            // the editors or when no layer is selected.
            layerName.TextChanged += (s, e) => Edit(layerList, (Layer layer) => layer.Name = layerName.Text);
            featureType.SelectedIndexChanged += (s, e) => Edit(layerList, (Layer layer) => layer.FeatureType = (string)featureType.SelectedItem);
            pointShape.SelectedIndexChanged += (s, e) => Edit(layerList, (Layer layer) => layer.PointShape = (string)pointShape.SelectedItem);
            lineWidth.ValueChanged += (s, e) => Edit(layerList, (Layer layer) => layer.LineWidth = (int)lineWidth.Value);
            drawn.CheckedChanged += (s, e) => Edit(layerList, (Layer layer) => layer.Drawn = drawn.Checked);
            colorButton.Click += (s, e) =>
            {
                // SelectedLayer is read without a check because this button sits in layerGroup,
                // which ShowLayer disables whenever no layer is selected.
                using (var dialog = new ColorDialog { Color = SelectedLayer.Color })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Edit(layerList, (Layer layer) => layer.Color = dialog.Color);
                        colorButton.BackColor = dialog.Color;
                    }
                }
            };
            attributeList.SelectedIndexChanged += (s, e) => ShowAttribute();
            addAttributeButton.Click += (s, e) =>
            {
                var attribute = new Attribute();
                // As with the colour button, this button is inside attributeGroup, which is
                // enabled only while a layer is selected.
                SelectedLayer.Attributes.Add(attribute);
                attributeList.Items.Add(attribute);
                attributeList.SelectedItem = attribute;
            };
            removeAttributeButton.Click += (s, e) =>
            {
                var attribute = SelectedAttribute;
                if (attribute != null)
                {
                    SelectedLayer.Attributes.Remove(attribute);
                    attributeList.Items.Remove(attribute);
                    ShowAttribute();
                }
            };
            attributeName.TextChanged += (s, e) => Edit(attributeList, (Attribute attribute) => attribute.Name = attributeName.Text);
            dataType.TextChanged += (s, e) => Edit(attributeList, (Attribute attribute) => attribute.DataType = dataType.Text);
            // Empty and whitespace-only lines are dropped, but the kept lines are not trimmed: the
            // lines Asphalt, empty, two spaces and Gravel give Asphalt and Gravel.
            choices.TextChanged += (s, e) => Edit(attributeList, (Attribute attribute) => attribute.Choices = choices.Lines.Where(line => line.Trim() != "").ToList());

            // Fills the view from whatever Global already holds when the form is built.
            ShowTemplate();
        }

        Layer SelectedLayer
        {
            // Null when nothing is selected; every caller treats that as no layer.
            get { return layerList.SelectedItem as Layer; }
        }

        Attribute SelectedAttribute
        {
            get { return attributeList.SelectedItem as Attribute; }
        }

        /// <summary>
        /// Adds a label and its control as the next row of a two-column panel, with the control
        /// docked to fill its cell so it stretches with the column.
        /// </summary>
        static void AddField(TableLayoutPanel panel, string label, Control control)
        {
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            panel.Controls.Add(control);
        }

        public void OpenTemplate(string path)
        {
            // The database is disposed before the view is rebuilt; if loading throws, templatePath
            // and the view keep their old state.
            using (var db = new TemplateDatabase(path))
            {
                db.LoadTemplate();
            }
            templatePath = path;
            ShowTemplate();
        }

        public void SaveTemplate(string path)
        {
            // The grid is not written back as it is edited, so its rows are copied here before
            // saving. The trailing new-row placeholder is skipped, and Convert.ToString turns an
            // empty cell into an empty string.
            Global.ProjectAttributes = projectGrid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow)
                .Select(row => new[] { Convert.ToString(row.Cells[0].Value), Convert.ToString(row.Cells[1].Value) }).ToList();
            using (var db = new TemplateDatabase(path))
            {
                db.SaveTemplate();
            }
            // Set only after the save has completed.
            templatePath = path;
        }

        void ShowTemplate()
        {
            // Clearing the list drops the old selection before the layers from Global are listed
            // again.
            layerList.Items.Clear();
            layerList.Items.AddRange(Global.Layers.ToArray());
            projectGrid.Rows.Clear();
            foreach (var pa in Global.ProjectAttributes)
            {
                projectGrid.Rows.Add(pa[0], pa[1]);
            }
            // Selects the first layer, or none if there are no layers. ShowLayer is still called
            // afterwards because setting an index that does not change, such as -1 on an empty
            // list, raises no selection event.
            layerList.SelectedIndex = layerList.Items.Count > 0 ? 0 : -1;
            ShowLayer();
        }

        void ShowLayer()
        {
            // Calls raised by the editors' and lists' own events while the editors are being
            // filled return at once.
            if (showing)
            {
                return;
            }
            showing = true;
            var layer = SelectedLayer;
            // Both groups are disabled when there is no layer, and every editor is reset to an
            // empty or minimum value.
            layerGroup.Enabled = attributeGroup.Enabled = layer != null;
            layerName.Text = layer?.Name ?? "";
            featureType.SelectedItem = layer?.FeatureType;
            pointShape.SelectedItem = layer?.PointShape;
            // The layer's colour may be transparent, which a button can't show, so it is shown opaque.
            colorButton.BackColor = Color.FromArgb(255, layer?.Color ?? SystemColors.Control);
            lineWidth.Value = layer?.LineWidth ?? 1;
            drawn.Checked = layer?.Drawn ?? false;
            // Any selection event that clearing raises reaches ShowAttribute while showing is
            // still set, so it is ignored.
            attributeList.Items.Clear();
            if (layer != null)
            {
                attributeList.Items.AddRange(layer.Attributes.ToArray());
            }
            // showing has to be cleared before ShowAttribute runs; otherwise it would return at
            // once and leave the previous attribute's values in its editors.
            showing = false;
            ShowAttribute();
        }

        void ShowAttribute()
        {
            if (showing)
            {
                return;
            }
            showing = true;
            var attribute = SelectedAttribute;
            // The remove button is disabled along with the fields, so it works only on a selected
            // attribute.
            attributeFields.Enabled = removeAttributeButton.Enabled = attribute != null;
            attributeName.Text = attribute?.Name ?? "";
            dataType.Text = attribute?.DataType ?? "";
            choices.Lines = attribute?.Choices.ToArray() ?? new string[0];
            showing = false;
        }

        // Writes one editor's value into the list's selected layer or attribute and refreshes its text.
        void Edit<T>(ListBox list, Action<T> edit) where T : class
        {
            var item = list.SelectedItem as T;
            // Nothing is written while ShowLayer or ShowAttribute fills the editors, or when the
            // list has no selection.
            if (showing || item == null)
            {
                return;
            }
            edit(item);
            showing = true;
            // Putting the same object back at its index makes the ListBox read its ToString again,
            // so the list shows the edited text. showing is set around this step so that selection
            // events from the replacement do not refill the editors being typed in.
            list.Items[list.SelectedIndex] = item;
            showing = false;
        }
    }
}
