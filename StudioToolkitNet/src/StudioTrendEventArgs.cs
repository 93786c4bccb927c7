/*
 * Event data holding one TrendRequest in a settable Request property.
 */
using System;
using StudioToolkitWrapper;
using System.Runtime.CompilerServices;

namespace StudioToolkitNet {
    public class StudioTrendEventArgs : EventArgs {
        public TrendRequest Request {
            get;
            set;
        }

        public StudioTrendEventArgs(TrendRequest req) {
            Request = req;
        }
    }
}
