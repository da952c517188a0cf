/*
 * Ordered collection of LtlRecord items that adds no behavior of its own.
 */
using System.Collections.ObjectModel;

namespace RalleRex.Data
{
    public class LtlRecordList : Collection<LtlRecord>
    {
    }
}
