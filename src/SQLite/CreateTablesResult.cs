/*
 * Holds an initially empty map from type to integer that only code in the same assembly can
 * create.
 */
using System;
using System.Collections.Generic;

namespace SQLite
{
    public class CreateTablesResult
    {
        public Dictionary<Type, int> Results { get; private set; }

        internal CreateTablesResult ()
        {
            this.Results = new Dictionary<Type, int> ();
        }
    }
}
