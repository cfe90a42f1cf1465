/*
 * Holds the parsed chunks as a plain list, adding nothing to it.
 */
using System.Collections.Generic;

namespace IONFF_Tools
{
    public class IONFFChunks : List<IONFFChunk>
    {
    }
}
