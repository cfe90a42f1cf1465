/*
 * A list of integers with a display name, which ToString returns.
 */
using AGMDataTools;
using System.Collections.Generic;

namespace AGMDataToolsPDA
{
    class AGMDataSeries : List<int>
    {
        public string Name;
        public override string ToString()
        {
            return Name;
        }
    }
}
