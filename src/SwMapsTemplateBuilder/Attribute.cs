/*
 * Describes one layer attribute with a name, a data type and a list of choices, and shows itself
 * as "Name (DataType)" in lists.
 */
using System;
using System.Collections.Generic;

namespace SwMapsTemplateBuilder
{
    public class Attribute
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public List<string> Choices = new List<string>();

        public Attribute()
        {
            Name = "Attribute";
            DataType = "Text";
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, DataType);
        }
    }
}
