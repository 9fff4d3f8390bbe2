/*
 * Holds process-wide lists of layers and project attribute rows, shared by all code.
 */
using System.Collections.Generic;


namespace SwMapsTemplateBuilder
{
    public static class Global
    {
        public static List<Layer> Layers = new List<Layer>();
        public static List<string[]> ProjectAttributes = new List<string[]>();

    }
}
