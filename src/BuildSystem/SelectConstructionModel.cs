/*
 * Event data carrying the chosen construction item id, or null when none.
 */
using System;

namespace Fennolix.BuildSystem
{
    public class SelectConstructionModel
    {
        public class SelectConstructionEventArgs : EventArgs
        {
            public int? SelectedId;
        }
    }
}
