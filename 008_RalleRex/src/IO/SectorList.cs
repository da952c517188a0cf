/*
 * List of sectors with no members of its own; it behaves as List<Sector>.
 */
using System.Collections.Generic;
using ZALLELOR.IO;
using RalleRex.Data;
using ZALLELOR;
using RalleRex;

namespace RalleRex.IO
{
    public class SectorList : List<Sector>
    {
        public SectorList()
            : base()
        {
           
        }
    }
}
