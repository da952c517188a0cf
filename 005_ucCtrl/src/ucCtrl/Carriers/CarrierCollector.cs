/*
 * Abstract source of carriers that subclasses start, stop, dispose and enumerate; callers start it
 * through StartAsync with a handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ucCtrl.ucCtrl.Carriers
{
    public abstract class CarrierCollector : IDisposable
    {
        protected ICarrierCollectorHandler _Handler;

        public abstract void Dispose();

        public Task StartAsync(ICarrierCollectorHandler Handler)
        {
            // The handler is stored first so that _StartAsync can already use it.
            _Handler = Handler;
            return _StartAsync();
        }

        public abstract Task StopAsync();

        protected abstract Task _StartAsync();

        public abstract IEnumerable<Carrier> GatherHandles();

    }
}
