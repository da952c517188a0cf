/*
 * Pairs a queued event identifier with an optional payload that is passed to each subscribed
 * callback.
 */
namespace UDSDMLIB.MESSAGING {
    class Event {
        public Event(uint eventval, object param = null) {
            Eventval = eventval;
            Param = param;
        }
        public uint Eventval { get; set; }
        public object Param { get; set; }
    }

}
