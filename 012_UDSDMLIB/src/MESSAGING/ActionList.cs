using System;
using System.Collections.Generic;

namespace UDSDMLIB.MESSAGING {
    /// <summary>
    /// Handlers for one event value, kept in subscription order.
    /// </summary>
    internal class ActionList : List<Action<object>> {
        public ActionList():base() { }

        /// <summary>
        /// Set only when the list is first created for a key.
        /// </summary>
        public bool LOCKED = false; //protects the actionlist, only the owner is able to modify this actionlist  
    }
}
