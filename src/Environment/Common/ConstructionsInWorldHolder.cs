/*
 * Saved list of placed constructions. The constructor starts it empty, so an empty world loads
 * without null checks.
 */
using System.Collections.Generic;

namespace Fennolix.Environment.Common
{
    public class ConstructionsInWorldHolder
    {
        public List<ConstructionInWorld> Constructions;

        public ConstructionsInWorldHolder()
        {
            Constructions = new List<ConstructionInWorld>();
        }
    }
}
